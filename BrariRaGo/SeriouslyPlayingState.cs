using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BrariRa.Go
{
    /// <summary>
    /// A playing state that opens with a camera flyover.
    /// </summary>
    public class SeriouslyPlayingState : PlayingStateBase
    {
        #region Constants
        /// <summary>
        /// The intro runs in three timed stages: a pan from 0 to 5 s, a pan back from 5 to 7.5 s,
        /// then a 2 s descent, 9.5 s in all. SITDOWN_TIME_SEC sets the length of that last stage
        /// even though it is listed first.
        /// </summary>
        private const double SITDOWN_TIME_SEC = 2.0;
        private const double PAN_RIGHT_TO_LEFT_TIME_SEC = 5.0;
        private const double PAN_BACK_TO_CENTER_TIME_SEC = 2.5;
        private const double TOTAL_INTRO_TIME_SEC = SITDOWN_TIME_SEC + 
                                                     PAN_RIGHT_TO_LEFT_TIME_SEC + 
                                                         PAN_BACK_TO_CENTER_TIME_SEC;

        /// <summary>
        /// The pan angle grows by PAN_ARC_STEP each second. Over 5 s it goes from π/4 to 3π/4, so
        /// the target x moves from about 3.54 to about -3.54 (cos times 5).
        /// </summary>
        private const double PAN_START_ANGLE = MathHelper.PiOver4;
        private const double PAN_ARC_STEP = MathHelper.Pi / 10;
        private const float START_HEIGHT = 5.0f;

        private const string SKIP = "Skip";

        // size A button image will occupy
        private const int A_RECT_SIZE = 40;
        #endregion

        #region Fields
        private Texture2D aTexture;
        private Rectangle aRect;
        private TextBlock skipText;

        private double introTimeSec;
        private bool lastPlayerPassed;

        private bool isPlayingIntro = true;        
        #endregion

        /// <summary>
        /// Constructs a new SeriouslyPlayingState.
        /// </summary>
        /// <param name="goban">The associated goban.</param>
        /// <param name="playerOne">Player one (black)</param>
        /// <param name="playerTwo">Player two (white)</param>
        /// <param name="net">The associated GoNetwork object, if any.</param>
        public SeriouslyPlayingState(Goban goban, Player playerOne, Player playerTwo, GoNetwork net) :
            base(goban, playerOne, playerTwo, net, StateType.Playing, null)
        {
            // Both subscriptions are removed in OnDispose. A state that is never disposed stays
            // reachable from the players.
            playerOne.ActionPerformed += PlayerActionPerformed;
            playerTwo.ActionPerformed += PlayerActionPerformed;

            // load font and measure length of skip text
            SpriteFont font = FontManager.GetFont(FontType.Menu);
            // The text size places the A button just left of the label. The label then ends at the
            // title-safe right edge, and both rest on its bottom edge.
            Vector2 sz = font.MeasureString(SKIP);

            // create rectangle for A button
            aRect = new Rectangle(
                (int)(TitleSafeRect.Right - sz.X - A_RECT_SIZE),
                (int)(TitleSafeRect.Bottom - sz.Y),
                A_RECT_SIZE,
                A_RECT_SIZE);

            // load texture
            aTexture = Content.Load<Texture2D>(@"buttons\button_a");

            // create skip text
            skipText = TextBlock.GetLeftPositionedStringSet(SKIP, aRect.Right, aRect.Right + sz.X, aRect.Top,
                                                            font, FontScales.Regular);
        }

        private void PlayerActionPerformed(PlayerAction playerAction)
        {
            // if the player is moving the cursor and the option is enabled, center on the cursor
            if(playerAction.ActionType == ActionType.CursorMovement && centerOnCursor)
            {
                UpdateCamera();
                return;
            }

            if (playerAction.ActionType == ActionType.StonePlacement)
            {
                var res = goban.PlaceStone(playerAction.Player.CursorLocation, playerAction.Player.StoneColor);
                // An illegal move leaves the turn, the turn timer and the pass streak untouched.
                if (res == MoveResult.LegalMove)
                {
                    // play the appropriate sound
                    SoundManager.Instance.PlayFX(SoundFX.StonePlace);

                    // it's the other player's turn now
                    IsBlackTurn = !IsBlackTurn;

                    // reset counter for pressure
                    elapsedTurnTime = TimeSpan.Zero;

                    UpdateCamera();

                    // A placed stone breaks the pass streak, so a later pair of passes must again
                    // be consecutive.
                    lastPlayerPassed = false;
                }
            }
            else if (playerAction.ActionType == ActionType.Pass)
            {
                // Play ends only when black passes and then white passes. A white pass followed by
                // a black pass does not end it.
                if(lastPlayerPassed && playerAction.Player.StoneColor == StoneColor.White)
                {
                    EndState(new ScoringState(goban, playerOne, playerTwo, net, camera, timerMessage));
                }

                // it's the other player's turn now
                IsBlackTurn = !IsBlackTurn;

                // reset counter for pressure
                elapsedTurnTime = TimeSpan.Zero;

                UpdateCamera();

                goban.Pass();                

                lastPlayerPassed = true;
            }
        }

        /// <summary>
        /// Allows the state to run logic
        /// </summary>
        /// <param name="gameTime">Timing information.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            // if this is the "playing introduction", do the animation
            if (isPlayingIntro)
            {
                // if any player hits the A button, skip intro
                if (Gamepad.AnyPlayerButtonClick(Buttons.A) != null)
                {
                    // Setting the time to the total keeps the animation branch below from running
                    // this frame.
                    introTimeSec = TOTAL_INTRO_TIME_SEC;
                    OffsetHud(1.0);
                    camera.ResetCameraLocation();
                    isPlayingIntro = false;
                }
                else
                {
                    introTimeSec += gameTime.ElapsedGameTime.TotalSeconds;
                }

                // if the intro is still playing (e.g. we didn't just set the intro time above), animate
                if (introTimeSec < TOTAL_INTRO_TIME_SEC)
                {
                    // keep the HUD offset at zero while animating
                    OffsetHud(0.0);

                    // animate based on which stage we're in
                    if (introTimeSec < PAN_RIGHT_TO_LEFT_TIME_SEC)
                    {
                        // an arc around the board, with the camera moved out a bit
                        float x = (float)(Math.Cos(PAN_START_ANGLE + (PAN_ARC_STEP * introTimeSec)) * START_HEIGHT);
                        Vector3 loc = new Vector3(0.0f, START_HEIGHT, START_HEIGHT);
                        Vector3 tgt = new Vector3(x, START_HEIGHT, 0.0f);
                        camera.Update(loc, tgt, Vector3.Up);
                    }
                    else if (introTimeSec < PAN_RIGHT_TO_LEFT_TIME_SEC + PAN_BACK_TO_CENTER_TIME_SEC)
                    {
                        float time = (float)(introTimeSec - PAN_RIGHT_TO_LEFT_TIME_SEC);
                        // This starts where the first stage ended (3π/4) and swings back by π/10
                        // each second. After 2.5 s the angle is π/2, cos is 0, and the target is
                        // centered.
                        float x = (float)(Math.Cos((PAN_START_ANGLE + MathHelper.PiOver2) - (PAN_ARC_STEP * time)) * START_HEIGHT);
                        Vector3 loc = new Vector3(0.0f, START_HEIGHT, START_HEIGHT);
                        Vector3 tgt = new Vector3(x, START_HEIGHT, 0.0f);
                        camera.Update(loc, tgt, Vector3.Up);
                    }
                    else if (introTimeSec < TOTAL_INTRO_TIME_SEC)
                    {
                        float time = (float)(introTimeSec - PAN_RIGHT_TO_LEFT_TIME_SEC - PAN_BACK_TO_CENTER_TIME_SEC);
                        // PAN_BACK_TO_CENTER_TIME_SEC serves as a descent rate here: 5 - 2.5 × 2 s
                        // reaches 0 exactly when the stage ends.
                        float height = (float) (START_HEIGHT - (PAN_BACK_TO_CENTER_TIME_SEC * time));
                        Vector3 loc = new Vector3(0.0f, height, START_HEIGHT);
                        Vector3 tgt = new Vector3(0.0f, height, 0.0f);
                        camera.Update(loc, tgt, Vector3.Up);
                    }
                    else
                    {
                        introTimeSec = 0.0;
                    }
                }
                else
                {
                    // offset the HUD based on the elevation
                    OffsetHud(camera.Elevation / MathHelper.PiOver2);

                    // update the camera
                    camera.Update(gameTime, 0.0f, 0.8f, 0.0f, Vector3.Zero);

                    // once we're done, start the game for realz.
                    if (camera.Elevation >= MathHelper.PiOver2)
                    {
                        // offset HUD for real
                        OffsetHud(1.0);

                        // done with intro :(
                        camera.ResetCameraLocation();
                        // Clearing the flag hands every later update to the base state and hides
                        // the skip prompt.
                        isPlayingIntro = false;
                    }
                }
            }
            // otherwise, just ask the parent to do the update
            else
            {
                // During the intro the base update never runs, so nothing it drives advances until
                // the flyover ends or is skipped.
                base.OnUpdate(gameTime);
            }
        }

        /// <summary>
        /// Allows the state to render itself
        /// </summary>
        protected override void OnRender()
        {
            // draw normally
            base.OnRender();

            // if this is the intro, also draw the skip button
            if (isPlayingIntro)
            {
                // start of sprite batch
                SpriteBatch.Begin();

                // draw A button
                SpriteBatch.Draw(aTexture, aRect, Color.White);

                // draw skip text
                skipText.DrawString(SpriteBatch, Color.White);

                // stop sprite batch
                SpriteBatch.End();
            }
        }

        /// <summary>
        /// Allows the state to dispose off its resources
        /// </summary>
        protected override void OnDispose()
        {
            // These match the subscriptions made in the constructor.
            playerOne.ActionPerformed -= PlayerActionPerformed;
            playerTwo.ActionPerformed -= PlayerActionPerformed;
        }
    }
}
