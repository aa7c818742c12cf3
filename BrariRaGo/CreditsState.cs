/*
 * Shows a credits roll that scrolls up over a dimmed background. OnUpdate moves a shared vertical
 * offset up at a fixed speed, and OnRender draws the title image and every credit line relative to
 * that offset. OnRender raises the done flag once the list has passed mid-screen, and the next
 * OnUpdate ends the state; B or Back ends it sooner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BrariRa.Go
{
    public class CreditsState : GameState
    {
        Texture2D titleTexture;
        Texture2D backgroundTexture;
        SpriteFont font;
        float titleScale;
        float headerScale;
        float nameScale;
        float offset;
        float lineHeight;

        /// <summary>
        /// Set in OnRender but acted on in OnUpdate, so the state ends one update after the roll
        /// finishes.
        /// </summary>
        bool done = false;

        const float SPEED_PX_PER_SEC = 100;

        /// <summary>
        /// A null entry leaves an empty line and makes the next entry use header scale; an entry
        /// after a non-null one uses name scale.
        /// </summary>
        readonly string[] creditText = {
            "by BrariRa Studios",
            null,
            "Executive Producers",
            "Alan Porter",
            "Mark Ellison",
            null,
            "Development Lead",
            "Peter Hale",
            null,
            "Development Team",
            "Simon Drake",
            "Neil Foster",
            "Tom Baxter",
            "Dan Baxter",
            "Chris Morland",
            "Mark Ellison",
            null,
            "Graphic Artists",
            "Oliver Price",
            "Kevin Marsh",
            null,
            "Music and Sound",
            "Leo Marsh",
            null,
            "Special Thanks to",
            "Laura Bennett"
            };

        public CreditsState()
        {
            titleTexture = Content.Load<Texture2D>("Title");
            backgroundTexture = Content.Load<Texture2D>("Background");
            font = FontManager.GetFont(FontType.Text);

            titleScale = FontManager.GetScale(FontScales.Regular, font) * 1.3f;
            headerScale = FontManager.GetScale(FontScales.Regular, font);
            nameScale = FontManager.GetScale(FontScales.Small, font);

            // Spacing uses the unscaled font height, so lines of every scale advance by the same
            // amount.
            lineHeight = font.MeasureString("I").Y;

            // start the offset at the bottom of the screen
            offset = ViewRect.Height / 2f;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (done || Gamepad.AnyPlayerButtonClick(Buttons.B) != null ||
                Gamepad.AnyPlayerButtonClick(Buttons.Back) != null)
            {
                EndState();
            }

            // For example, at 60 updates per second each update moves the offset about 1.67 pixels
            // up. It still moves on the update that calls EndState.
            offset -= (float)gameTime.ElapsedGameTime.TotalSeconds * SPEED_PX_PER_SEC;
        }

        protected override void OnRender()
        {
            SpriteBatch.Begin();

            SpriteBatch.Draw(backgroundTexture, ViewRect, Defines.MenuBackgroundColorModulation);

            SpriteBatch.Draw(titleTexture,
                new Rectangle(0, (int)offset, ViewRect.Width, ViewRect.Height), Color.White);

            float scale = titleScale;
            Vector2 position = new Vector2(
                TitleSafeRect.X + TitleSafeRect.Width / 2,
                TitleSafeRect.Y + ViewRect.Height / 2 + offset);

            for (int i = 0; i < creditText.Length; ++i)
            {
                if (creditText[i] != null)
                {
                    SpriteBatch.DrawString(font,
                        creditText[i],
                        position,
                        Color.White,
                        0,
                        font.MeasureString(creditText[i]) / 2,
                        scale,
                        SpriteEffects.None,
                        0f);
                    scale = nameScale;
                }
                else
                {
                    scale = headerScale;
                }

                position.Y += lineHeight;
            }

            // position.Y is now one line below the last entry; once that point rises above
            // mid-screen, the whole list has scrolled past the middle.
            if (position.Y < ViewRect.Height / 2f)
            {
                done = true;
            }


            SpriteBatch.End();
        }
    }
}
