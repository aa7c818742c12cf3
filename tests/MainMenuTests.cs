/*
 * Checks main menu items on pad 0: leaving the credits with B, the trial-mode locks on the online
 * items, the purchase flow and, in a collection of its own, quitting the program. Message boxes
 * are checked by capturing console output while a menu item is being chosen. Menu positions carry
 * over between Select calls, because the cursor stays on whatever item the last selection left it
 * on.
 */
using System;
using System.IO;
using BrariRa.VirtualGamepad;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace BrariRa.Go.Tests
{
    [Collection("Game")]
    public class MainMenuTests
    {
        private const int Pad = 0;
        private readonly GameFixture game;

        public MainMenuTests(GameFixture game)
        {
            this.game = game;
        }

        // What the Guide's message boxes print while the menu item is chosen.
        private string Printed(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            // Console output is process-wide, so writes from the game's thread during the action
            // land here as well; the finally puts the old writer back even if a step throws.
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        [Fact]
        public void CreditsLeaveOnB()
        {
            game.Reset();
            // Four steps down from the top item reach Credits.
            game.Select(Pad, 4);
            Assert.NotNull(game.State<CreditsState>());

            game.Press(Pad, PadButton.B);
            Assert.NotNull(game.State<MainMenuState>());
        }

        [Fact]
        public void TrialLocksTheOnlineItemsAndPurchaseLeavesTheGameInTrial()
        {
            game.Reset();
            MainMenuState menu = game.State<MainMenuState>();
            // Indices count from the top item: 1 and 2 are the online items and 5 is the purchase
            // item.
            MenuState.MenuItem[] items = GameFixture.Field<MenuState.MenuItem[]>(menu, "menuItems");
            Assert.Equal("Purchase Full Game", items[5].Text);
            Assert.False(items[1].Enabled);
            Assert.False(items[2].Enabled);

            Assert.Contains("You must unlock the full game", Printed(() => game.Select(Pad, 1)));   // Xbox Live Game Lobby
            // The cursor stayed on item 1, so one more step down reaches item 2, and the menu must
            // still be the same object afterwards.
            Assert.Contains("You must unlock the full game", Printed(() => game.Select(Pad, 1)));   // Invite Friend
            Assert.Same(menu, game.State<MainMenuState>());

            // From item 2, three steps down reach item 5, the purchase item, which asks for a
            // sign-in first.
            Assert.Contains("must be signed into Xbox Live to purcahse", Printed(() => game.Select(Pad, 3)));   // Purchase Full Game
            game.Run(g => SignedInGamer.SignIn("Player One", PlayerIndex.One));
            // The cursor is still on the purchase item; with a gamer now signed in, A reaches the
            // Marketplace message.
            Assert.Contains("Marketplace", Printed(() => game.Press(Pad, PadButton.A)));
            game.Frames(2);
            // After two more frames the game must still be in trial mode and showing the same
            // menu.
            Assert.True(game.Run(g => Guide.IsTrialMode));
            Assert.Same(menu, game.State<MainMenuState>());
        }
    }

    /// <summary>
    /// A second collection built on the same fixture: GameFixture keeps the game in static fields,
    /// so this collection reuses the game that is already running instead of starting another.
    /// </summary>
    [CollectionDefinition("Exit")]
    public class ExitCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// Ends the game, so it runs last (see <see cref="ExitLastOrderer"/>).
    /// </summary>
    [Collection("Exit")]
    public class ExitTests
    {
        private readonly GameFixture game;

        public ExitTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void ExitAsksAndAEndsTheProgram()
        {
            game.Reset();
            // One step up from the top item reaches the Exit item.
            game.Move(0, PadButton.DPadUp);
            game.Press(0, PadButton.A);
            Assert.NotNull(game.State<ConfirmStateChangeState>());
            game.Press(0, PadButton.B);
            Assert.NotNull(game.State<MainMenuState>());

            game.Press(0, PadButton.A);
            // The final A goes straight to the pad instead of through Press, because the Frames
            // call that follows inside Press would throw once the game thread has stopped.
            game.Run(g => VirtualPads.Press(0, PadButton.A));
            // Polls up to 100 times at 50 ms each, five seconds in all, for the game thread to
            // end.
            for (int i = 0; i < 100 && !game.Ended; i++)
            {
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(game.Ended);
        }
    }
}
