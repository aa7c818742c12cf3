/*
 * Shows a full-screen briefing page with a centered title across the top and body text centered
 * beneath it. Up to three button prompts (A, B, Back) sit along the bottom, each tied to a game
 * state that pressing that button moves to. The constructor loads fonts and textures, lays out the
 * title and body, then calls layoutButtons. The three state setters call layoutButtons again so
 * prompts appear or move as states are assigned. OnUpdate and OnRender use the same null checks,
 * so a prompt is drawn and answered only while its state is non-null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
namespace BrariRa.Go
{
    class BriefingState:GameState
    {
        private TextBlock body;
        private TextBlock title;

        private TextBlock aText;
        private TextBlock backText;
        private TextBlock bText;
        /// <summary>
        /// A null state hides its prompt and makes its button do nothing; layoutButtons, OnUpdate
        /// and OnRender all key off these three fields.
        /// </summary>
        private IGameState aState;
        private IGameState backState;
        private IGameState bState;

        private readonly string aString;
        private readonly string backString;
        private readonly string bString;

        private readonly SpriteFont buttonFont;
        private readonly SpriteFont bodyFont;
        private readonly SpriteFont titleFont;

        private readonly Texture2D aImage;
        private readonly Texture2D backImage;
        private readonly Texture2D bImage;
        private readonly Texture2D background;

        private Rectangle aImageLocation;
        private Rectangle backImageLocation;
        private Rectangle bImageLocation;

        /// <summary>
        /// When null, OnUpdate accepts the buttons from any player's gamepad instead of a single
        /// owner.
        /// </summary>
        private Gamepad controllingPlayer;

        private int imageHeight;

        public BriefingState(string titleText, string bodyText, string aString, IGameState aState,
                                        string bString, IGameState bState, string backString, IGameState backState,
                                        Gamepad controllingPlayer)
        {
            this.aState = aState;
            this.aString = aString;
            this.bString = bString;
            this.bState = bState;
            this.backString = backString;
            this.backState = backState;
            this.controllingPlayer = controllingPlayer;
            // Height reserved per button row below the body text, 1.75 times the small font
            // height; the body box subtracts two of these so it stays clear of the two stacked
            // left-hand prompts.
            imageHeight = (int)(FontManager.GetHeight(FontScales.Small) * 1.75);
            
            buttonFont = FontManager.GetFont(FontType.Menu);
            bodyFont = FontManager.GetFont(FontType.TutorialBody);
            titleFont = FontManager.GetFont(FontType.Title);

            background = Content.Load<Texture2D>("paper_background");

            bImage = Content.Load<Texture2D>(@"buttons\button_b");
            aImage = Content.Load<Texture2D>(@"buttons\button_a");
            backImage = Content.Load<Texture2D>(@"buttons\button_back");
            
            // The title is horizontally centered along the top of the title-safe area, and its
            // height then sets where the body starts.
            title = TextBlock.GetHCenteredPositionedStringSet(titleText, TitleSafeRect.Left, TitleSafeRect.Right,
                TitleSafeRect.Top, titleFont, FontScales.Regular);


            // Body box runs from below the title to the bottom of the safe area less two button
            // rows; e.g. safe height 576, title height 60 and imageHeight 42 leave 576 - 60 - 84 =
            // 432 pixels, with the text vertically centered inside.
            body = TextBlock.GetVCenteredPositionedStringSet(bodyText,
                new Rectangle(TitleSafeRect.X, TitleSafeRect.Y + (int)title.Height,
                                                TitleSafeRect.Width, TitleSafeRect.Height - (int)title.Height - 2*imageHeight),
                bodyFont, HAlignment.Center, FontScales.Small);
            // Runs after the fonts and textures are loaded, since it reads the image sizes and the
            // button font.
            layoutButtons();
        }

        /// <summary>
        /// Positions each prompt whose state is non-null; prompts for null states keep whatever
        /// rectangles and text they already had and are simply not drawn.
        /// </summary>
        private void layoutButtons()
        {
            // Each prompt row is 1.5 small-font heights tall, a little less than the imageHeight
            // reserved in the constructor.
            int barHeight = (int)(FontManager.GetHeight(FontScales.Small)*1.5);

            if (bState != null)
            {
                // Scales the button image to the bar height while keeping its aspect ratio: a
                // 64x64 image with a 32-pixel bar gives scale 0.5 and width 32.
                float imageScale =(float)barHeight/(float)bImage.Height;
                int imageWidth = (int)(imageScale*bImage.Width);
                bImageLocation = new Rectangle(TitleSafeRect.Left, TitleSafeRect.Bottom - barHeight, imageWidth, barHeight);
                // The label sits right of the image and fills the rest of the left half of the
                // safe area.
                bText = TextBlock.GetVCenteredPositionedStringSet(bString, new Rectangle(TitleSafeRect.X + imageWidth, TitleSafeRect.Bottom - barHeight,
                        TitleSafeRect.Width / 2 - imageWidth, barHeight), buttonFont, HAlignment.Left, FontScales.Small);
            }

            if (aState != null)
            {
                float imageScale = (float)barHeight/(float)aImage.Height;
                int imageWidth = (int)(imageScale * aImage.Width);
                // A goes on the bottom row when there is no B prompt, otherwise one row above B,
                // so the two never overlap.
                aImageLocation = new Rectangle(TitleSafeRect.Left, TitleSafeRect.Bottom - (bState == null ? barHeight : barHeight * 2), imageWidth, barHeight);
                aText = TextBlock.GetVCenteredPositionedStringSet(aString, new Rectangle(TitleSafeRect.X + imageWidth, TitleSafeRect.Bottom - (bState == null ? barHeight : barHeight*2),
                        TitleSafeRect.Width / 2 - imageWidth, barHeight), buttonFont, HAlignment.Left, FontScales.Small);
            }

            if (backState != null)
            {
                float imageScale = (float)barHeight / (float)backImage.Height;
                int imageWidth = (int)(imageScale * backImage.Width);
                // Back is anchored to the bottom-right corner; its label fills the right half
                // minus the image and is right-aligned so it ends against the image.
                backImageLocation = new Rectangle(TitleSafeRect.Right - imageWidth, TitleSafeRect.Bottom - barHeight, imageWidth, barHeight);
                backText = TextBlock.GetVCenteredPositionedStringSet(backString, new Rectangle(TitleSafeRect.Left + TitleSafeRect.Width / 2, TitleSafeRect.Bottom - barHeight,
                        TitleSafeRect.Width / 2 - imageWidth, barHeight), buttonFont, HAlignment.Right, FontScales.Small);
            }
        }


        protected override void OnUpdate(GameTime gameTime)
        {
            
            if (controllingPlayer !=null)
            {
                // The three checks are independent and run in the order Back, B, A, so a frame in
                // which several are clicked can call EndStateWithoutDispose more than once.
                if (controllingPlayer.ButtonClick(Buttons.Back) && backState != null)
                    this.EndStateWithoutDispose(backState);
                if (controllingPlayer.ButtonClick(Buttons.B) && bState != null)
                    this.EndStateWithoutDispose(bState);
                if (controllingPlayer.ButtonClick(Buttons.A) && aState != null)
                    this.EndStateWithoutDispose(aState);
            }
            else
            {
                // With no owner, a click by any player counts; AnyPlayerButtonClick returns null
                // when nobody clicked that button.
                if (Gamepad.AnyPlayerButtonClick(Buttons.Back) != null && backState != null)
                    this.EndStateWithoutDispose(backState);
                if (Gamepad.AnyPlayerButtonClick(Buttons.B) != null && bState != null)
                    this.EndStateWithoutDispose(bState);
                if (Gamepad.AnyPlayerButtonClick(Buttons.A) != null && aState != null)
                    this.EndStateWithoutDispose(aState);                
            }
        }

        protected override void OnRender()
        {
            SpriteBatch.Begin();
            // The paper background is stretched over the whole view before the title and body are
            // drawn on it in black.
            SpriteBatch.Draw(background, ViewRect, Color.White);
            SpriteBatch.DrawString(title, Color.Black);

            SpriteBatch.DrawString(body, Color.Black);


            // Same null test as layoutButtons, so the rectangles and text blocks drawn here are
            // the ones it built.
            if (aState != null)
            {
                SpriteBatch.Draw(aImage, this.aImageLocation, Color.White);
                SpriteBatch.DrawString(aText, Color.Black);
            }

            if (bState != null)
            {
                SpriteBatch.Draw(bImage, this.bImageLocation, Color.White);
                SpriteBatch.DrawString(bText, Color.Black);
            }

            if (backState != null)
            {
                SpriteBatch.Draw(backImage, this.backImageLocation, Color.White);
                SpriteBatch.DrawString(backText, Color.Black);
            }
            SpriteBatch.End();
        }

        public IGameState AState
        {
            get { return aState; }
            // Re-running layout makes the A prompt appear as soon as its state goes from null to
            // non-null.
            set
            {
                aState = value;
                layoutButtons();
            }
        }

        public IGameState BState
        {
            get { return bState; }
            // Setting or clearing B also moves the A prompt between the bottom row and the row
            // above it.
            set
            {
                bState = value;
                layoutButtons();
            }
        }

        public IGameState BackState
        {
            get { return backState; }
            // Re-running layout places the Back prompt as soon as its state becomes non-null.
            set
            {
                backState = value;
                layoutButtons();
            }
        }
    }
}
