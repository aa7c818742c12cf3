/*
 * Shows a menu of the tutorials loaded from content, followed by an Exit entry, beside a paper
 * panel that describes the highlighted entry. The constructor builds Tutorial objects from four
 * content facades, using none if any load throws, and lays the items out in a column. Each update
 * reads input from any controller and wraps the highlight up or down. Select either ends the state
 * or hands control to the state the chosen tutorial starts, leaving this menu undisposed.
 * Rendering rebuilds the description for the current choice every frame.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BrariRa.Go
{
    /// <summary>
    /// Menu state class for tutorials
    /// </summary>
    public class TutorialMenuState : GameState
    {
        #region Constants
        private const string EXIT_MENU_ITEM_TEXT = "Exit";
        #endregion

        #region Fields
        /// <summary>
        /// Holds one entry per tutorial in the same order as tutorials, with Exit last, so an index
        /// below the last picks tutorials[index].
        /// </summary>
        private MenuState.MenuItem[] menuItems;
        private Texture2D paper;
        private Rectangle paperRect;
        private TextBlock description;
        private Rectangle descRect;
        private Vector2 titleOrigin;
        private string title;
        private Vector2 titlePosition;

        protected Texture2D backgroundTexture;
        protected SpriteFont font;
        protected MenuInputAll input;
        /// <summary>
        /// Index into menuItems; the last index is Exit.
        /// </summary>
        protected int currentChoice;
        /// <summary>
        /// Unselected items use the small scale; the selected item and the title use the regular
        /// scale.
        /// </summary>
        private float normalScale;
        private float selectedScale;
        private Tutorial[] tutorials;
        #endregion

        #region Initialization
        /// <summary>
        /// Starting state for the tutorial menu.
        /// </summary>
        public TutorialMenuState()
        {
            // load assets
            backgroundTexture = Content.Load<Texture2D>("Background");
            paper = Content.Load<Texture2D>("paper_background");
            // At 1280x720 the paper spans 704,108 with size 448x504, and the description area
            // below sits about 3% of the view inside it (742,129, 371x460).
            paperRect = new Rectangle((int)(ViewRect.Width * 0.55f),
                                      (int)(ViewRect.Height * 0.15f),
                                      (int)(ViewRect.Width * 0.35f),
                                      (int)(ViewRect.Height * 0.7f));
            descRect = new Rectangle((int)(ViewRect.Width * 0.58f),
                                     (int)(ViewRect.Height * 0.18f),
                                     (int)(ViewRect.Width * 0.29f),
                                     (int)(ViewRect.Height * 0.64f));
            font = FontManager.GetFont(FontType.Menu);

            // If loading fails this is empty, and the menu then holds only Exit.
            tutorials = PopulateTutorials();

            //title
            title = "Tutorials";
            titlePosition = new Vector2(ViewRect.Width * 0.1f, ViewRect.Height * 0.15f);
            // An origin at half the text height centres the title vertically on titlePosition;
            // menu items use the same origin.
            titleOrigin = new Vector2(0.0f, font.MeasureString(title).Y / 2);

            // input
            input = new MenuInputAll();

            currentChoice = 0;
            normalScale = FontManager.GetScale(FontScales.Small, font);
            selectedScale = FontManager.GetScale(FontScales.Regular, font);

            // create menu items
            float x = ViewRect.Width * 0.1f;
            float y = ViewRect.Height * 0.3f;
            // The extra slot is for Exit.
            menuItems = new MenuState.MenuItem[tutorials.Length + 1];
            for (int i = 0; i < tutorials.Length; ++i)
            {
                Vector2 size = font.MeasureString(tutorials[i].menuLabel);
                menuItems[i] = new MenuState.MenuItem
                {
                    Text = tutorials[i].menuLabel,
                    Origin = new Vector2(0f, size.Y / 2),
                    Position = new Vector2(x, y)
                };
                // Rows advance by the text height at the selected scale so the enlarged
                // highlighted item fits in its row.
                y += size.Y * selectedScale;
            }

            //create exit menu item
            Vector2 exitSz = font.MeasureString(EXIT_MENU_ITEM_TEXT);
            // Exit takes the y value the loop stopped at, directly below the last tutorial.
            menuItems[tutorials.Length] = new MenuState.MenuItem
            {
                Text = EXIT_MENU_ITEM_TEXT,
                Origin = new Vector2(0f, exitSz.Y / 2),
                Position = new Vector2(x, y)
            };
        }
        #endregion

        #region Updates and Rendering
        private Tutorial[] PopulateTutorials()
        {
            // A failure loading any of the four assets discards them all.
            try
            {
                return new Tutorial[]{ 
                        new Tutorial(Content.Load<TutorialFacade>(@"tutorials\rules1"), Content), 
                        new Tutorial(Content.Load<TutorialFacade>(@"tutorials\rules2"), Content), 
                        new Tutorial(Content.Load<TutorialFacade>(@"tutorials\rules3"), Content), 
                        new Tutorial(Content.Load<TutorialFacade>(@"tutorials\tactics1"), Content) 
                };
            }
            catch
            {
                return new Tutorial[] { };
            }
        }

        /// <summary>
        /// Allows the state to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            // update input
            input.Update(gameTime);

            // if cancel was pressed, end this state
            if (input.Cancel)
            {
                // Cancel leaves the menu the same way as choosing Exit, but without the select
                // sound.
                EndState();
            }

            // if the user presses down, move to the next menu choice
            if (input.MoveDown)
            {
                SoundManager.Instance.PlayFX(SoundFX.MenuNavigate);
                // Wraps around: with four tutorials there are 5 items, so moving down from 4 gives
                // (4+1)%5 = 0.
                currentChoice = (currentChoice + 1) % menuItems.Length;
            }
            // if the user presses up, move to the previous menu choice
            else if (input.MoveUp)
            {
                SoundManager.Instance.PlayFX(SoundFX.MenuNavigate);
                // Adding Length before subtracting keeps the value non-negative: from 0 with 5
                // items, (0+5-1)%5 = 4.
                currentChoice = (currentChoice + menuItems.Length - 1) % menuItems.Length;
            }
            // if the user presses select, do something
            else if (input.Select)
            {
                // The last index is Exit; any other index maps directly onto tutorials.
                SoundManager.Instance.PlayFX(SoundFX.MenuSelect);
                // selected "exit"
                if (currentChoice == menuItems.Length - 1)
                {
                    EndState();
                }
                else
                {
                    // The tutorial builds the next state from this menu and the player who pressed
                    // select, and this state ends without being disposed.
                    EndStateWithoutDispose(tutorials[currentChoice].startTutorial(this, input.firstPlayerToSelect));
                }
            }
        }

        /// <summary>
        /// Allows the state to render itself.
        /// </summary>
        protected override void OnRender()
        {
            // Nothing is drawn once the shared SpriteBatch has been disposed, because Begin would
            // fail on it.
            if (SpriteBatch.IsDisposed)
            {
                return;
            }
            // start drawing
            SpriteBatch.Begin();

            // draw background
            SpriteBatch.Draw(backgroundTexture, ViewRect, Defines.MenuBackgroundColorModulation);
            SpriteBatch.Draw(paper, paperRect, Color.White);

            // draw title
            SpriteBatch.DrawString(font, title, titlePosition, Color.White, 0, titleOrigin, selectedScale, SpriteEffects.None, 0);

            // Exit has no tutorial, so it gets a fixed description.
            string desc = currentChoice != menuItems.Length - 1 ? tutorials[currentChoice].menuDescription : "Exit to main menu.";
            description = TextBlock.GetVCenteredPositionedStringSet(desc, descRect, font, HAlignment.Left, FontScales.Regular);
            description.DrawString(SpriteBatch, Color.Black);

            // draw menu items
            for (int i = 0; i < menuItems.Length; ++i)
            {
                // Only the highlighted entry uses the larger scale, and all entries are drawn in
                // white.
                float scale = currentChoice == i ? selectedScale : normalScale;
                Color color = Color.White;
                SpriteBatch.DrawString(font, menuItems[i].Text, menuItems[i].Position, color, 0, menuItems[i].Origin, scale, SpriteEffects.None, 0);
            }

            // stop drawing
            SpriteBatch.End();
        }
        #endregion
    }
}
