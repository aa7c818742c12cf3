/*
 * Lays out and drives a vertical text menu over a background texture for the game states that
 * derive from it. The constructor loads the background and menu font, turns the two font-scale
 * settings into numbers, and positions every item and the optional title once; later frames do not
 * move them. Each update polls the gamepad input and calls derived classes back through OnCancel
 * and OnSelect. OnRender draws the selected item at the larger scale and disabled items in a
 * dimmed color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.Go
{
    /// <summary>
    /// Base class for any state that shows a menu
    /// </summary>
    public abstract class MenuState : GameState
    {
        public struct MenuItem
        {
            public string Text;
            public bool Enabled;

            public Vector2 Position;
            public Vector2 Origin;

            public MenuItem(string text)
            {
                Text = text;
                Enabled = true;

                Position = Vector2.Zero;
                Origin = Vector2.Zero;
            }
        }

        /// <summary>
        /// Mid grey at half alpha, used for items whose Enabled flag is false; Enabled only changes
        /// the draw color here, so navigation and OnSelect still reach disabled items.
        /// </summary>
        private static readonly Color INACTIVE_COLOR = new Color(128, 128, 128, 128);

        protected readonly MenuState.MenuItem[] menuItems;
        private TextBlock menuTitle;
        private Vector2 titleOrigin;

        protected Texture2D backgroundTexture;
        protected SpriteFont font;

        protected MenuInputAll input;

        protected int selectedIndex;

        private float normalScale;
        private float selectedScale;

        public MenuState(string[] menuItemText, string menuTitle, Gamepad[] gamepads)
            : this(menuItemText, menuTitle, gamepads, FontScales.Small, FontScales.Regular)
        {

        }

        public MenuState(string[] menuItemText, string menuTitle, Gamepad[] gamepads, FontScales normalScale, FontScales selectedScale)
        {
            backgroundTexture = Content.Load<Texture2D>("Background");

            this.input = new MenuInputAll(gamepads);

            font = FontManager.GetFont(FontType.Menu);

            this.normalScale    = FontManager.GetScale(normalScale, font);
            this.selectedScale  = FontManager.GetScale(selectedScale, font);

            menuItems = new MenuItem[menuItemText.Length];
            selectedIndex = 0;

            float centerX = ViewRect.Width / 2;
            float centerY = ViewRect.Height * 0.9f;

            // Items are placed from the last one upward, starting at 90% of the view height. Each
            // step uses the selected scale so an enlarged selection does not overlap its
            // neighbour; for example, a 30-pixel line height with selected scale 1.5 puts items 45
            // pixels apart.
            for (int i = menuItems.Length - 1; i >= 0; i--)
            {
                Vector2 size = font.MeasureString(menuItemText[i]);

                menuItems[i] = new MenuItem(menuItemText[i]);
                // Using half the measured size as the origin centers each string on its position,
                // so scaling it grows it around that center.
                menuItems[i].Origin = size / 2;
                menuItems[i].Position = new Vector2(centerX, centerY);

                centerY -= size.Y * this.selectedScale;
            }

            if (menuTitle != null && menuTitle.Length > 0)
            {
                this.menuTitle = TextBlock.GetHCenteredPositionedStringSet(
                    menuTitle,
                    (int)(ViewRect.X + ViewRect.Width * 0.1),
                    (int)(ViewRect.X + ViewRect.Width * 0.9),
                    (int)(ViewRect.Y + ViewRect.Height * 0.1),
                    font, FontScales.Regular);

                titleOrigin = new Vector2(font.MeasureString(menuTitle).X / 2, 0);
            }
            else
            {
                this.menuTitle = null;
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            input.Update(gameTime);

            // Cancel is checked apart from the chain below, so one update can run both OnCancel
            // and a move or a select.
            if (input.Cancel)
            {
                OnCancel();
            }

            if (input.MoveDown)
            {
                SoundManager.Instance.PlayFX(SoundFX.MenuNavigate);
                // Selection wraps both ways and needs at least one item, because the wrap divides
                // by the item count. With three items, moving down from 2 gives 0, and moving up
                // from 0 gives (0 + 3 - 1) % 3 = 2.
                selectedIndex = ++selectedIndex % menuItems.Length;
            }
            else if (input.MoveUp)
            {
                SoundManager.Instance.PlayFX(SoundFX.MenuNavigate);
                selectedIndex = (selectedIndex + menuItems.Length - 1) % menuItems.Length;
            }
            else if (input.Select)
            {
                OnSelect(input.firstPlayerToSelect, selectedIndex);
            }
        }

        protected abstract void OnCancel();

        protected abstract void OnSelect(Gamepad chooser, int choice);

        /// <summary>
        /// Plays the select sound before handing over to the next state.
        /// </summary>
        protected override void EndState(IGameState nextState)
        {
            SoundManager.Instance.PlayFX(SoundFX.MenuSelect);
            base.EndState(nextState);
        }

        protected override void OnRender()
        {
            if (!SpriteBatch.IsDisposed)
            {
                SpriteBatch.Begin();

                SpriteBatch.Draw(backgroundTexture, ViewRect, Defines.MenuBackgroundColorModulation);

                SpriteBatch.DrawString(menuTitle, Color.White);
                

                for (int i = 0; i < menuItems.Length; i++)
                {
                    Color c = menuItems[i].Enabled ? Color.White : INACTIVE_COLOR;

                    SpriteBatch.DrawString(
                        font, menuItems[i].Text, menuItems[i].Position,
                        c, 0, menuItems[i].Origin,
                        (selectedIndex == i) ? this.selectedScale : this.normalScale,
                        SpriteEffects.None, 0);
                }

                SpriteBatch.End();
            }
        }
    }
}
