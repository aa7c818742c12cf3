using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace BrariRa.Go
{
    /// <summary>
    /// Defines the confirmation state shown before accepting a game invite
    /// </summary>
    public class ConfirmAcceptInviteState : GameState
    {

        /// <summary>
        /// Label beside the B button; it and the button are drawn and active only while
        /// IsDiscoState is false.
        /// </summary>
        private const string cancelMessage = "Cancel";

        /// <summary>
        /// Creates a new ConfirmAcceptInviteState
        /// </summary>
        /// <param name="cancelAction">Function that defines the next state when the user cancels</param>
        /// <param name="owner">Player that owns this state. Only this player can manipulate the menu</param>
        public ConfirmAcceptInviteState(Func<IGameState> cancelAction, Gamepad owner)
        {
            this.cancelAction = cancelAction;
            titleMessage = "Really Quit This Game?";
            ConfirmMessage = "Confirm";
            this.owner = owner;
            
            titleFont = FontManager.GetFont(FontType.Title);
            textFont = FontManager.GetFont(FontType.Text);
            aButton = Content.Load<Texture2D>("buttons\\button_a");
            bButton = Content.Load<Texture2D>("buttons\\button_b");
            background = Content.Load<Texture2D>("paper_background");

            //Positioning!
            int buttonSize = (int)(Math.Min(ViewRect.Height, ViewRect.Width) * 0.1);
            // Buttons are square, 10% of the shorter screen side. At 1280x720 that is 72, with A
            // at (128, 360) and B at x = 1024 on the same row.
            aRect = new Rectangle((int)(ViewRect.Width * 0.1f), (int)(ViewRect.Height * 0.5f), buttonSize, buttonSize);
            bRect = new Rectangle((int)(ViewRect.Width * 0.8f), aRect.Y, aRect.Width, aRect.Height);
            // The right edge of the A button, half way down, so "Confirm" starts just right of it.
            confirmPos = new Vector2(aRect.X + aRect.Width, aRect.Y + (float)aRect.Height / 2);
            // The origin is left-middle, so the text is centred on the button row and grows to the
            // right.
            confirmOrigin = new Vector2(0, textFont.MeasureString(ConfirmMessage).Y / 2);
            cancelPos = new Vector2(bRect.X, bRect.Y + bRect.Height / 2);
            // The origin is right-middle, so "Cancel" ends at the left edge of the B button
            // whatever its width.
            cancelOrigin = new Vector2(textFont.MeasureString(cancelMessage).X, textFont.MeasureString(cancelMessage).Y / 2);
            titleFontScale = FontManager.GetScale(FontScales.Regular, titleFont);
            textFontScale = FontManager.GetScale(FontScales.Regular, textFont);
                        
            titleBox = new Rectangle((int)(ViewRect.Width * 0.2f), (int)(ViewRect.Height * 0.1f), (int)(ViewRect.Width * 0.6f), (int)(ViewRect.Height * 0.3f));
            titleSet = TextBlock.GetVCenteredPositionedStringSet(titleMessage, titleBox, titleFont, HAlignment.Center, FontScales.Regular);

            // Callers set this after construction to hide and disable cancelling.
            IsDiscoState = false;
            
        }

        private Gamepad owner; //The player that can manipulate this menu
        private Func<IGameState> cancelAction; //The action to perform if the user selects "No"
        private SpriteFont titleFont; //Font to use for title
        private SpriteFont textFont; //Font to use for other text
        private Texture2D aButton; //Texture for the 'a' button
        private Texture2D bButton; //Texture for the 'b' button
        private Texture2D background; //background texture
        private Rectangle bRect; //Rect that encloses the 'b' button
        private Rectangle aRect; //Rect that encloses the 'a' button
        private float titleFontScale; //Scale to make titleFont 7 percent of the screen height
        private float textFontScale; //Scale to make textFont 7 percent of the screen height
        private Vector2 confirmPos; //Position of the "CONFIRM" message
        private Vector2 confirmOrigin; //Origin to draw the "CONFIRM" message
        private Vector2 cancelPos; //Position of the "CANCEL" message
        private Vector2 cancelOrigin; //Origin to draw the "CANCEL" message
        private string titleMessage;
        public string ConfirmMessage;
        private TextBlock titleSet;
        private Rectangle titleBox;
        public bool IsDiscoState; //When set, the cancel option is hidden and disabled



        /// <summary>
        /// Performs an update on the menu.
        /// Accepts the invite when the A button is pressed and cancels when the B button is pressed
        /// </summary>
        /// <param name="gameTime">Time snapshot</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            if (owner.ButtonClick(Buttons.A))
            {
                // Any session still open is disposed before InviteAccepted is called.
                if (GoNetwork.Instance.IsInSession)
                {
                    GoNetwork.Instance.Dispose();
                }

                GoNetwork.Instance.InviteAccepted();
                
                // The board is created only to read its default size for the local player.
                Goban goban = new GamePlayGoban();
                // The accepting player is always Black and the remote player White.
                LocalHumanPlayer localPlayer = new LocalHumanPlayer(owner, StoneColor.Black, goban.size);
                RemoteHumanPlayer remotePlayer = new RemoteHumanPlayer(StoneColor.White);

                // Forwards every local move to the network session.
                localPlayer.ActionPerformed += new PlayerActionHandler(GoNetwork.Instance.LocalPlayerActionPerformed);
                EndState(new NetworkBoardSizeSelectorState(localPlayer, remotePlayer));
                
            }

            // Both checks run in the same frame, so if A and B are clicked together the cancel
            // state replaces the board size selector.
            if (owner.ButtonClick(Buttons.B) && !IsDiscoState)
            {
                EndState(cancelAction());
            }
            else
            {
                // The session is pumped only on frames where the state is not being cancelled.
                if (GoNetwork.Instance.IsInSession)
                {
                    GoNetwork.Instance.Update();
                }
            }
        }

        /// <summary>
        /// Renders this state
        /// </summary>
        protected override void OnRender()
        {
            SpriteBatch.Begin();

            SpriteBatch.Draw(background, ViewRect, Color.White);

            SpriteBatch.DrawString(titleSet, Color.Black);
            SpriteBatch.DrawString(textFont, ConfirmMessage, confirmPos, Color.Black, 0, confirmOrigin, textFontScale, SpriteEffects.None, 0);
            
            SpriteBatch.Draw(aButton, aRect, Color.White);
            if (!IsDiscoState) {
                SpriteBatch.DrawString(textFont, cancelMessage, cancelPos, Color.Black, 0, cancelOrigin, textFontScale, SpriteEffects.None, 0);
                SpriteBatch.Draw(bButton, bRect, Color.White);
            }
            SpriteBatch.End();
        }
        
    }
}
