/*
 * Plays through the tutorial with button presses on pad 0 using the fixture's Select, Press and
 * Move helpers. After each step it checks the state reached and reads private fields such as
 * problemState and goban by reflection. A second test loads the built tactics1_net problem through
 * the content pipeline and walks its move tree. A third test filters a small ProblemLibrary by
 * type and rank. Calls that touch states, content or the library go through game.Run so that they
 * execute on the game's thread.
 */
using BrariRa.VirtualGamepad;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace BrariRa.Go.Tests
{
    [Collection("Game")]
    public class TutorialTests
    {
        private const int Pad = 0;
        private readonly GameFixture game;

        public TutorialTests(GameFixture game)
        {
            this.game = game;
        }

        private static string ProblemState(IGameState state)
        {
            // problemState is compared by its name, such as "Playing", "Failure" or "Success".
            return GameFixture.Field<object>(state, "problemState").ToString();
        }

        [Fact]
        public void TutorialWalksFromBriefingThroughItsProblemToTheNextLesson()
        {
            game.Reset();
            game.Select(Pad, 3);
            TutorialMenuState menu = game.State<TutorialMenuState>();
            // If the assertion fails, its message names the state that was actually reached.
            Assert.True(menu != null, game.Run(g => g.State.GetType().Name));
            Assert.Equal(4, GameFixture.Field<Tutorial[]>(menu, "tutorials").Length);

            // The first two presses stay on briefing screens; the third opens the lesson's
            // problem.
            game.Press(Pad, PadButton.A);
            Assert.NotNull(game.State<BriefingState>());
            game.Press(Pad, PadButton.A);
            Assert.NotNull(game.State<BriefingState>());
            game.Press(Pad, PadButton.A);
            LessonProblemState problem = game.State<LessonProblemState>();
            Assert.NotNull(problem);

            // A wrong move fails; A retries on the board as it was.
            game.Press(Pad, PadButton.A);
            Assert.Equal("Failure", game.Run(g => ProblemState(problem)));
            game.Press(Pad, PadButton.A);
            Assert.Equal("Playing", game.Run(g => ProblemState(problem)));
            // The wrong move was placed at the cursor's starting point (1,1), and after the retry
            // that point is empty again.
            Assert.Equal(IntersectionState.Empty, game.Run(g => GameFixture.Field<Goban>(problem, "goban")[new BoardLocation(1, 1)]));

            // The white stone at (5,5) has its last liberty at (5,4).
            game.Move(Pad, PadButton.DPadRight, 4);
            // From (1,1), four steps right and three down reach (5,4).
            game.Move(Pad, PadButton.DPadDown, 3);
            game.Press(Pad, PadButton.A);
            Assert.Equal("Success", game.Run(g => ProblemState(problem)));
            // Playing there captures the White stone and solves the problem.
            Assert.Equal(IntersectionState.Empty, game.Run(g => GameFixture.Field<Goban>(problem, "goban")[new BoardLocation(5, 5)]));

            // Success leads to a caption briefing, then to the next lesson's briefing, then to a
            // new problem state.
            game.Press(Pad, PadButton.A);
            BriefingState caption = game.State<BriefingState>();
            Assert.NotNull(caption);
            game.Press(Pad, PadButton.A);
            BriefingState nextLesson = game.State<BriefingState>();
            Assert.NotSame(caption, nextLesson);
            game.Press(Pad, PadButton.A);
            Assert.NotSame(problem, game.State<LessonProblemState>());

            // Back followed by A returns to the same menu object, which stayed beneath the lesson
            // states.
            game.Press(Pad, PadButton.Back);
            game.Press(Pad, PadButton.A);
            Assert.Same(menu, game.State<TutorialMenuState>());
        }

        [Fact]
        public void ProblemReaderReadsTheTreeMarksAndStonesOfABuiltProblem()
        {
            // The asset is loaded through the game's ContentManager, so its content reader builds
            // the Problem.
            Problem problem = game.Run(g => g.Content.Load<Problem>(@"tutorials\tactics1_net"));

            Assert.Equal(9, problem.BoardSize);
            Assert.Equal(StoneColor.Black, problem.PlayerColor);
            Assert.Equal("The Net", problem.Title);
            Assert.Equal(new[] { new BoardLocation(3, 4), new BoardLocation(4, 3), new BoardLocation(6, 4), new BoardLocation(4, 6) },
                problem.BlackInitial);
            Assert.Equal(new[] { new BoardLocation(4, 4) }, problem.WhiteInitial);

            // The root carries the instructions as its text and has a single child at (5,5), and
            // each child links back to its parent.
            ProblemNode root = problem.RootNode;
            Assert.False(problem.RootNodeEmpty);
            Assert.Equal(StoneColor.White, root.Color);
            Assert.Equal(problem.Instructions, root.FlavorText);
            ProblemNode net = Assert.Single(root.Children);
            Assert.Equal(new BoardLocation(5, 5), net.Move);
            Assert.Same(root, net.Parent);

            ProblemNode run = Assert.Single(net.Children);
            Assert.Equal(StoneColor.White, run.Color);
            Assert.Equal(new[] { new BoardLocation(4, 4), new BoardLocation(5, 4) }, run.CrossMarks);
            // GetChild finds a child by its colour and move.
            Assert.Same(run, net.GetChild(StoneColor.White, new BoardLocation(5, 4)));

            // Three levels below White's reply lies the leaf that solves the problem; the reader
            // removes the {sol} tag from its text and keeps its circle marks.
            ProblemNode last = run.Children[0].Children[0].Children[0];
            Assert.True(last.IsSolution);
            Assert.DoesNotContain("{sol}", last.FlavorText);
            Assert.Equal(new[] { new BoardLocation(3, 5) }, last.CircleMarks);
            Assert.Empty(last.Children);
        }

        [Fact]
        public void ProblemLibraryFindsProblemsByTypeAndRank()
        {
            ProblemLibrary library = new ProblemLibrary(new[]
            {
                new ProblemFacade(@"tutorials\rules1_capture", 30, new[] { "Capturing Race" }),
                new ProblemFacade(@"tutorials\tactics1_net", 20, new[] { "Tesuji" }),
                new ProblemFacade(@"tutorials\tactics1_edge", 20, new[] { "Life and Death", "Joseki" }),
            });
            ContentManager content = game.Run(g => g.Content);

            // Tesuji at rank 20 matches only the net problem.
            Problem[] tesuji = game.Run(g => library.GetProblems(content, "Tesuji", 20, 5));
            Assert.Equal("The Net", Assert.Single(tesuji).Title);
            // Random ignores the type but still filters by rank, so it returns both rank-20
            // problems. A count of 1 caps the result at one, and rank 25 matches none.
            Assert.Equal(2, game.Run(g => library.GetProblems(content, "Random", 20, 5)).Length);
            Assert.Single(game.Run(g => library.GetProblems(content, "Random", 20, 1)));
            Assert.Empty(game.Run(g => library.GetProblems(content, "Tesuji", 25, 5)));
        }
    }
}
