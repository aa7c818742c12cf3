using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.Go
{
    /// <summary>
    /// Draws a <see cref="TextBlock"/> through a <see cref="SpriteBatch"/>.
    /// </summary>
    public static class TextBlockExtensions
    {
        /// <summary>
        /// Draws the block's lines; draws nothing for a null block.
        /// </summary>
        public static void DrawString(this SpriteBatch spriteBatch, TextBlock textBlock, Color color)
        {
            // Callers may pass null here instead of checking first. The instance method would
            // throw on a null block.
            if (textBlock != null)
            {
                textBlock.DrawString(spriteBatch, color);
            }
        }
    }
}
