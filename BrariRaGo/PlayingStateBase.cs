/*
 * Runs the live board for a two-player game and draws its heads-up display. The constructor
 * subscribes to both players' Disconnected and ActionPerformed events, reuses or builds a camera,
 * points the shared board renderer at the goban, and lays out HUD positions as fractions of the
 * view rectangle. Each OnUpdate handles mute, pause, quit and disconnection first; otherwise it
 * polls the network, updates only the player whose turn it is and drives the camera. OnRender
 * draws the board and then the HUD on top, and OnDispose removes the event handlers. Subclasses
 * adjust the initial camera and the timer text through virtual methods.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BrariRa.Go
{
    /// <summary>
    /// Represents the state in which the Go Board is live and is able to receive input.
    /// </summary>
    public class PlayingStateBase : GameState
    {
        /// <summary>
        /// Two HUD backgrounds; OnRender picks one from IsBlackTurn.
        /// </summary>
        protected Texture2D hudTextureBlackTurn, hudTextureWhiteTurn;
        
        protected BoardRenderer boardRenderer;

        protected Camera camera;

        /// <summary>
        /// Scale that FontManager gives for the HUD font, applied to every HUD string.
        /// </summary>
        protected float fontScale;

        protected Vector2 blackNameVector, blackNameOrigin, whiteNameVector, whiteNameOrigin;

        protected Texture2D defaultGamerPicBlack, defaultGamerPicWhite;

        /// <summary>
        /// Full HUD height, the distance OffsetHud moves the HUD upward when fully hidden.
        /// </summary>
        private float hudDistance;

        protected TimeSpan discoTime = TimeSpan.Zero;

        protected TimeSpan discoMessageLength = new TimeSpan(0, 0, 3);

        protected TimeSpan elapsedGameTime = TimeSpan.Zero;

        /// <summary>
        /// Accumulated on every normal update; ScoringState resets it when the turn changes.
        /// </summary>
        protected TimeSpan elapsedTurnTime = TimeSpan.Zero;

        /// <summary>
        /// Gamepad whose shoulder buttons, triggers and right stick drive the camera.
        /// </summary>
        protected Gamepad currentCameraController;

        /// <summary>
        /// World point the camera looks at; Vector3.Zero when not following the cursor.
        /// </summary>
        protected Vector3 cameraFocus;

        /// <summary>
        /// Toggled with RightShoulder; when true, UpdateCamera focuses on the active player's
        /// cursor.
        /// </summary>
        protected bool centerOnCursor;

        /// <summary>
        /// True selects playerOne as the active player in update, render and camera code; false
        /// selects playerTwo.
        /// </summary>
        protected bool IsBlackTurn;

        protected Player playerOne, playerTwo;

        protected StateType stateType;

        protected GoNetwork net;

        protected Texture2D cursorTexture, secondCursorTexture;

        protected Goban goban;

        /// <summary>
        /// Set by the Disconnect handler and acted on in a later OnUpdate.
        /// </summary>
        protected bool disconnected;

        protected SpriteFont messageFont;

        protected Rectangle pictureLocation;

        protected Rectangle hudRect;

        protected Vector2 blackCapturesPos, blackCapturesOrigin, whiteCapturesPos, whiteCapturesOrigin;

        protected string blackCaptureMessage, whiteCaptureMessage;

        protected string timerMessage;

        protected Vector2 timerPos, timerOrigin;

        protected Vector2 player1NamePos, player2NamePos;

        protected Vector2 player1NameOrigin, player2NameOrigin;

        /// <summary>
        /// Order matters here. The camera controller comes from playerOne with playerTwo as the
        /// fallback, and a passed camera is reused so the view carries over between states. The
        /// name origins need messageFont loaded first.
        /// </summary>
        public PlayingStateBase(Goban goban, Player playerOne, Player playerTwo, GoNetwork net, StateType stateType, Camera currentCamera)
        {
            this.goban = goban;
            this.playerOne = playerOne;
            this.playerTwo = playerTwo;
            this.stateType = stateType;
            this.net = net;

            this.cameraFocus = Vector3.Zero;
            this.currentCameraController = PlayerToGamepad(playerOne);
            this.elapsedGameTime = TimeSpan.Zero;

            this.defaultGamerPicBlack = this.Content.Load<Texture2D>("player_offline_snake");
            this.defaultGamerPicWhite = this.Content.Load<Texture2D>("player_offline_tiger");

            // A playerOne that isn't a local human yields null, so the controller comes from
            // playerTwo instead.
            if (this.currentCameraController == null)
            {
                this.currentCameraController = PlayerToGamepad(playerTwo);
            }

            if (currentCamera != null)
            {
                this.camera = currentCamera;
            }
            else
            {
                // Only a freshly built camera uses GetInitialCameraElevation and
                // GetInitialCameraRadius, so overrides of those matter only when no camera is
                // handed over.
                this.camera = new Camera(this.GraphicsDevice.Viewport, 0.09f, this.GetInitialCameraElevation(), this.GetInitialCameraRadius());
            }

            // The renderer is reused, so it is pointed at this goban and marks left from its
            // previous use are cleared.
            this.boardRenderer = BoardRenderer.GetReusableBoardRenderer();
            this.boardRenderer.SetGoban(goban);
            this.boardRenderer.ClearMarks();

            this.IsBlackTurn = true;

            this.playerOne.Disconnected += new System.EventHandler(Disconnect);
            this.playerTwo.Disconnected += new System.EventHandler(Disconnect);

            this.playerOne.ActionPerformed += new PlayerActionHandler(PlayerActionPerformed);
            this.playerTwo.ActionPerformed += new PlayerActionHandler(PlayerActionPerformed);

            this.messageFont = FontManager.GetFont(FontType.HUD);

            this.hudTextureWhiteTurn = Content.Load<Texture2D>("HUD_white_turn");
            this.hudTextureBlackTurn = Content.Load<Texture2D>("HUD_black_turn");

            // Worked for a 1280x720 view: hudRect is 1280x216, white captures sit at (819.2,
            // 86.4), black captures at (460.8, 86.4) and the timer at (640, 100.8).
            this.hudRect = new Rectangle(0, 0, this.ViewRect.Width, (int)(this.ViewRect.Height * .30));

            this.whiteCapturesPos = new Vector2(this.ViewRect.Width * .64f, this.ViewRect.Height * .12f);
            this.blackCapturesPos = new Vector2(this.ViewRect.Width * .36f, whiteCapturesPos.Y);
            this.timerPos = new Vector2(this.ViewRect.Width * .5f, this.whiteCapturesPos.Y + this.ViewRect.Height * .02f);

            // Names sit 6% of the width inward from the capture counts and 15% of the height
            // lower: 1280x720 gives white (742.4, 194.4) and black (537.6, 194.4).
            this.whiteNameVector = new Vector2(this.whiteCapturesPos.X - this.ViewRect.Width * .06f, this.whiteCapturesPos.Y + this.ViewRect.Height * .15f);
            this.blackNameVector = new Vector2(this.blackCapturesPos.X + this.ViewRect.Width * .06f, this.blackCapturesPos.Y + this.ViewRect.Height * .15f);

            // The origins align the names toward the centre. The name on the black side uses its
            // full measured width as origin X, so it ends at its position, while the white-side
            // name starts there. The Y origins centre each line vertically.
            if (this.playerOne.StoneColor == StoneColor.Black)
            {
                this.player1NamePos = this.blackNameVector;
                this.player2NamePos = this.whiteNameVector;
                this.player1NameOrigin = new Vector2(this.messageFont.MeasureString(playerOne.GamerTag).X, this.messageFont.MeasureString(playerOne.GamerTag).Y / 2);
                this.player2NameOrigin = new Vector2(0, this.messageFont.MeasureString(playerTwo.GamerTag).Y / 2);
            }
            else
            {
                this.player1NamePos = this.whiteNameVector;
                this.player2NamePos = this.blackNameVector;
                this.player1NameOrigin = new Vector2(0, this.messageFont.MeasureString(playerOne.GamerTag).Y / 2);
                this.player2NameOrigin = new Vector2(this.messageFont.MeasureString(playerTwo.GamerTag).X, this.messageFont.MeasureString(playerTwo.GamerTag).Y / 2);
            }

            this.timerMessage = "0:00:00";

            // Figure out where to draw the picture; this has been determined experimentally.
            int pictureLocationWidth = (int)(this.ViewRect.Width * .078f);
            // For 1280x720 this gives a 99x99 square at (590, 129), centred under the timer.
            int pictureLocationHeight = pictureLocationWidth;
            int pictureLocationY = (int)(this.timerPos.Y + this.ViewRect.Height * .04f);
            int pictureLocationX = (int)(this.timerPos.X - pictureLocationWidth / 2f);

            this.pictureLocation = new Rectangle(pictureLocationX, pictureLocationY, pictureLocationWidth, pictureLocationHeight);

            this.fontScale = FontManager.GetScale(FontScales.HUD, this.messageFont);
            // Stored once, since OffsetHud changes hudRect.Y but never its height.
            this.hudDistance = this.hudRect.Height;
        }

        /// <summary>
        /// A percentage of 1 shows the HUD in place and 0 moves it fully above the screen; with a
        /// 216-pixel HUD, 0.5 gives hudRect.Y = -108. Only Y coordinates move, rebuilt from the
        /// constructor's fractions plus that offset.
        /// </summary>
        protected void OffsetHud(double percentage)
        {
            this.hudRect.Y = (int)(-hudDistance * (1 - percentage));
            // The int cast truncates before the offset is added: 720 * .12 = 86.4 becomes 86, so
            // at 0.5 the capture counts sit at -22.
            this.blackCapturesPos.Y = (int)(this.ViewRect.Height * .12f) + this.hudRect.Y;
            this.whiteCapturesPos.Y = blackCapturesPos.Y;
            this.player1NamePos.Y = this.whiteCapturesPos.Y + this.ViewRect.Height * .15f;
            this.player2NamePos.Y = player1NamePos.Y;
            this.timerPos.Y = this.whiteCapturesPos.Y + this.ViewRect.Height * .02f;
            this.pictureLocation.Y = (int)(this.timerPos.Y + this.ViewRect.Height * .04f);
        }

        /// <summary>
        /// Used only when the constructor builds its own camera; the defaults are elevation 0 and
        /// radius 5.
        /// </summary>
        protected virtual float GetInitialCameraElevation()
        {
            return 0;
        }

        protected virtual float GetInitialCameraRadius()
        {
            return 5;
        }

        /// <summary>
        /// Any action by either player marks the renderer's board state stale, so the next render
        /// reflects it.
        /// </summary>
        private void PlayerActionPerformed(PlayerAction playerAction)
        {
            this.boardRenderer.InvalidateBoardState();
        }

        /// <summary>
        /// Players that aren't LocalHumanPlayer give null, which never matches a non-null clicker
        /// in OnUpdate's comparisons.
        /// </summary>
        protected Gamepad PlayerToGamepad(Player player)
        {
            LocalHumanPlayer localPlayer = player as LocalHumanPlayer;
            return localPlayer == null ? null : localPlayer.Gamepad;
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            Gamepad blackGamepad = this.PlayerToGamepad(this.playerOne);
            Gamepad whiteGamepad = this.PlayerToGamepad(this.playerTwo);

            // Start, Back and X clicks are read once per frame from any controller. Pause and quit
            // count only when the click comes from one of the two players' gamepads, while mute
            // accepts any controller.
            Gamepad pauseClicker = Gamepad.AnyPlayerButtonClick(Buttons.Start);
            Gamepad quitClicker = Gamepad.AnyPlayerButtonClick(Buttons.Back);

            Gamepad muteClicker = Gamepad.AnyPlayerButtonClick(Buttons.X);

            // Mute toggles the background music and runs alongside whichever branch below is
            // taken.
            if (muteClicker != null)
            {
                if (SoundManager.Instance.IsBgmPlaying)
                {
                    SoundManager.Instance.PauseBgm();
                }
                else
                {
                    SoundManager.Instance.ResumeBgm();
                }
            }

            // The branches are exclusive and ordered: pause beats quit, and both beat handling a
            // disconnection, which waits for a frame with neither click.
            if (pauseClicker != null && (pauseClicker == blackGamepad || pauseClicker == whiteGamepad))
            {
                SoundManager.Instance.PlayFX(SoundFX.Pause);
                PushState(new ControlLayoutScreenState(this.net, pauseClicker));
            }
            else if (quitClicker != null && (quitClicker == blackGamepad || quitClicker == whiteGamepad))
            {
                // The callback restores menu music and disposes the network before returning the
                // default state.
                this.PushState(new ConfirmStateChangeState(() =>
                    {
                        SoundManager.Instance.PlayBgm(Bgm.MenuAndLobby, true);
                        GoNetwork.Instance.Dispose();
                        return GameState.DefaultState;
                    }, quitClicker, this.net));
            }
            else if (this.disconnected)
            {
                // The network is disposed here and again in the callback, so it is gone before the
                // prompt is answered.
                GoNetwork.Instance.Dispose();

                // The prompt goes to black's gamepad only when black is local and white isn't, and
                // otherwise to white's: an online game with a local playerOne gets blackGamepad,
                // and two local players get whiteGamepad.
                Gamepad remainingGamepad = blackGamepad != null && whiteGamepad == null ? blackGamepad : whiteGamepad;
                this.EndState(new ConfirmStateChangeState(
                    () =>
                    {
                        GoNetwork.Instance.Dispose();
                        return GameState.DefaultState;
                    },
                    () => { return null; },
                    remainingGamepad,
                    "Your Opponent\nHas Been Disconnected"));
            }
            else
            {
                if (this.net != null)
                {
                    //poll for any incoming packets from online game sessions
                    this.net.Update();
                }

                // Only the active player is updated, so the other player's input is not processed
                // this frame.
                if (this.IsBlackTurn)
                {
                    this.playerOne.Update(gameTime, this.stateType);
                }
                else
                {
                    this.playerTwo.Update(gameTime, this.stateType);
                }

                if (this.currentCameraController.ButtonClick(Buttons.RightShoulder))
                {
                    this.centerOnCursor = !this.centerOnCursor;
                    this.UpdateCamera();
                }

                if (this.currentCameraController.ButtonClick(Buttons.LeftShoulder))
                {
                    this.camera.ResetCameraLocation();
                }

                // The first argument is the left trigger minus the right, so pressing both equally
                // cancels out; the right stick axes and the current focus point follow.
                this.camera.Update(gameTime,
                    this.currentCameraController.Triggers.Left
                    -
                    this.currentCameraController.Triggers.Right,

                    this.currentCameraController.ThumbSticks.Right.Y,
                    this.currentCameraController.ThumbSticks.Right.X,

                    this.cameraFocus);

                // The timer text is built before this frame's time is added, so it shows the total
                // up to the previous frame.
                this.UpdateGameTimer();
                this.elapsedGameTime += gameTime.ElapsedGameTime;
                this.elapsedTurnTime += gameTime.ElapsedGameTime;
            }
        }

        protected virtual void UpdateGameTimer()
        {
            // Formats the hours, minutes and seconds components: 1 hour 5 minutes 7 seconds gives
            // "1:05:07".
            this.timerMessage = string.Format("{0:0}:{1:00}:{2:00}",
                this.elapsedGameTime.Hours,
                this.elapsedGameTime.Minutes,
                this.elapsedGameTime.Seconds);
        }

        protected void FocusCamera(BoardLocation boardLocation)
        {
            // Transforming the origin by a stone's world matrix yields that stone's world
            // position, which becomes the camera focus.
            Vector3 camLocation = Vector3.Zero;
            camLocation =
                Vector3.Transform(camLocation,
                    StoneViewTransformer.GetStoneWorldMatrix(boardLocation, (TransformerMode)this.goban.size));

            this.cameraFocus = camLocation;
        }

        protected void UpdateCamera()
        {
            if (this.net == null)
            {
                // In a local game the controls follow the player whose turn it is, keeping the
                // previous controller when that player has no gamepad; with a network, the
                // controller chosen in the constructor stays.
                this.currentCameraController = this.PlayerToGamepad(this.IsBlackTurn ? playerOne : playerTwo) ?? this.currentCameraController;
            }

            if (this.centerOnCursor)
            {
                this.FocusCamera((this.IsBlackTurn ? this.playerOne : this.playerTwo)
                    .CursorLocation);
            }
            else
            {
                this.cameraFocus = Vector3.Zero;
            }
        }

        /// <summary>
        /// Removing a newly created delegate works because delegates with the same target and
        /// method compare equal.
        /// </summary>
        protected override void OnDispose()
        {
            this.playerOne.Disconnected -= new System.EventHandler(Disconnect);
            this.playerTwo.Disconnected -= new System.EventHandler(Disconnect);

            this.playerOne.ActionPerformed -= new PlayerActionHandler(PlayerActionPerformed);
            this.playerTwo.ActionPerformed -= new PlayerActionHandler(PlayerActionPerformed);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        protected override void OnRender()
        {
            // The active player's cursor and colour go to the board renderer, and their picture
            // fills the HUD slot.
            Player currentPlayer = this.IsBlackTurn ? this.playerOne : this.playerTwo;

            this.GraphicsDevice.Clear(Color.Black);

            this.boardRenderer.Render(this.camera,
                currentPlayer.CursorLocation,
                currentPlayer.StoneColor,
                this.stateType);

            // The HUD is drawn after the board so it sits on top.
            this.SpriteBatch.Begin();

            if (this.IsBlackTurn)
            {
                this.SpriteBatch.Draw(this.hudTextureBlackTurn, this.hudRect, Color.White);
            }
            else
            {
                this.SpriteBatch.Draw(this.hudTextureWhiteTurn, this.hudRect, Color.White);
            }

            // Messages and origins are rebuilt every frame because capture counts and the timer
            // change; {0,2} pads the count to two characters, so 5 captures gives "Black: 5".
            this.blackCaptureMessage = string.Format("Black:{0,2}", this.goban.GetCaptures(StoneColor.Black));
            this.whiteCaptureMessage = string.Format("White:{0,2}", this.goban.GetCaptures(StoneColor.White));

            // Black's count is right-aligned on its position, white's is left-aligned and the
            // timer is centred, so longer texts grow away from the middle.
            this.blackCapturesOrigin = new Vector2(this.messageFont.MeasureString(this.blackCaptureMessage).X, this.messageFont.MeasureString(this.blackCaptureMessage).Y / 2);
            this.whiteCapturesOrigin = new Vector2(0, this.messageFont.MeasureString(this.whiteCaptureMessage).Y / 2);
            this.timerOrigin = new Vector2(this.messageFont.MeasureString(this.timerMessage).X / 2, this.messageFont.MeasureString(this.timerMessage).Y / 2);

            this.SpriteBatch.DrawString(
                this.messageFont,
                this.blackCaptureMessage,
                this.blackCapturesPos,
                Color.Black,
                0,
                this.blackCapturesOrigin,
                this.fontScale,
                SpriteEffects.None,
                0);

            this.SpriteBatch.DrawString(
                this.messageFont,
                this.whiteCaptureMessage,
                this.whiteCapturesPos,
                Color.Black,
                0,
                this.whiteCapturesOrigin,
                this.fontScale,
                SpriteEffects.None,
                0);

            this.SpriteBatch.DrawString(
                this.messageFont,
                this.timerMessage,
                this.timerPos,
                Color.Black,
                0,
                this.timerOrigin,
                this.fontScale,
                SpriteEffects.None,
                0);

            this.SpriteBatch.DrawString(
                this.messageFont,
                this.playerOne.GamerTag,
                this.player1NamePos,
                Color.White,
                0,
                this.player1NameOrigin,
                this.fontScale,
                SpriteEffects.None,
                0);

            this.SpriteBatch.DrawString(
                this.messageFont,
                this.playerTwo.GamerTag,
                this.player2NamePos,
                Color.White,
                0,
                this.player2NameOrigin,
                this.fontScale,
                SpriteEffects.None,
                0);

            // Without a gamer picture, a default picture is chosen by the active player's stone
            // colour.
            if (currentPlayer.GamerPicture != null)
            {
                this.SpriteBatch.Draw(currentPlayer.GamerPicture, this.pictureLocation, Color.White);
            }
            else if (currentPlayer.StoneColor == StoneColor.Black)
            {
                this.SpriteBatch.Draw(this.defaultGamerPicBlack, this.pictureLocation, Color.White);
            }
            else
            {
                this.SpriteBatch.Draw(this.defaultGamerPicWhite, this.pictureLocation, Color.White);

            }

            this.SpriteBatch.End();
        }

        /// <summary>
        /// Only records the event; OnUpdate handles it on a later frame.
        /// </summary>
        private void Disconnect(object s, System.EventArgs e)
        {
            this.disconnected = true;
        }
    }
}
