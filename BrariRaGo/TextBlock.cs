/*
 * Lays out a string once, at creation, into lines with their screen positions, then draws them
 * with the font and scale fixed at that time. The three factory methods all go through Layout,
 * which gets the scale and line height from FontManager, wraps the text with Wrap and places each
 * line by its alignment. The vertical variant then shifts every position down. The private
 * constructor limits creation to these methods.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.Go
{
    /// <summary>
    /// Text laid out in lines: words wrap to the given width and "\n" starts a new line.
    /// </summary>
    public class TextBlock
    {
        /// <summary>
        /// lines and positions are parallel arrays: positions[i] is the top-left corner of
        /// lines[i].
        /// </summary>
        private readonly SpriteFont font;
        private readonly float scale;
        private readonly string[] lines;
        private readonly Vector2[] positions;

        private TextBlock(SpriteFont font, float scale, string[] lines, Vector2[] positions, float height)
        {
            this.font = font;
            this.scale = scale;
            this.lines = lines;
            this.positions = positions;
            this.Height = height;
        }

        /// <summary>
        /// The height of all the lines on screen.
        /// </summary>
        public readonly float Height;

        /// <summary>
        /// Lines centered between left and right, starting at top.
        /// </summary>
        public static TextBlock GetHCenteredPositionedStringSet(string text, int left, int right, int top,
            SpriteFont font, FontScales scale)
        {
            return Layout(text, left, right, top, font, scale, HAlignment.Center);
        }

        /// <summary>
        /// Lines aligned in the box, the whole block centered vertically in it.
        /// </summary>
        public static TextBlock GetVCenteredPositionedStringSet(string text, Rectangle box, SpriteFont font,
            HAlignment alignment, FontScales scale)
        {
            TextBlock block = Layout(text, box.Left, box.Right, box.Top, font, scale, alignment);
            float offset = (box.Height - block.Height) / 2;
            for (int i = 0; i < block.positions.Length; i++)
            {
                // The block holds this same array, so moving the positions here moves the drawn
                // lines.
                block.positions[i].Y += offset;
            }
            return block;
        }

        /// <summary>
        /// Left-aligned lines between left and right, starting at top.
        /// </summary>
        public static TextBlock GetLeftPositionedStringSet(string text, float left, float right, float top,
            SpriteFont font, FontScales scale)
        {
            return Layout(text, left, right, top, font, scale, HAlignment.Left);
        }

        private static TextBlock Layout(string text, float left, float right, float top, SpriteFont font,
            FontScales size, HAlignment alignment)
        {
            float scale = FontManager.GetScale(size, font);
            // Line spacing comes from the size alone, not from measuring each line, so Height is
            // the line count times this value.
            float lineHeight = FontManager.GetHeight(size);
            // Null text becomes a single empty line, so a block always has at least one line.
            List<string> lines = Wrap(text ?? string.Empty, font, scale, right - left);
            Vector2[] positions = new Vector2[lines.Count];

            for (int i = 0; i < lines.Count; i++)
            {
                float width = font.MeasureString(lines[i]).X * scale;
                float x = left;
                if (alignment == HAlignment.Center)
                {
                    x = (left + right - width) / 2;
                }
                else if (alignment == HAlignment.Right)
                {
                    x = right - width;
                }
                positions[i] = new Vector2(x, top + i * lineHeight);
            }

            return new TextBlock(font, scale, lines.ToArray(), positions, lines.Count * lineHeight);
        }

        private static List<string> Wrap(string text, SpriteFont font, float scale, float width)
        {
            List<string> lines = new List<string>();
            // Removing "\r" makes "\r\n" break lines the same way as "\n", and each paragraph ends
            // a line of its own, even an empty one.
            foreach (string paragraph in text.Replace("\r", "").Split('\n'))
            {
                string line = null;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line == null ? word : line + " " + word;
                    // The first word of a line is always kept, so a word wider than width stays
                    // whole on its own line rather than being split.
                    if (line != null && font.MeasureString(candidate).X * scale > width)
                    {
                        lines.Add(line);
                        candidate = word;
                    }
                    line = candidate;
                }
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// Draws the lines at their positions.
        /// </summary>
        public void DrawString(SpriteBatch spriteBatch, Color color)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                // Each line is drawn at its stored position with the stored scale, no rotation and
                // a zero origin.
                spriteBatch.DrawString(font, lines[i], positions[i], color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            }
        }
    }
}
