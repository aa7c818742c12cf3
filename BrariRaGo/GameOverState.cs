/*
 * Shows the end-of-game results screen and waits for any player to press A to leave it. The
 * constructor does all the work: it builds each player's "tag: score" line from their stone
 * colour, picks each player's picture or a colour-based fallback, then compares the black and
 * white scores to choose one of three layouts. The layouts are a centred tie, a black win aligned
 * to the right at 90% of the width, or a white win aligned to the left at 10%. OnRender only reads
 * the fields that setup leaves behind. OnUpdate keeps the optional network object updated, and
 * OnDispose disposes both players.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using BrariRa.Matchmaking;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.Go
{
    public class GameOverState : GameState
    {
        /// <summary>
        /// Label drawn beside the A button. Its measured size feeds continueOrigin, so a longer or
        /// shorter label keeps the same alignment against the button.
        /// </summary>
        private const string continueMessage = "Main menu";

        private float blackScore;
        private float whiteScore;

        private SpriteFont messageFont;
        private Player playerOne;
        private Player playerTwo;

        /// <summary>
        /// Assigned only in the two win branches. OnRender draws the crown only when playersTied is
        /// false, so the unassigned value is never drawn.
        /// </summary>
        private Rectangle crownRect;
        private Rectangle aRect;

        private Texture2D backgroundPlate;
        private Texture2D playerOneGamerPic;
        private Texture2D playerTwoGamerPic;
        private Texture2D aButton;
        private Texture2D crown;

        //score positions and rects
        private Vector2 winnerPos;
        /// <summary>
        /// winnerPos is the upper slot and loserPos the lower one, with pictures placed just below
        /// each. In a tie, player one simply takes the upper slot and player two the lower one.
        /// </summary>
        private Rectangle winnerGamerPicRect;
        /// <summary>
        /// Origin in unscaled font units, passed to DrawString. Its X sets the alignment: half the
        /// width centres the text on the slot, the full width right-aligns it, and zero left-aligns
        /// it.
        /// </summary>
        private Vector2 playerOneMessageOrigin;

        private Vector2 loserPos;
        private Rectangle loserGamerPicRect;
        private Vector2 playerTwoMessageOrigin;

        private Vector2 continuePos;
        private Vector2 continueOrigin;

        private float scale;
        private float smallerScale;
        private string playerOneMessage;
        private string playerTwoMessage;

        /// <summary>
        /// Only meaningful when playersTied is false, because OnRender tests playersTied first.
        /// </summary>
        private bool playerOneWon;
        private bool playersTied;

        private GoNetwork net;

        public GameOverState(float blackScore, float whiteScore, Player playerOne, Player playerTwo, GoNetwork net)
        {
            // The sound plays once, when the state is built, rather than on first update or
            // render.
            SoundManager.Instance.PlayFX(SoundFX.GameOver);

            this.messageFont = FontManager.GetFont(FontType.Text);
            this.blackScore = blackScore;
            this.whiteScore = whiteScore;
            this.playerOne = playerOne;
            this.playerTwo = playerTwo;
            this.net = net;

            // Two scales: Regular is used for the player lines and Small for the "Main menu"
            // label.
            scale = FontManager.GetScale(FontScales.Regular, messageFont);
            smallerScale = FontManager.GetScale(FontScales.Small, messageFont);
            
            // A player's score is chosen by their stone colour. With the "0.#" format, a score of
            // 6.5 prints as "Name: 6.5" and 7.0 prints as "Name: 7".
            playerOneMessage = playerOne.StoneColor == StoneColor.Black ? string.Format("{0}: {1:0.#}", playerOne.GamerTag, blackScore) : string.Format("{0}: {1:0.#}", playerOne.GamerTag, whiteScore);
            playerTwoMessage = playerTwo.StoneColor == StoneColor.Black ? string.Format("{0}: {1:0.#}", playerTwo.GamerTag, blackScore) : string.Format("{0}: {1:0.#}", playerTwo.GamerTag, whiteScore);

            // A supplied gamer picture wins. Otherwise a fallback is chosen by stone colour: black
            // gets the snake image and any other colour gets the tiger image.
            if (playerOne.GamerPicture != null)
            {
                playerOneGamerPic = playerOne.GamerPicture;
            }
            else if (playerOne.StoneColor == StoneColor.Black)
            {
                playerOneGamerPic = Content.Load<Texture2D>("player_offline_snake");
            }
            else
            {
                playerOneGamerPic = Content.Load<Texture2D>("player_offline_tiger");
            }

            if (playerTwo.GamerPicture != null)
            {
                playerTwoGamerPic = playerTwo.GamerPicture;
            }
            else if (playerTwo.StoneColor == StoneColor.Black)
            {
                playerTwoGamerPic = Content.Load<Texture2D>("player_offline_snake");
            }
            else
            {
                playerTwoGamerPic = Content.Load<Texture2D>("player_offline_tiger");
            }

            // Exact float equality decides the tie, so 6.5 against 6.5 is a tie, but any
            // difference at all picks a winner branch.
            if (blackScore == whiteScore)
            {
                // Both slots are centred horizontally. On a 1280x720 view, the upper slot is at
                // (640, 216) and the lower one at (640, 360).
                winnerPos = new Vector2(ViewRect.Width * .5f, ViewRect.Height * .3f);
                loserPos = new Vector2(ViewRect.Width * .5f, ViewRect.Height * .5f);

                playerOneMessageOrigin = new Vector2(messageFont.MeasureString(playerOneMessage).X / 2, messageFont.MeasureString(playerOneMessage).Y / 2);
                playerTwoMessageOrigin = new Vector2(messageFont.MeasureString(playerTwoMessage).X / 2, messageFont.MeasureString(playerTwoMessage).Y / 2);

                backgroundPlate = Content.Load<Texture2D>("gameOverTie");
                
                playersTied = true;
                playerOneWon = false;

                // aRect must be built before the picture rectangles, because they use aRect.Width.
                // On 1280x720 its size is (int)99.84 = 99, at (448, 576).
                aRect = new Rectangle((int)(ViewRect.Width * .35f), (int)(ViewRect.Height * .8f), (int)(ViewRect.Width * .078f), (int)(ViewRect.Width * .078f));
                continuePos = new Vector2(aRect.X + (ViewRect.Width * .079f), aRect.Y + (aRect.Height / 2));
                continueOrigin = new Vector2(0, messageFont.MeasureString(continueMessage).Y / 2);

                // This centres the picture under its slot. On 1280x720 it is 640 - 99/2 = 591
                // across and (int)(216 + 21.6) = 237 down, 99x99 in size.
                winnerGamerPicRect = new Rectangle((int)(winnerPos.X - (aRect.Width / 2)), (int)(winnerPos.Y + (ViewRect.Height * .03f)), (int)(ViewRect.Width * .078f), (int)(ViewRect.Width * .078f));
                loserGamerPicRect = new Rectangle((int)(loserPos.X - (aRect.Width / 2)), (int)(loserPos.Y + (ViewRect.Height * .03)), winnerGamerPicRect.Width, winnerGamerPicRect.Height);
            }
            else if (blackScore > whiteScore)
            {
                // Black won, so both lines sit at 90% of the width and use right-aligned origins;
                // on 1280x720 that is x = 1152.
                winnerPos = new Vector2(ViewRect.Width * .9f, ViewRect.Height * .3f);
                loserPos = new Vector2(ViewRect.Width * .9f, ViewRect.Height * .6f);

                // Using the full width as the origin makes each line end exactly at x = 1152. Both
                // slots share that X, so the same origins work whichever player takes which slot.
                playerOneMessageOrigin = new Vector2(messageFont.MeasureString(playerOneMessage).X, messageFont.MeasureString(playerOneMessage).Y / 2);
                playerTwoMessageOrigin = new Vector2(messageFont.MeasureString(playerTwoMessage).X, messageFont.MeasureString(playerTwoMessage).Y / 2);

                backgroundPlate = Content.Load<Texture2D>("gameOverBlack");
                playersTied = false;

                // The button's right edge lines up with the text edge. On 1280x720 that gives 1152
                // - 99 = 1053.
                aRect = new Rectangle((int)(ViewRect.Width * .9f) - (int)(ViewRect.Width * .078f), (int)(ViewRect.Height * .8f), (int)(ViewRect.Width * .078f), (int)(ViewRect.Width * .078f));
                continuePos = new Vector2(aRect.X - (ViewRect.Width * .01f), aRect.Y + (aRect.Height / 2));
                // The label is right-aligned, ending about 1% of the width (12.8 px at 1280) left
                // of the button.
                continueOrigin = new Vector2(messageFont.MeasureString(continueMessage).X, messageFont.MeasureString(continueMessage).Y / 2);

                // The winner's picture sits 13% of the height below the slot, which leaves room
                // for the crown placed 3% below it. On 1280x720 the picture's Y is (int)309.6 =
                // 309.
                winnerGamerPicRect = new Rectangle((int)winnerPos.X - (int)(ViewRect.Width * .078f), (int)(winnerPos.Y + (ViewRect.Height * .13)), (int)(ViewRect.Width * .078f), (int)(ViewRect.Width * .078f));
                loserGamerPicRect = new Rectangle((int)loserPos.X - (winnerGamerPicRect.Width), (int)(loserPos.Y + (ViewRect.Height * .03)), winnerGamerPicRect.Width, winnerGamerPicRect.Height);

                crownRect = new Rectangle((int)winnerPos.X - winnerGamerPicRect.Width, (int)(winnerPos.Y + (ViewRect.Height * .03f)), winnerGamerPicRect.Width, winnerGamerPicRect.Height);
                
                // Black won here, so player one won exactly when player one plays black. Otherwise
                // OnRender draws player two in the upper slot.
                if (this.playerOne.StoneColor == StoneColor.Black)
                {
                    playerOneWon = true;
                }
                else
                {
                    playerOneWon = false;
                }
            }
            else
            {
                // White won, so the layout mirrors the black case on the left side, at 10% of the
                // width, with left-aligned text (zero origin X).
                winnerPos = new Vector2(ViewRect.Width * .1f, ViewRect.Height * .3f);
                loserPos = new Vector2(ViewRect.Width * .1f, ViewRect.Height * .6f);

                playerOneMessageOrigin = new Vector2(0, messageFont.MeasureString(playerOneMessage).Y / 2);
                playerTwoMessageOrigin = new Vector2(0, messageFont.MeasureString(playerTwoMessage).Y / 2);

                playersTied = false;
                backgroundPlate = Content.Load<Texture2D>("gameOverWhite");

                // The button starts at the slot's x. The label starts 0.079 of the width right of
                // it, just past the 0.078-wide button.
                aRect = new Rectangle((int)(ViewRect.Width * .1f), (int)(ViewRect.Height * .8f), (int)(ViewRect.Width * .078f), (int)(ViewRect.Width * .078f));
                continuePos = new Vector2(aRect.X + (ViewRect.Width * .079f), aRect.Y + (aRect.Height / 2));
                continueOrigin = new Vector2(0, messageFont.MeasureString(continueMessage).Y / 2);

                winnerGamerPicRect = new Rectangle((int)winnerPos.X, (int)(winnerPos.Y + (ViewRect.Height * .13)), (int)(ViewRect.Width * .078f), (int)(ViewRect.Width * .078f));
                loserGamerPicRect = new Rectangle((int)loserPos.X, (int)(loserPos.Y + (ViewRect.Height * .03)), winnerGamerPicRect.Width, winnerGamerPicRect.Height);

                crownRect = new Rectangle((int)winnerPos.X, (int)(winnerPos.Y + (ViewRect.Height * .03f)), winnerGamerPicRect.Width, winnerGamerPicRect.Height);

                // Player one won exactly when player one plays white.
                if (this.playerOne.StoneColor == StoneColor.White)
                {
                    playerOneWon = true;
                }
                else
                {
                    playerOneWon = false;
                }
            }

            // The crown and button textures are loaded in every branch, including the tie, where
            // the crown is never drawn.
            this.crown = Content.Load<Texture2D>("Crown");
            this.aButton = Content.Load<Texture2D>(@"buttons\button_a");
        }

        protected override void OnRender()
        {
            SpriteBatch.Begin();

            // The background fills the whole view and is drawn first, so everything after it lands
            // on top.
            SpriteBatch.Draw(this.backgroundPlate, ViewRect, Color.White);
            if (playersTied)
            {
                // Tie: player one goes in the upper slot and player two in the lower, with no
                // crown.
                this.SpriteBatch.DrawString(this.messageFont, playerOneMessage, winnerPos, Color.Black, 0, playerOneMessageOrigin,scale, SpriteEffects.None, 0);
                this.SpriteBatch.Draw(playerOneGamerPic, winnerGamerPicRect, Color.White);
                this.SpriteBatch.DrawString(this.messageFont, playerTwoMessage, loserPos, Color.Black, 0, playerTwoMessageOrigin,scale, SpriteEffects.None, 0);
                this.SpriteBatch.Draw(playerTwoGamerPic, loserGamerPicRect, Color.White);
            }
            else if (this.playerOneWon)
            {
                // The crown is drawn before the winner's picture, so the picture covers it
                // wherever their rectangles overlap.
                this.SpriteBatch.Draw(crown, crownRect, Color.White);
                this.SpriteBatch.DrawString(this.messageFont, playerOneMessage, winnerPos, Color.Black, 0, playerOneMessageOrigin, scale, SpriteEffects.None, 0);
                this.SpriteBatch.Draw(playerOneGamerPic, winnerGamerPicRect, Color.White);
                this.SpriteBatch.DrawString(this.messageFont, playerTwoMessage, loserPos, Color.Black, 0, playerTwoMessageOrigin,scale, SpriteEffects.None, 0);
                this.SpriteBatch.Draw(playerTwoGamerPic, loserGamerPicRect, Color.White);
            }
            else
            {
                this.SpriteBatch.Draw(crown, crownRect, Color.White);
                // Player two won: the same slots are used, but player one's line and picture move
                // to the lower slot.
                this.SpriteBatch.DrawString(this.messageFont, playerOneMessage, loserPos, Color.Black, 0, playerOneMessageOrigin, scale, SpriteEffects.None, 0);
                this.SpriteBatch.Draw(playerOneGamerPic, loserGamerPicRect, Color.White);
                this.SpriteBatch.DrawString(this.messageFont, playerTwoMessage, winnerPos, Color.Black, 0, playerTwoMessageOrigin, scale, SpriteEffects.None, 0);
                this.SpriteBatch.Draw(playerTwoGamerPic, winnerGamerPicRect, Color.White);
            }

            // The A-button prompt is drawn in every outcome, at the position set up by the chosen
            // layout.
            SpriteBatch.Draw(aButton, aRect, Color.White);
            SpriteBatch.DrawString(messageFont, continueMessage, continuePos, Color.Black, 0, continueOrigin, smallerScale, SpriteEffects.None, 0);

            SpriteBatch.End();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // The network object is optional; when it is present it keeps being updated while this
            // screen is shown.
            if (net != null)
            {
                net.Update();
            }

            // A non-null result from any player's A click ends the state.
            if (Gamepad.AnyPlayerButtonClick(Buttons.A) != null)
            {
                EndState();
            }
        }

        protected override void OnDispose()
        {
            // This state disposes both Player objects it was given, so they should not be used
            // after it is disposed.
            this.playerOne.Dispose();
            this.playerTwo.Dispose();
        }
    }
}
