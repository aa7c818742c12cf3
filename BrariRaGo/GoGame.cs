using BrariRa.Matchmaking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace BrariRa.Go
{
    /// <summary>
    /// The game: creates the device, content, sound and services, and runs the chain of game states.
    /// </summary>
    public class GoGame : Game
    {
        private GraphicsDeviceManager graphics;

        /// <summary>
        /// The state that runs and renders now.
        /// </summary>
        protected IGameState currentState;

        /// <summary>
        /// Sets up a 1280x720 device, the content root and gamer services, and listens for accepted invites.
        /// </summary>
        public GoGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            Components.Add(new GamerServicesComponent(this));
            NetworkSession.InviteAccepted += InviteAccepted;
        }

        /// <summary>
        /// Loads the shared content and starts the intro.
        /// </summary>
        protected override void LoadContent()
        {
            GameState.Initialize(this);
            BoardRenderer.Initialize(this);
            FontManager.LoadContent(this);
            SoundManager.CreateSoundManager(@"Content\BrariRaGo.xgs", @"Content\Sound Bank.xsb", @"Content\Wave Bank.xwb");
            SoundManager.Instance.PlayBgm(Bgm.MenuAndLobby, true);

            GameState.DefaultState = new FadeInState();
            currentState = new IntroState();
        }

        /// <summary>
        /// Reads the gamepads, updates sound and matchmaking, then runs the current state.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            Gamepad.Update();
            SoundManager.Instance.Update(gameTime);
            Matchmaker.Instance.Update();

            IGameState nextState = currentState.Update(gameTime);

            // The fade-in runs once, after the intro; from then on states fall back to the main menu.
            if (nextState is FadeInState && nextState == GameState.DefaultState)
            {
                GameState.DefaultState = new MainMenuState();
            }

            if (nextState == null)
            {
                Exit();
                return;
            }
            currentState = nextState;
        }

        /// <summary>
        /// Renders the current state.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            currentState.Render();

            base.Draw(gameTime);
        }

        /// <summary>
        /// A gamer accepted an invite: confirm it before leaving whatever runs now.
        /// </summary>
        private void InviteAccepted(object sender, InviteAcceptedEventArgs e)
        {
            IGameState runningState = currentState;
            currentState = new ConfirmAcceptInviteState(() => runningState, Gamepad.GetPlayer((int)e.Gamer.PlayerIndex));
        }
    }
}
