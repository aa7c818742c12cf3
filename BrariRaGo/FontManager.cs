/*
 * Keeps one shared set of sprite fonts and turns named size classes into draw scales relative to
 * the screen. LoadContent must run before any other member, because it creates both dictionaries
 * and records the viewport rectangle that all later sizes are computed from. Calling GetFont or
 * GetScale first reads from a null dictionary.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.Go
{
    /// <summary>
    /// Manages fonts globally
    /// </summary>
    public class FontManager
    {
        private static Dictionary<FontType, SpriteFont> fonts = null;
        private static Dictionary<FontScales, float> scales = null;
        
        /// <summary>
        /// Each size constant is a fraction of the viewport height.
        /// </summary>
        private const float RegularFontSize = 0.07f;
        private const float LargeFontSize = 0.1f;
        private const float SmallFontSize = 0.05f;
        private const float SmallerFontSize = 0.02f;
        private const float HudFontSize = 0.04f;
        private const string TestString = "I";

        private static Rectangle viewRect;

        /// <summary>
        /// Load all fonts and initialize the manager.
        /// </summary>
        /// <param name="game"></param>
        public static void LoadContent(Game game)
        {
            fonts = new Dictionary<FontType, SpriteFont>();
            // Every font type maps to the same "Edo" asset.
            fonts.Add(FontType.Title, game.Content.Load<SpriteFont>("Edo"));
            fonts.Add(FontType.Menu, game.Content.Load<SpriteFont>("Edo"));
            fonts.Add(FontType.HUD, game.Content.Load<SpriteFont>("Edo"));
            fonts.Add(FontType.Text, game.Content.Load<SpriteFont>("Edo"));
            fonts.Add(FontType.Copyright, game.Content.Load<SpriteFont>("Edo"));
            fonts.Add(FontType.TutorialBody, game.Content.Load<SpriteFont>("Edo"));

            scales = new Dictionary<FontScales, float>();
            scales.Add(FontScales.Small, SmallFontSize);
            scales.Add(FontScales.Regular, RegularFontSize);
            scales.Add(FontScales.Large, LargeFontSize);
            scales.Add(FontScales.Smaller, SmallerFontSize);
            scales.Add(FontScales.HUD, HudFontSize);

            Viewport viewport = game.GraphicsDevice.Viewport;
            // The viewport is captured only once here, so a later change to the viewport does not
            // affect GetScale or GetHeight.
            viewRect = new Rectangle(viewport.X, game.GraphicsDevice.Viewport.Y, game.GraphicsDevice.Viewport.Width, game.GraphicsDevice.Viewport.Height);
        }

        public static SpriteFont GetFont(FontType type)
        {
            return fonts[type];
        }

        public static float GetScale(FontScales size, SpriteFont font)
        {
            return scales[size] * viewRect.Height / font.MeasureString(TestString).Y;
        }

        public static float GetHeight(FontScales size)
        {
            // Gives the pixel height for a size class, for example 0.07 * 720 = 50.4 for Regular.
            return scales[size] * viewRect.Height;
        }
    }
}
