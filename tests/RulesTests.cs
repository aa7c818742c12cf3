/*
 * Plays moves on the two goban kinds and checks each MoveResult, the intersections left behind and
 * the capture counts, along with the Zobrist hash stack, komi scoring and board coordinates.
 * GamePlayGoban holds players to alternating turns, while FreePlayGoban is used here to place
 * several stones of one colour in a row. Every test shares the single GameFixture of the xUnit
 * "Game" collection, and the tests that only pass or score run directly on the test thread.
 */
using System;
using Xunit;

namespace BrariRa.Go.Tests
{
    /// <summary>
    /// The rules, through the gobans as the game plays them (captures play their sounds, so on the game's thread).
    /// </summary>
    [Collection("Game")]
    public class RulesTests
    {
        private readonly GameFixture game;

        public RulesTests(GameFixture game)
        {
            this.game = game;
        }

        private static BoardLocation At(int letter, int number)
        {
            return new BoardLocation(letter, number);
        }

        // Plays the moves in turn, Black first, and returns the result of the last one.
        private static MoveResult Play(Goban goban, params int[] moves)
        {
            MoveResult result = MoveResult.LegalMove;
            // Moves come as letter, number pairs, so i steps by 2 and the move index is i / 2; i %
            // 4 == 0 picks the even indices, which are Black's. Only the last result is returned
            // and earlier ones are dropped; an empty list returns LegalMove.
            for (int i = 0; i < moves.Length; i += 2)
            {
                result = goban.PlaceStone(At(moves[i], moves[i + 1]), i % 4 == 0 ? StoneColor.Black : StoneColor.White);
            }
            return result;
        }

        [Fact]
        public void CapturesTakeAStoneAndAWholeGroup()
        {
            game.Run(g =>
            {
                Goban corner = new GamePlayGoban(9);
                // Black (2,1), White (1,1), Black (1,2): the corner stone has only those two
                // liberties, so the third move captures it.
                Assert.Equal(MoveResult.LegalMove, Play(corner, 2, 1, 1, 1, 1, 2));
                Assert.Equal(IntersectionState.Empty, corner[At(1, 1)]);
                Assert.Equal(1, corner.GetCaptures(StoneColor.Black));

                Goban group = new FreePlayGoban(9);
                foreach (BoardLocation white in new[] { At(5, 4), At(5, 5) })
                {
                    group.PlaceStone(white, StoneColor.White);
                }
                // These six points are every liberty of the White pair at (5,4) and (5,5), so the
                // last one placed removes both stones and counts two captures for Black.
                foreach (BoardLocation black in new[] { At(4, 4), At(4, 5), At(6, 4), At(6, 5), At(5, 6), At(5, 3) })
                {
                    group.PlaceStone(black, StoneColor.Black);
                }
                Assert.Equal(IntersectionState.Empty, group[At(5, 4)]);
                Assert.Equal(IntersectionState.Empty, group[At(5, 5)]);
                Assert.Equal(2, group.GetCaptures(StoneColor.Black));
            });
        }

        [Fact]
        public void OccupiedSuicideOutOfTurnAndKoMovesAreRefused()
        {
            game.Run(g =>
            {
                Goban goban = new GamePlayGoban(9);
                Assert.Equal(MoveResult.SpaceOccupied, Play(goban, 3, 3, 3, 3));
                // White's refused move at (3,3) did not pass the turn, so Black playing again is
                // out of order and (4,4) stays empty.
                Assert.Equal(MoveResult.OutOfOrderTurn, goban.PlaceStone(At(4, 4), StoneColor.Black));
                Assert.Equal(IntersectionState.Empty, goban[At(4, 4)]);

                goban = new GamePlayGoban(9);
                // Black (5,5), White (1,2), Black (5,6), White (2,1), then Black (1,1): every
                // neighbour of that point is White and nothing is captured, so the move is
                // suicide.
                Assert.Equal(MoveResult.Suicide, Play(goban, 5, 5, 1, 2, 5, 6, 2, 1, 1, 1));
                Assert.Equal(IntersectionState.Empty, goban[At(1, 1)]);

                // Black takes the ko at (6,5); White may not take back at once.
                goban = new GamePlayGoban(9);
                // White's (5,5) is surrounded by Black at (5,4), (4,5), (5,6) and finally (6,5),
                // which captures it; Black's (1,1) only keeps the turns alternating. The capturing
                // stone at (6,5) then has (5,5) as its sole liberty.
                Assert.Equal(MoveResult.LegalMove, Play(goban, 5, 4, 6, 4, 4, 5, 5, 5, 5, 6, 7, 5, 1, 1, 6, 6, 6, 5));
                Assert.Equal(IntersectionState.Empty, goban[At(5, 5)]);
                Assert.Equal(MoveResult.SpaceInKo, goban.PlaceStone(At(5, 5), StoneColor.White));
                Assert.Equal(IntersectionState.Empty, goban[At(5, 5)]);
                Assert.Equal(IntersectionState.Black, goban[At(6, 5)]);
                // The refused retake captured nothing for White.
                Assert.Equal(0, goban.GetCaptures(StoneColor.White));
            });
        }

        [Fact]
        public void PassGivesTheOpponentAPrisonerAndTheTurn()
        {
            Goban goban = new GamePlayGoban(9);

            // Black passes first, so the pass adds one prisoner to White's count and White moves
            // next.
            Assert.Equal(MoveResult.LegalMove, goban.Pass());
            Assert.Equal(1, goban.GetCaptures(StoneColor.White));
            Assert.Equal(MoveResult.LegalMove, goban.PlaceStone(At(3, 3), StoneColor.White));
        }

        [Fact]
        public void PopZobristHashRestoresTheBoard()
        {
            game.Run(g =>
            {
                Goban goban = new FreePlayGoban(9);
                goban.PlaceStone(At(1, 1), StoneColor.White);
                goban.PlaceStone(At(2, 1), StoneColor.Black);
                // The pushed snapshot holds White at (1,1) and Black at (2,1).
                goban.PushZobristHash();

                // Black (1,2) takes White's last liberty at (1,1), so the board now differs from
                // the snapshot by a capture as well as two new stones.
                goban.PlaceStone(At(1, 2), StoneColor.Black);
                goban.PlaceStone(At(7, 7), StoneColor.White);
                Assert.Equal(IntersectionState.Empty, goban[At(1, 1)]);

                // Popping brings back the captured stone and removes both later stones.
                goban.PopZobristHash();
                Assert.Equal(IntersectionState.White, goban[At(1, 1)]);
                Assert.Equal(IntersectionState.Black, goban[At(2, 1)]);
                Assert.Equal(IntersectionState.Empty, goban[At(1, 2)]);
                Assert.Equal(IntersectionState.Empty, goban[At(7, 7)]);
            });
        }

        [Fact]
        public void KomiIsSevenAndAHalfOn19x19AndAHalfOnSmallerBoards()
        {
            float white, black;

            // On an empty board the score is komi alone: 7.5 for White at size 19, 0.5 at size 13,
            // and nothing for Black.
            new FreePlayGoban(19).ScoreBoard(out white, out black);
            Assert.Equal(7.5f, white);
            Assert.Equal(0f, black);

            new FreePlayGoban(13).ScoreBoard(out white, out black);
            Assert.Equal(0.5f, white);
        }

        [Fact]
        public void BoardLocationLettersSkipI()
        {
            // Letter 8 is 'h' and 9 is 'j' because 'i' is skipped; uppercase 'J' parses to 9, and
            // 'i' is refused with ArgumentException.
            Assert.Equal('h', At(8, 1).Letter);
            Assert.Equal('j', At(9, 1).Letter);
            Assert.Equal(9, new BoardLocation('J', 4).LetterCoordinate);
            Assert.Throws<ArgumentException>(() => new BoardLocation('i', 4));
        }
    }
}
