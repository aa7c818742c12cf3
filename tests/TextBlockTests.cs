/*
 * Checks how TextBlock wraps and places its lines by reading its private font, lines, positions
 * and scale fields through GameFixture.Field. Each line is measured with that font to get its
 * drawn width, which is then compared with the layout limits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BrariRa.Go.Tests
{
    [Collection("Game")]
    public class TextBlockTests
    {
        private const string LongText = "Two players, Black and White, take turns placing stones on the intersections of the board.";

        private readonly GameFixture game;

        public TextBlockTests(GameFixture game)
        {
            this.game = game;
        }

        private static float Width(TextBlock block, int line)
        {
            // The drawn width is the font's measured width of the line times the block's scale.
            SpriteFont font = GameFixture.Field<SpriteFont>(block, "font");
            return font.MeasureString(GameFixture.Field<string[]>(block, "lines")[line]).X * GameFixture.Field<float>(block, "scale");
        }

        [Fact]
        public void LongTextWrapsInsideItsWidthAndGrowsInHeight()
        {
            game.Run(g =>
            {
                SpriteFont font = FontManager.GetFont(FontType.TutorialBody);
                // The one-line "Go" block gives the height of a single line for the same font and
                // scale.
                TextBlock line = TextBlock.GetLeftPositionedStringSet("Go", 100, 500, 50, font, FontScales.Small);
                TextBlock block = TextBlock.GetLeftPositionedStringSet(LongText, 100, 500, 50, font, FontScales.Small);

                string[] lines = GameFixture.Field<string[]>(block, "lines");
                Assert.True(lines.Length > 2);
                // Joining with single spaces must give back the text, so lines break only at
                // spaces and lose only that space.
                Assert.Equal(LongText, string.Join(" ", lines));
                for (int i = 0; i < lines.Length; i++)
                {
                    // Between x 100 and x 500, each line must be no wider than 400 and must not be
                    // empty.
                    Assert.InRange(Width(block, i), 1, 400);
                    // Lines start at x 100 and step down by one line height from y 50.
                    Assert.Equal(new Vector2(100, 50 + i * line.Height), GameFixture.Field<Vector2[]>(block, "positions")[i]);
                }
                Assert.Equal(lines.Length * line.Height, block.Height, 3);
            });
        }

        [Fact]
        public void CenteredBlockKeepsLineBreaksAndIsCenteredInItsBox()
        {
            game.Run(g =>
            {
                SpriteFont font = FontManager.GetFont(FontType.Title);
                // The box centre is 100 + 1000 / 2 = 600 across and 100 + 400 / 2 = 300 down, and
                // centring is checked to one decimal place.
                Rectangle box = new Rectangle(100, 100, 1000, 400);
                TextBlock block = TextBlock.GetVCenteredPositionedStringSet("Your Opponent\nHas Been Disconnected", box, font,
                    HAlignment.Center, FontScales.Regular);

                Assert.Equal(new[] { "Your Opponent", "Has Been Disconnected" }, GameFixture.Field<string[]>(block, "lines"));
                Vector2[] positions = GameFixture.Field<Vector2[]>(block, "positions");
                for (int i = 0; i < positions.Length; i++)
                {
                    Assert.Equal(600, positions[i].X + Width(block, i) / 2, 1);
                }
                Assert.Equal(300, positions[0].Y + block.Height / 2, 1);

                // Centred between 128 and 1152, the line's middle falls at 640, with its top at
                // 72.
                TextBlock title = TextBlock.GetHCenteredPositionedStringSet("Select Board Size", 128, 1152, 72, font, FontScales.Regular);
                Assert.Equal(640, GameFixture.Field<Vector2[]>(title, "positions")[0].X + Width(title, 0) / 2, 1);
                Assert.Equal(72, GameFixture.Field<Vector2[]>(title, "positions")[0].Y);
            });
        }
    }
}
