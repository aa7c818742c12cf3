/*
 * Drives local two-pad games of Go through the shared game fixture: buttons are pressed on virtual
 * pads 0 and 1, and the game's private fields are then read to check the board, the scores and the
 * screen. Each test begins with Reset, so no test relies on another having run first.
 * StartNineByNine brings both players to a fresh 9 x 9 board with Black on pad 0 and White on pad
 * 1. One test skips the menus and builds the playing state itself, pairing the pad with a player
 * that never moves.
 */
using BrariRa.VirtualGamepad;
using Microsoft.Xna.Framework;
using Xunit;

namespace BrariRa.Go.Tests
{
    [Collection("Game")]
    public class LocalGameTests
    {
        /// <summary>
        /// Pad numbers given to the fixture; after StartNineByNine, pad 0 plays Black and pad 1
        /// plays White.
        /// </summary>
        private const int Black = 0;
        private const int White = 1;

        private readonly GameFixture game;

        public LocalGameTests(GameFixture game)
        {
            this.game = game;
        }

        // Main menu -> Local Game -> both pads pick a colour and ready -> 9 x 9 -> intro skipped.
        private SeriouslyPlayingState StartNineByNine()
        {
            game.Reset();
            game.Press(Black, PadButton.A);
            Assert.NotNull(game.State<ChooseColorState>());

            game.Press(Black, PadButton.DPadLeft);
            game.Press(Black, PadButton.A);
            game.Press(White, PadButton.DPadRight);
            game.Press(White, PadButton.A);
            game.Press(Black, PadButton.A);
            Assert.NotNull(game.State<BoardSizeSelectorState>());

            game.Press(Black, PadButton.A);
            game.Press(Black, PadButton.A);
            SeriouslyPlayingState playing = game.State<SeriouslyPlayingState>();
            Assert.False(GameFixture.Field<bool>(playing, "isPlayingIntro"));
            return playing;
        }

        [Fact]
        public void LocalGameIsPlayedFromTheMainMenuToTheGameOverScreen()
        {
            SeriouslyPlayingState playing = StartNineByNine();
            Goban goban = GameFixture.Field<Goban>(playing, "goban");
            Assert.Equal(9, goban.size);

            // Both cursors start at (1,1), so one step right puts Black's first stone on (2,1),
            // while White places at once on (1,1).
            game.Move(Black, PadButton.DPadRight);
            game.Press(Black, PadButton.A);                 // black at (2,1)
            game.Press(White, PadButton.A);                 // white at (1,1)
            game.Move(Black, PadButton.DPadLeft);
            game.Move(Black, PadButton.DPadDown);
            game.Press(Black, PadButton.A);                 // black at (1,2) takes the corner stone
            // Board reads go through Run, so they happen on the game's thread between updates
            // rather than while an update changes the board.
            Assert.Equal(IntersectionState.Empty, game.Run(g => goban[new BoardLocation(1, 1)]));
            Assert.Equal(1, game.Run(g => goban.GetCaptures(StoneColor.Black)));

            // White's cursor stayed on (1,1), so three steps right reach (4,1).
            game.Move(White, PadButton.DPadRight, 3);
            game.Press(White, PadButton.A);                 // white at (4,1), left to die
            // Two passes in a row, Black then White, end play and lead to scoring.
            game.Press(Black, PadButton.B);
            game.Press(White, PadButton.B);
            ScoringState scoring = game.State<ScoringState>();
            Assert.NotNull(scoring);

            // Black's cursor is still on (1,2) from its last stone, so one step up and three right
            // land on the white stone at (4,1).
            game.Move(Black, PadButton.DPadUp);
            game.Move(Black, PadButton.DPadRight, 3);
            game.Press(Black, PadButton.A);                 // mark the white stone dead
            // These three B presses are expected to leave dead-stone marking and reach the game
            // over screen.
            game.Press(Black, PadButton.B);
            game.Press(White, PadButton.B);
            game.Press(Black, PadButton.B);

            GameOverState over = game.State<GameOverState>();
            Assert.NotNull(over);
            // Black: one stone taken, one dead stone, White's pass stone, and the corner point it encloses as territory;
            // White: Black's pass stone and komi.
            Assert.Equal(3 + 1, GameFixture.Field<float>(over, "blackScore"));
            Assert.Equal(1.5f, GameFixture.Field<float>(over, "whiteScore"));
            Assert.True(GameFixture.Field<bool>(over, "playerOneWon"));

            // A on the game over screen returns to the main menu.
            game.Press(Black, PadButton.A);
            Assert.NotNull(game.State<MainMenuState>());
        }

        [Fact]
        public void BackAsksBeforeQuittingAndBReturnsToTheGame()
        {
            SeriouslyPlayingState playing = StartNineByNine();

            game.Press(White, PadButton.Back);
            Assert.NotNull(game.State<ConfirmStateChangeState>());
            game.Press(White, PadButton.B);
            // Same rather than NotNull proves that B resumed the running game instead of starting
            // a new one.
            Assert.Same(playing, game.State<SeriouslyPlayingState>());

            game.Press(Black, PadButton.Back);
            game.Press(Black, PadButton.A);
            Assert.NotNull(game.State<MainMenuState>());
        }

        [Fact]
        public void StartPausesOnTheControlsScreenAndStartResumes()
        {
            SeriouslyPlayingState playing = StartNineByNine();

            game.Press(Black, PadButton.Start);
            Assert.NotNull(game.State<ControlLayoutScreenState>());
            // A on the controls screen must not leave it; Start is the button that resumes.
            game.Press(Black, PadButton.A);
            Assert.NotNull(game.State<ControlLayoutScreenState>());

            game.Press(Black, PadButton.Start);
            Assert.Same(playing, game.State<SeriouslyPlayingState>());
            // No stone has been played yet, so it is still Black's turn, and a stone on (2,1)
            // shows that input reaches the board again after the pause.
            game.Move(Black, PadButton.DPadRight);
            game.Press(Black, PadButton.A);
            Assert.Equal(IntersectionState.Black, game.Run(g => GameFixture.Field<Goban>(playing, "goban")[new BoardLocation(2, 1)]));
        }

        /// <summary>
        /// A player with no pad that never moves, as a computer player on its turn.
        /// </summary>
        private class ComputerPlayer : Player
        {
            public ComputerPlayer()
                : base(StoneColor.White)
            {
                gamerTag = "Computer";
            }

            /// <summary>
            /// Runs on each update during this player's turn; because it places nothing, the game
            /// is left waiting on White.
            /// </summary>
            public override bool Update(GameTime gameTime, StateType stateType)
            {
                return false;
            }

            /// <summary>
            /// Empty, as this player holds no pad or other resource.
            /// </summary>
            public override void Dispose()
            {
            }
        }

        [Fact]
        public void AgainstAComputerPlayerThePadKeepsTheCamera()
        {
            game.Reset();
            // The state is built and installed inside Run, so it is created on the game's thread
            // and goes straight past the menus.
            SeriouslyPlayingState playing = game.Run(g =>
            {
                SeriouslyPlayingState state = new SeriouslyPlayingState(new GamePlayGoban(9),
                    new LocalHumanPlayer(Gamepad.GetPlayer(Black), StoneColor.Black, 9), new ComputerPlayer(), null);
                g.State = state;
                return state;
            });
            game.Press(Black, PadButton.A);                 // skips the intro
            game.Press(Black, PadButton.A);                 // black at (1,1): the computer's turn
            // It is now White's turn and White has no pad, so this RightShoulder comes from
            // Black's pad; the asserts expect play to go on and centerOnCursor to be true.
            game.Press(Black, PadButton.RightShoulder);

            Assert.Same(playing, game.State<SeriouslyPlayingState>());
            Assert.Equal(IntersectionState.Black, game.Run(g => GameFixture.Field<Goban>(playing, "goban")[new BoardLocation(1, 1)]));
            Assert.True(game.Run(g => GameFixture.Field<bool>(playing, "centerOnCursor")));
        }
    }
}
