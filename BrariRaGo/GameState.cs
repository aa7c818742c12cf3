using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace BrariRa.Go
{
    /// <summary>
    /// Base class for a <see cref="GameState"/>.
    /// </summary>
    public abstract class GameState : IGameState
    {
        // State to fall back to when a state ends.
        public static IGameState DefaultState;
        /// <summary>
        /// Must be set through Initialize before any state is constructed, because the constructor
        /// reads it.
        /// </summary>
        private static Game game;

        // Link to the state that came before this one. May be null.
        private GameState lowerState;

        // Whether the current state should dispose all its states.
        private bool willDispose = false;

        // Whether we will render the lower state.
        private bool renderLowerStates;

        // Next state to run.
        private IGameState nextState;

        /// <summary>
        /// The <see cref="SpriteBatch"/> used to draw sprites in this state.
        /// Will be disposed with the state.
        /// </summary>
        protected readonly SpriteBatch SpriteBatch;

        /// <summary>
        /// The <see cref="GraphicsDevice"/> for the game.
        /// Available for all states for convenience.
        /// </summary>
        protected readonly GraphicsDevice GraphicsDevice;

        /// <summary>
        /// The <see cref="ContentManager"/> for the state.
        /// </summary>
        protected readonly ContentManager Content;

        /// <summary>
        /// The <see cref="Rectangle"/> that represents the game's viewport.
        /// </summary>
        protected readonly Rectangle ViewRect;
        /// <summary>
        /// The <see cref="Rectangle"/> that represents the game's title safe area.
        /// </summary>
        protected readonly Rectangle TitleSafeRect;

        /// <summary>
        /// Initialize the <see cref="GameState"/> system with the <see cref="Game"/>.
        /// </summary>
        /// <param name="game">The game all states will belong to.</param>
        public static void Initialize(Game game)
        {
            GameState.game = game;
        }
        /// <summary>
        /// Create a new game state.
        /// </summary>
        public GameState()
            : this(Flags.Default)
        {
        }
        /// <summary>
        /// Create a new game state.
        /// </summary>
        /// <param name="flags">Flags for the state.</param>
        public GameState(Flags flags)
        {
            this.renderLowerStates = (flags & Flags.RenderLowerStates) != 0;

            // States share the game's ContentManager unless CreateContentManager is set. Dispose
            // unloads only a separate manager.
            Content = (flags & Flags.CreateContentManager) == 0
                ? game.Content
                : new ContentManager(game.Content.ServiceProvider, game.Content.RootDirectory);

            GraphicsDevice = game.GraphicsDevice;
            SpriteBatch = new SpriteBatch(GraphicsDevice);

            ViewRect = new Rectangle(
                GraphicsDevice.Viewport.X,
                GraphicsDevice.Viewport.Y,
                GraphicsDevice.Viewport.Width,
                GraphicsDevice.Viewport.Height);

            TitleSafeRect = GraphicsDevice.Viewport.TitleSafeArea;
        }

        IGameState IGameState.Update(GameTime gametime)
        {
            // If OnUpdate calls no transition, the same state runs again next frame.
            nextState = this; // Assume we'll be continuing by default.
            OnUpdate(gametime);

            // Disposal waits until OnUpdate returns, so a state can end itself and still use its
            // resources for the rest of that update.
            if (willDispose)
                Dispose();

            return nextState;
        }
        void IGameState.Render()
        {
            // Only the state directly below is drawn, through OnRender, so just one level shows
            // through.
            if (renderLowerStates && lowerState != null)
                lowerState.OnRender();
            OnRender();
        }

        /// <summary>
        /// Called when states are updating, respecting state order.
        /// </summary>
        protected abstract void OnUpdate(GameTime gameTime);
        /// <summary>
        /// Called when states are rendering.
        /// </summary>
        protected abstract void OnRender();

        /// <summary>
        /// End this state, freeing all resources it owns.
        /// The <seealso cref="DefaultState"/> will be switched to.
        /// </summary>
        protected void EndState()
        {
            willDispose = true;
            // Ending the default state returns null.
            if (this != DefaultState)
                nextState = DefaultState;
            else
                nextState = null;
        }
        /// <summary>
        /// Push a new state on top of this one.
        /// </summary>
        /// <param name="state">The state to continue on with.</param>
        protected void PushState(GameState state)
        {
            // Tell the new state what state came before it
            state.lowerState = this;
            // The pushing state is not disposed and stays as the new state's lower state.
            nextState = state;
        }
        /// <summary>
        /// Pop this state, returning to the lower state (or <seealso cref="DefaultState"/>).
        /// </summary>
        protected void PopState()
        {
            nextState = lowerState != null ? lowerState : DefaultState;
            // Cleared before Dispose runs, so the state being returned to is not disposed with
            // this one.
            lowerState = null;

            willDispose = true;
        }

        /// <summary>
        /// End this state, freeing all resources it owns.
        /// </summary>
        /// <param name="nextState">The next state to continue on with.</param>
        protected virtual void EndState(IGameState nextState)
        {
            // A normal state is always disposed. The default state is disposed only when nothing
            // follows it.
            willDispose = this != DefaultState || nextState == null;
            this.nextState = nextState;
        }

        /// <summary>
        /// Move to a new state without ending this one.
        /// </summary>
        /// <param name="nextState">The new state to switch to.</param>
        protected virtual void EndStateWithoutDispose(IGameState nextState)
        {
            // lowerState is not set here, unlike PushState.
            this.nextState = nextState;
        }

        /// <summary>
        /// Dispose of any memory this class is using.
        /// Calls <see cref="OnDispose"/> after disposal is complete.
        /// </summary>
        private void Dispose()
        {
            willDispose = false;

            // Dispose of our state-specific resources if necessary
            if (Content != game.Content)
                Content.Unload();
            SpriteBatch.Dispose();

            // Allow for class-specific resources
            OnDispose();

            // Dispose of all resources of lower states, but the default state, which is switched to
            if (lowerState != null && lowerState != DefaultState)
                lowerState.Dispose();
        }
        /// <summary>
        /// Called when a state is being disposed.
        /// Use it to perform cancelling tasks necessary in a state.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        #region GameState.Flags
        /// <summary>
        /// Flags used for instantiating new states.
        /// </summary>
        [Flags]
        public enum Flags
        {
            /// <summary>
            /// No flags specified.
            /// </summary>
            Default = 0,
            /// <summary>
            /// Create a separate <see cref="ContentManager"/> for this state.
            /// This allows the state to free memory whenever it wants.
            /// </summary>
            CreateContentManager = 1,
            /// <summary>
            /// When rendering, this will allow lower states to also render.
            /// Useful for rendering a playing game under a pause UI.
            /// </summary>
            RenderLowerStates = 2,
        }
        #endregion
    }
}
