using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.Go
{
    /// <summary>
    /// Fading state
    /// </summary>
    public class FadeInState : GameState
    {
        #region Constants
        /// <summary>
        /// Seconds before fading begins
        /// </summary>
        private const double INITIAL_DELAY_SEC = 1.0;

        /// <summary>
        /// Seconds it takes to complete the fading animation
        /// </summary>
        private const double FADE_DURATION_SEC = 1.5;
        #endregion

        #region Fields
        private Texture2D titleTexture;
        private Rectangle titleRectangle;

        private Texture2D backgroundTexture;
        private Rectangle backgroundRectangle;
        private Color backgroundColorModulation = Color.White;

        private bool beginFade;
        private double totalElapsedSeconds;

        // fading stuff
        private int titleStartY;
        private double titleSpeed;
        private double fadeSpeed;
        #endregion

        #region Constructor
        public FadeInState()
        {
            titleTexture = Content.Load<Texture2D>("Title");
            backgroundTexture = Content.Load<Texture2D>("Background");
            // The title starts a quarter of the screen down. For example, a height of 720 gives a
            // start of 180, and titleSpeed then works out to 120 pixels per second.
            titleStartY = ViewRect.Height / 4;
            titleRectangle = new Rectangle(0, titleStartY, ViewRect.Width, ViewRect.Height);
            backgroundRectangle = new Rectangle(0, 0, ViewRect.Width, ViewRect.Height);

            // precompute some values
            titleSpeed = titleStartY / FADE_DURATION_SEC;
            // Over the fade the background tint drops from 255 to 255 - 155 = 100, about 103.3 per
            // second. It darkens the background and never turns it black.
            fadeSpeed = 155.0 / FADE_DURATION_SEC;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Allows the state to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            // keep track of total elapsed time
            totalElapsedSeconds += gameTime.ElapsedGameTime.TotalSeconds;
            // The frame that ends the delay only sets the flag and resets the clock, so movement
            // begins on the next update.
            if (beginFade)
            {
                // update title position
                titleRectangle.Y = (int)(titleStartY - totalElapsedSeconds * titleSpeed);

                // update background color
                byte colorval = (byte)(255.0 - totalElapsedSeconds * fadeSpeed);
                // A final frame past 1.5 s gives a value a little below 100, and the cast
                // truncates toward zero.
                backgroundColorModulation.R = colorval;
                backgroundColorModulation.B = colorval;
                backgroundColorModulation.G = colorval;

                // check if we're done
                if (totalElapsedSeconds >= FADE_DURATION_SEC)
                {
                    // end state
                    EndState();
                }
            }
            else if (totalElapsedSeconds >= INITIAL_DELAY_SEC)
            {
                // time to fade
                beginFade = true;
                // Restarting the clock makes the title position and tint measure from the start of
                // the fade, not from the start of the state.
                totalElapsedSeconds = 0.0;
            }
        }

        /// <summary>
        /// Allows the state to render itself.
        /// </summary>
        protected override void OnRender()
        {
            // start spritebatch
            SpriteBatch.Begin();

            // draw textures
            SpriteBatch.Draw(backgroundTexture, backgroundRectangle, backgroundColorModulation);
            // This is drawn after the background so the title stays on top of it.
            SpriteBatch.Draw(titleTexture, titleRectangle, Color.White);

            // stop sprite batch
            SpriteBatch.End();
        }
        #endregion
    }
}
