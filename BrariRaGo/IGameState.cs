using Microsoft.Xna.Framework;

namespace BrariRa.Go
{
    /// <summary>
    /// A state of the game: one screen or phase that updates and renders itself.
    /// </summary>
    public interface IGameState
    {
        /// <summary>
        /// Runs the state's logic for one frame.
        /// </summary>
        /// <returns>The state to run next; null ends the game.</returns>
        IGameState Update(GameTime gameTime);

        /// <summary>
        /// Draws the state.
        /// </summary>
        void Render();
    }
}
