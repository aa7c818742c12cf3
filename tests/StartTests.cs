/*
 * Checks the startup sequence through the state types that TestGame records each time the state
 * changes. It also checks that a state pushed onto the default state hands control back when it
 * ends. Both tests share the game of the xUnit "Game" collection, so the second one resets it
 * before and after replacing the default state.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace BrariRa.Go.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void StartGoesThroughTheIntroAndTheFadeInToTheMainMenu()
        {
            Type[] seen = game.Run(g => g.StatesSeen.ToArray());

            // Only the first three recorded types are compared, so any later states do not affect
            // the result.
            Assert.Equal(new[] { typeof(IntroState), typeof(FadeInState), typeof(MainMenuState) }, seen[0..3]);
            Assert.IsType<MainMenuState>(game.Run(g => GameState.DefaultState));
        }

        /// <summary>
        /// A state that pushes the state it is given once, or ends when it is given none.
        /// </summary>
        private class PushingState : GameState
        {
            private GameState next;
            private bool pushed;

            public PushingState(GameState next)
            {
                this.next = next;
            }

            /// <summary>
            /// Reports whether this state's sprite batch was disposed; it shows whether the lower
            /// state survived the upper one ending.
            /// </summary>
            public bool IsDisposed
            {
                get { return SpriteBatch.IsDisposed; }
            }

            protected override void OnUpdate(GameTime gameTime)
            {
                // With no next state, this state ends itself on its first update. Otherwise the
                // flag keeps it from pushing again once it is back on top.
                if (next == null)
                {
                    EndState();
                }
                else if (!pushed)
                {
                    PushState(next);
                    pushed = true;
                }
            }

            protected override void OnRender()
            {
            }
        }

        [Fact]
        public void AStatePushedOnTheDefaultStateEndsBackToItWhole()
        {
            game.Reset();
            PushingState lower = game.Run(g =>
            {
                PushingState state = new PushingState(new PushingState(null));
                GameState.DefaultState = state;
                g.State = state;
                return state;
            });
            game.Frames(3);

            Assert.Same(lower, game.Run(g => g.State));
            Assert.False(game.Run(g => lower.IsDisposed));
            game.Reset();
        }
    }
}
