using System;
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

            Assert.Equal(new[] { typeof(IntroState), typeof(FadeInState), typeof(MainMenuState) }, seen[0..3]);
            Assert.IsType<MainMenuState>(game.Run(g => GameState.DefaultState));
        }
    }
}
