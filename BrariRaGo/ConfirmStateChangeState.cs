/*
 * Shows a yes/no screen that decides which game state comes next: A ends this state with the state
 * returned by the confirm factory, and B (when allowed) ends it with the cancel factory's state or
 * pops back to the previous one. The four-argument network constructor loads fonts and art and
 * computes every layout rectangle from ViewRect. The other constructors chain into it and then
 * replace the title or confirm text, rebuilding the title text block because it was laid out from
 * the old message. A supplied network object is updated on frames with no A or B press.
 */
using System;
using BrariRa.Matchmaking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BrariRa.Go
{
    internal class ConfirmStateChangeState : GameState
    {
        /// <summary>
        /// Drawn right-aligned against the B button; measured once in the main constructor to build
        /// cancelOrigin.
        /// </summary>
        private const string cancelMessage = "Cancel";
        private readonly Gamepad owner;
        /// <summary>
        /// Factories rather than ready states, so the next state is only built when the player
        /// actually presses A or B.
        /// </summary>
        private readonly Func<IGameState> confirmAction;
        private readonly Func<IGameState> cancelAction;

        // art
        private SpriteFont titleFont;
        private SpriteFont textFont;
        private Texture2D aButton;
        private Texture2D bButton;
        private Texture2D background;
        Rectangle bRect;
        Rectangle aRect;

        // fonts
        private float titleFontScale;
        private float textFontScale;

        //NETWORK STUFF
        GoNetwork net;

        //Confirm and Cancel Message Origins and positions
        Vector2 confirmPos;
        Vector2 confirmOrigin;

        Vector2 cancelPos;
        Vector2 cancelOrigin;

        string titleMessage;
        public string ConfirmMessage;
        TextBlock titleSet;
        Rectangle titleBox;
        /// <summary>
        /// When true, B is ignored and neither the Cancel text nor the B button is drawn, leaving A
        /// as the only way out.
        /// </summary>
        public bool IsDiscoState;

        public ConfirmStateChangeState(Func<IGameState> confirmAction, Func<IGameState> cancelAction, Gamepad owner)
            : this(confirmAction, cancelAction, owner, (GoNetwork)null) { }

        //Needed for certain fringe scenarios
        public ConfirmStateChangeState(Func<IGameState> confirmAction, Func<IGameState> cancelAction, Gamepad owner, string message)
            : this(confirmAction, cancelAction, owner)
        {
            // Runs after the chained constructors, so the title block they built for the default
            // title is rebuilt below from the given message.
            ConfirmMessage = "Return To Main Menu";
            IsDiscoState = true;
            titleMessage = message;
            titleSet = TextBlock.GetVCenteredPositionedStringSet(titleMessage, titleBox, titleFont, HAlignment.Center, FontScales.Regular);
        }

        /// <summary>
        /// The cancel factory is null here, so B falls back to PopState.
        /// </summary>
        public ConfirmStateChangeState(Func<IGameState> confirmAction, Gamepad owner, GoNetwork net)
            : this(confirmAction, null, owner, net)
        {

        }

        public ConfirmStateChangeState(Func<IGameState> confirmAction, Func<IGameState> cancelAction, Gamepad owner, GoNetwork net)
        {
            this.confirmAction = confirmAction;
            this.cancelAction = cancelAction;
            this.owner = owner;
            this.titleMessage = "Really Quit This Game?";
            this.ConfirmMessage = "Confirm";
            this.titleFont = FontManager.GetFont(FontType.Title);
            this.textFont = FontManager.GetFont(FontType.Text);

            //Load art            
            aButton = Content.Load<Texture2D>(@"buttons\button_a");
            bButton = Content.Load<Texture2D>(@"buttons\button_b");
            background = Content.Load<Texture2D>("paper_background");

            //Set up button locations
            int size = (int)(Math.Min(ViewRect.Height, ViewRect.Width) * 0.1);
            aRect = new Rectangle((int)(ViewRect.Width * 0.1f), (int)(ViewRect.Height * 0.5f), size, size);
            bRect = new Rectangle((int)(ViewRect.Width * 0.8f), aRect.Y, aRect.Width, aRect.Height);

            //set up message origins
            confirmPos = new Vector2(aRect.X + aRect.Width, aRect.Y + (aRect.Height / 2f));
            confirmOrigin = new Vector2(0, textFont.MeasureString(ConfirmMessage).Y / 2);

            cancelPos = new Vector2(bRect.X, bRect.Y + (bRect.Height / 2));
            // Using the full text width as origin X makes Cancel end exactly at the B button's
            // left edge.
            cancelOrigin = new Vector2(textFont.MeasureString(cancelMessage).X, textFont.MeasureString(cancelMessage).Y / 2);

            titleFontScale = FontManager.GetScale(FontScales.Regular, titleFont);
            textFontScale = FontManager.GetScale(FontScales.Regular, textFont);

            IsDiscoState = false;
            // The title area spans the middle 60% of the width, starting 10% down and 30% tall;
            // the title is centred in it.
            titleBox = new Rectangle((int)(ViewRect.Width * 0.2f),
                                         (int)(ViewRect.Height * 0.1f),
                                         (int)(ViewRect.Width * 0.6f),
                                         (int)(ViewRect.Height * 0.3f));
            titleSet = TextBlock.GetVCenteredPositionedStringSet(titleMessage, titleBox, titleFont, HAlignment.Center, FontScales.Regular);

            this.net = net;
        }

        public ConfirmStateChangeState(Func<IGameState> confirmAction,
                                        Func<IGameState> cancelAction,
                                        Gamepad owner,
                                        string titleMessage,
                                        string confirmMessage) : this(confirmAction, cancelAction, owner)
        {
            this.titleMessage = titleMessage;
            this.ConfirmMessage = confirmMessage;
            // Re-measured because the origin set by the chained constructor came from the default
            // confirm text.
            this.confirmOrigin = new Vector2(0, textFont.MeasureString(confirmMessage).Y / 2);
            titleSet = TextBlock.GetVCenteredPositionedStringSet(titleMessage, titleBox, titleFont, HAlignment.Center, FontScales.Regular);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // A is checked first, so if A and B are clicked in the same frame, confirm wins.
            if (owner.ButtonClick(Buttons.A))
            {
                EndState(confirmAction());
            }
            else if (owner.ButtonClick(Buttons.B) && !IsDiscoState)
            {
                if (cancelAction != null) EndState(cancelAction());
                else PopState();
            }
            else if (net != null)
            {
                // Network updates are skipped on the frame a button press ends the state.
                net.Update();
            }
        }

        protected override void OnRender()
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(background, ViewRect, Color.White);
            TextBlockExtensions.DrawString(SpriteBatch, titleSet, Color.Black);
            SpriteBatch.DrawString(textFont, ConfirmMessage, confirmPos, Color.Black, 0f, confirmOrigin, textFontScale, SpriteEffects.None, 0);            
            SpriteBatch.Draw(aButton, aRect, Color.White);
            if (!IsDiscoState)
            {
                SpriteBatch.DrawString(textFont, cancelMessage, cancelPos, Color.Black, 0f, cancelOrigin, textFontScale, SpriteEffects.None, 0);
                SpriteBatch.Draw(bButton, bRect, Color.White);
            }
            SpriteBatch.End();
        }
    }
}
