/*
 * Runs an interactive Go problem, drawing the board in the left 60% of the screen and
 * instructions, node commentary and prompts in the rest. Placements arrive through the Player's
 * ActionPerformed event and are matched against the problem's tree of ProblemNodes; the reply is a
 * random child of the current node, with passes applied at once and real moves held until the next
 * placement press. A solution node is success and a null node is failure; another press then
 * leaves for nextState or rolls back to the node before the wrong move. The board is rebuilt on
 * the first update after each entry.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BrariRa.Go
{
    class LessonProblemState : GameState
    {
        /// <summary>
        /// Success and Failure wait for a placement press, which turns them into TimeToExit or
        /// TimeToPopHash; OnUpdate then acts on those.
        /// </summary>
        private enum ProblemState { Playing, Success, Failure, TimeToExit, TimeToPopHash };               
        private const int LineSpace = 20;
        private const string InstructionsHeader = "Instructions: ";
        private const float boardPortion = 0.6f;

        private TextBlock currentFlavorText;
        private TextBlock problemInstructions;
        private readonly float fontScale;

        private Gamepad controllingPlayer;

        /// <summary>
        /// Set again whenever the state leaves through B or after success, so the next entry starts
        /// from the initial position; leaving through the quit dialog keeps it false, so cancelling
        /// resumes the same position.
        /// </summary>
        private bool isFirstUpdate = true;

        /// <summary>
        /// Where the quit dialog's confirm leads; nextState follows success and backState follows
        /// B.
        /// </summary>
        private IGameState exitState;
        public IGameState nextState;
        public IGameState backState;

        // Camera to use:
        protected Vector3 cameraFocus;
        protected bool centerOnCursor;

        private BoardRenderer boardRenderer;
        private Camera camera;
        /// <summary>
        /// Computer reply picked in OnUpdate but not yet played; it is placed on the next placement
        /// press, and while it is set the continue prompt is drawn.
        /// </summary>
        private ProblemNode pendingComputerMoveNode;
        /// <summary>
        /// Node before the player's latest legal move; a failure returns here.
        /// </summary>
        private ProblemNode lastSafeNode;

        private System.Random random;

        private Player player;
        private SpriteFont spriteFont;

        private Viewport boardViewport;
        private Viewport textViewport;
        private Viewport totalViewport;

        private Rectangle boardTitleSafe;
        private Rectangle textTitleSafe;
        private Rectangle totalTitleSafe;

        private Goban goban;
        private Problem problem;
        private ProblemNode currentNode;

        private ProblemState problemState;

        private const string successMessage = "Press 'A'\nto continue";
        private const string failMessage = "Fail!\nPress 'A'\nto try again";
        private const string continueMessage = "Press 'A'\nto continue";
        private Vector2 successOrigin;
        private Vector2 failureOrigin;
        private Vector2 pressAOrigin;
        private Vector2 messagePosition;

        public LessonProblemState(Goban goban, Problem problem, Gamepad controllingPlayer, IGameState exitState, IGameState nextState, IGameState backState)
        {
            this.exitState = exitState;
            this.nextState = nextState;
            this.backState = backState;

            this.controllingPlayer = controllingPlayer;

            this.totalViewport = GraphicsDevice.Viewport;

            boardViewport = totalViewport;
            // The board takes 60% of the width and the text the rest; adding 1 after truncation
            // keeps rounding from leaving a gap between the two viewports.
            boardViewport.Width = (int)(boardViewport.Width * boardPortion);

            textViewport = totalViewport;
            textViewport.Width = (int)(textViewport.Width * (1.0f - boardPortion)) + 1;
            textViewport.X = boardViewport.X + boardViewport.Width;

            this.totalTitleSafe = TitleSafeRect;
            this.boardTitleSafe = new Rectangle(totalTitleSafe.X,
                                                totalTitleSafe.Y,
                                                (boardViewport.X + boardViewport.Width) - totalTitleSafe.X,
                                                totalTitleSafe.Height);

            // Sprite coordinates in the text viewport are relative to its left edge, so X is 0 and
            // the width runs to the title-safe right edge; e.g. a title-safe right edge at 1216
            // with the text viewport at 768 gives 448.
            this.textTitleSafe = new Rectangle(0,
                                                totalTitleSafe.Y,
                                                (totalTitleSafe.X + totalTitleSafe.Width) - textViewport.X,
                                                totalTitleSafe.Height);

            // The passed goban only supplies its size; InitializeGoBoard replaces it with a fresh
            // FreePlayGoban.
            this.goban = goban;
            this.player = new LocalHumanPlayer(controllingPlayer, problem.PlayerColor, goban.size);
            this.spriteFont = FontManager.GetFont(FontType.Text);
            this.problem = problem;

            // Runs before boardRenderer is assigned, so UpdateFlavorTextAndMarks only builds text
            // here and skips marks.
            InitializeGoBoard();

            this.random = new System.Random();

            player.ActionPerformed += new PlayerActionHandler(PlayerActionPerformed);
            // Obtained from GetReusableBoardRenderer, so OnUpdate points it at this goban on each
            // entry.
            boardRenderer = BoardRenderer.GetReusableBoardRenderer();

            camera = new Camera(boardViewport, 0f, MathHelper.PiOver2, 4f);
            fontScale = FontManager.GetScale(FontScales.Small, spriteFont);

            // Origins at half the text height centre each message vertically on messagePosition.Y.
            successOrigin = new Vector2(0f, spriteFont.MeasureString(successMessage).Y / 2f);
            failureOrigin = new Vector2(0f, spriteFont.MeasureString(failMessage).Y / 2f);
            pressAOrigin = new Vector2(0f, spriteFont.MeasureString(continueMessage).Y / 2f);

            messagePosition = new Vector2(textTitleSafe.X + (ViewRect.Width * 0.025f),
                                          textTitleSafe.Y + (ViewRect.Height * 0.2f));
        }

        private void InitializeGoBoard()
        {
            problemState = ProblemState.Playing;
            // A fresh board of the same size, so re-entry and resets start from the initial stones
            // only.
            goban = new FreePlayGoban(goban.size);

            foreach (BoardLocation loc in problem.WhiteInitial)
            {
                goban.PlaceStone(loc, StoneColor.White);
            }

            foreach (BoardLocation loc in problem.BlackInitial)
            {
                goban.PlaceStone(loc, StoneColor.Black);
            }

            // Only an opponent-coloured root move is put on the board (or a pass made), so the
            // player is to move; a root in the player's colour is not played and OnUpdate treats
            // the computer as next.
            if (!problem.RootNodeEmpty && problem.RootNode.Color != problem.PlayerColor)
            {
                if (problem.RootNode.Move != null)
                    goban.PlaceStone(problem.RootNode.Move.Value, problem.RootNode.Color);
                else
                    goban.Pass();
            }

            currentNode = problem.RootNode;

            if (!String.IsNullOrEmpty(problem.Instructions))
            {
                // Laid out in the text area with margins of 2.5% of the view width, e.g. 32 pixels
                // on a 1280-wide view, starting at the title-safe top.
                problemInstructions = TextBlock.GetLeftPositionedStringSet(InstructionsHeader + problem.Instructions,
                                                                           textTitleSafe.Left + (ViewRect.Width * 0.025f),
                                                                           textTitleSafe.Left + (textTitleSafe.Width - (ViewRect.Width * 0.025f)),
                                                                           textTitleSafe.Y,
                                                                           spriteFont,
                                                                           FontScales.Small);
            }

            UpdateFlavorTextAndMarks();
        }

        private void PlayerActionPerformed(PlayerAction action)
        {
            switch (action.ActionType)
            {
                case ActionType.StonePlacement:
                    // A press while a reply is pending only plays that reply; the player's own
                    // stone needs a further press.
                    if (pendingComputerMoveNode != null)
                    {
                        goban.PlaceStone(pendingComputerMoveNode.Move.Value, pendingComputerMoveNode.Color);
                        SoundManager.Instance.PlayFX(SoundFX.StonePlace);
                        currentNode = pendingComputerMoveNode;
                        UpdateFlavorTextAndMarks();
                        boardRenderer.InvalidateBoardState();
                        pendingComputerMoveNode = null;
                    }
                    else if (currentNode != null && currentNode.Color != player.StoneColor && problemState == ProblemState.Playing)
                    {
                        // The player may move only on a node of the other colour while still
                        // playing; the hash is pushed first so an illegal move, or a later
                        // failure, can be popped back.
                        goban.PushZobristHash();
                        MoveResult result = goban.PlaceStone(player.CursorLocation, player.StoneColor);

                        if (result != MoveResult.LegalMove)
                        {
                            // Illegal moves return before the renderer is invalidated and leave
                            // the node unchanged.
                            goban.PopZobristHash();
                            return;
                        }
                        else
                        {
                            SoundManager.Instance.PlayFX(SoundFX.StonePlace);
                            // Records the rollback point before stepping into the tree.
                            lastSafeNode = currentNode;
                            if (currentNode.Children.Length > 0)
                            {
                                // If GetChild returns null, OnUpdate reports failure on its next
                                // run; with no children the node is left as it is.
                                currentNode = currentNode.GetChild(player.StoneColor, player.CursorLocation);
                                UpdateFlavorTextAndMarks();
                            }
                        }
                    }
                    else if (problemState != ProblemState.Playing)
                    {
                        // Once the result is shown, the next press either leaves on success or
                        // asks OnUpdate to undo the failing move.
                        if (problemState == ProblemState.Success)
                        {
                            problemState = ProblemState.TimeToExit;
                        }
                        else
                        {
                            problemState = ProblemState.TimeToPopHash;
                        }
                    }
                    break;
                case ActionType.CursorMovement:
                    UpdateCamera();
                    break;
            }
            boardRenderer.InvalidateBoardState();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (isFirstUpdate)
            {
                this.InitializeGoBoard();
                this.boardRenderer.SetGoban(this.goban);
                this.boardRenderer.ClearMarks();
                boardRenderer.InvalidateBoardState();
                this.isFirstUpdate = false;
            }

            // Status is re-derived from the node every frame, before input is handled.
            if (currentNode == null)
            {
                problemState = ProblemState.Failure;
            }
            else if (currentNode.IsSolution)
            {
                problemState = ProblemState.Success;
            }

            if (currentNode != null)
            {
                // It is the computer's turn when the node holds the player's colour or the player
                // has no colour; a child is picked anew each frame until a press plays it, e.g.
                // with three children Next(3) returns 0, 1 or 2.
                if (currentNode.Color == player.StoneColor || player.StoneColor == StoneColor.None)
                {
                    if (currentNode.Children.Length > 0)
                    {
                        int next = random.Next(currentNode.Children.Length);
                        pendingComputerMoveNode = currentNode.Children[next];

                        // Pass replies have no location to wait on, so they are applied at once
                        // and the turn returns to the player.
                        if (pendingComputerMoveNode.Move == null)
                        {
                            currentNode = pendingComputerMoveNode;
                            goban.Pass();
                            UpdateFlavorTextAndMarks();
                            pendingComputerMoveNode = null;
                        }
                    }
                }
            }

            // Following the cursor is toggled only when the player has a colour.
            if (controllingPlayer.ButtonClick(Buttons.RightShoulder))
            {
                if (player.StoneColor != StoneColor.None)
                {
                    centerOnCursor = !centerOnCursor;
                    UpdateCamera();
                }
            }

            if (controllingPlayer.ButtonClick(Buttons.LeftShoulder))
            {
                camera.ResetCameraLocation();
            }

            camera.Update( gameTime,
                           controllingPlayer.Triggers.Left - controllingPlayer.Triggers.Right,
                           controllingPlayer.ThumbSticks.Right.Y,
                           controllingPlayer.ThumbSticks.Right.X,
                           cameraFocus );

            if (controllingPlayer.ButtonClick(Buttons.Back))
            {
                // EndStateWithoutDispose keeps this state alive, so the dialog's cancel factory
                // can hand back this same instance.
                this.EndStateWithoutDispose(new ConfirmStateChangeState(() => { return exitState; }, () => { return this; }, controllingPlayer, "Quit This Tutorial?", "Confirm"));
            }

            if (controllingPlayer.ButtonClick(Buttons.B))
            {
                this.isFirstUpdate = true;
                // Marks the state for a rebuild before leaving, so returning to it later starts
                // the problem over.
                EndStateWithoutDispose(backState);
            }

            player.Update(gameTime, StateType.Playing);

            if (problemState == ProblemState.TimeToExit)
            {
                this.isFirstUpdate = true;
                this.EndStateWithoutDispose(nextState);
            }
            else if (problemState == ProblemState.TimeToPopHash)
            {
                // Pops the hash pushed before the failing move and returns to the last safe node,
                // so the player retries from there.
                goban.PopZobristHash();
                boardRenderer.InvalidateBoardState();
                currentNode = lastSafeNode;
                problemState = ProblemState.Playing;
            }
        }

        protected void FocusCamera(BoardLocation boardLocation)
        {
            // Transforming the origin by the stone's world matrix gives the stone's world
            // position.
            Vector3 focalPoint = Vector3.Zero;

            // This is in stone coordinates.
            focalPoint = Vector3.Transform( focalPoint,
                                            StoneViewTransformer.GetStoneWorldMatrix(boardLocation, (TransformerMode)goban.size) );
            cameraFocus = focalPoint;
        }

        protected void UpdateCamera()
        {
            if (centerOnCursor)
            {
                this.FocusCamera(player.CursorLocation);
            }
            else
            {
                this.cameraFocus = Vector3.Zero;
            }
        }

        /// <summary>
        /// Marks come from the current node; flavour text equal to the instructions is skipped so
        /// it is not shown twice.
        /// </summary>
        private void UpdateFlavorTextAndMarks()
        {
            if (boardRenderer != null)
            {
                boardRenderer.ClearMarks();

                if (currentNode != null)
                {
                    boardRenderer.MarkStones(currentNode.CrossMarks, MarkType.Cross);
                    boardRenderer.MarkStones(currentNode.CircleMarks, MarkType.Circle);
                }
            }

            if (currentNode != null &&
                !String.IsNullOrEmpty(currentNode.FlavorText) &&
                currentNode.FlavorText != problem.Instructions)
            {
                // Placed below the instructions with a LineSpace gap, or at the top when there are
                // none.
                currentFlavorText = TextBlock.GetLeftPositionedStringSet(currentNode.FlavorText,
                                                                         textTitleSafe.Left + (ViewRect.Width * 0.025f),
                                                                         textTitleSafe.Left + (textTitleSafe.Width - (ViewRect.Width * 0.025f)),
                                                                         textTitleSafe.Y + (problemInstructions != null ? problemInstructions.Height + LineSpace : 0.0f),
                                                                         spriteFont,
                                                                         FontScales.Small);
            }
            else
            {
                currentFlavorText = null;
            }
        }

        protected override void OnDispose()
        {
            if (player != null)
                player.Dispose();
        }

        protected override void OnRender()
        {
            // The cursor stone is drawn only on the player's turn.
            bool isPlayersTurn = currentNode != null &&
                                     player.StoneColor != currentNode.Color &&
                                     player.StoneColor != StoneColor.None;

            GraphicsDevice.Viewport = boardViewport;
            GraphicsDevice.Clear(Color.Black);
            boardRenderer.Render(camera,
                                 player.CursorLocation,
                                 isPlayersTurn ? player.StoneColor : StoneColor.None,
                                 StateType.Playing);

            GraphicsDevice.Viewport = textViewport;

            SpriteBatch.Begin();

            // Recomputed each frame because the text heights change with the node; the prompt sits
            // 20% of the view height down, below both text blocks.
            messagePosition.Y = textTitleSafe.Y + ViewRect.Height*0.2f;
            if (problemInstructions != null)
                messagePosition.Y += problemInstructions.Height;
            if (currentFlavorText != null)
                messagePosition.Y += currentFlavorText.Height;

            if (problemState == ProblemState.Success)
            {
                SpriteBatch.DrawString(spriteFont, successMessage, messagePosition, Color.White, 0f,
                                        successOrigin, fontScale, SpriteEffects.None, 0f);
            }
            else if (problemState == ProblemState.Failure)
            {
                SpriteBatch.DrawString(spriteFont, failMessage, messagePosition, Color.White, 0f,
                                        failureOrigin, fontScale, SpriteEffects.None, 0f);
            }
            else if (pendingComputerMoveNode != null)
            {
                SpriteBatch.DrawString(spriteFont, continueMessage, messagePosition, Color.White, 0f,
                                        pressAOrigin, fontScale, SpriteEffects.None, 0f);
            }

            TextBlockExtensions.DrawString(SpriteBatch, problemInstructions, Color.White);
            TextBlockExtensions.DrawString(SpriteBatch, currentFlavorText, Color.White);

            SpriteBatch.End();

            // Restored so later drawing sees the full screen again.
            GraphicsDevice.Viewport = totalViewport;
        }
    }
}
