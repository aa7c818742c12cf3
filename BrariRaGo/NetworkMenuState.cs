/*
 * Runs a menu that two players navigate together over the network: each side moves its own cursor
 * and confirms or cancels. Local input is sent as PlayerAction messages, and the remote side's
 * moves arrive as one NetworkAction per update. The current phase is not stored; it is derived on
 * each read from the two confirmation flags and the subclass's isValid check. OnUpdate dispatches
 * to that phase's handler, while OnRender draws both cursors and the matching instructions. When
 * both confirmations are compatible each side sends one acknowledgement, and receiving the other's
 * calls makeReturnState. A SomeoneLeft event replaces the menu with a disconnect prompt.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.Go
{

    abstract class NetworkMenuState : GameState
    {
        /// <summary>
        /// Phases derived by menuState from who has confirmed a choice and whether the two choices
        /// pass isValid.
        /// </summary>
        private enum MenuState
        {
            noSelection,
            localOnly,
            remoteOnly,
            bothWaiting,
            bothFailed
        }
        
        private const Int32 MENU_TO_SYMBOL_GAP = 2;
        private const string NO_SELECTION_INSTRUCTIONS = "Press A to confirm a selection";
        private const string LOCAL_ONLY_INSTRUCTIONS = "Waiting for opponent\npress B to cancel selection";
        private const string BOTH_FAILED_INSTRUCTIONS = "Please make compatible selections";
        private const string BOTH_WAITING_INSTRUCTIONS = "Verifying selections";

        private TextBlock noSelectSet;
        private TextBlock localOnlySet;
        private TextBlock bothFailedSet;
        private TextBlock bothWaitingSet;
        private Rectangle instructionRect;

        /// <summary>
        /// Set from the network's SomeoneLeft event and handled at the start of the next OnUpdate.
        /// </summary>
        private bool someoneLeft;

        /// <summary>
        /// The phase handled by the last update; bothWaitingUpdate compares against it so its
        /// acknowledgement is sent only on the first update in that phase.
        /// </summary>
        private MenuState previousState;
        
        private TextBlock menuTitle;
        private Vector2 titleOrigin;
        private Texture2D backgroundTexture;
        private SpriteFont font;

        private MenuInputAll input;



        /// <summary>
        /// Whether the local and remote player have confirmed their current choice; together with
        /// isValid, these alone decide menuState.
        /// </summary>
        private Boolean iChose;
        private Boolean theyChose;
        /// <summary>
        /// All four dictionaries are keyed by menu index. Positions are the text centres, and the
        /// corner dictionaries hold the edge points where the local and remote cursor icons are
        /// placed.
        /// </summary>
        private Dictionary<Int32, Vector2> optionPositions;
        private Dictionary<Int32, Vector2> optionLocalTopRightPoints;
        private Dictionary<Int32, Vector2> optionRemoteTopLeftPoints;
        private Dictionary<Int32, Vector2> optionOrigins;


        private float smallScale;
        private float normalScale;
        private float selectedScale;
        private float iconHeight;
        private float instructionsTop;

        private Texture2D lookingIcon;
        private float lookingIconWidth;

        private Texture2D selectedIcon;
        private float selectedIconWidth;

        /// <summary>
        /// Cursor indexes into menuChoices, kept within 0 to Count-1 by the wrap checks in the
        /// update handlers.
        /// </summary>
        private Int32 myCurrentChoice;
        private Int32 theirCurrentChoice;

      
        /// <summary>
        /// Subclass hooks: isValid decides whether two confirmed indexes may proceed,
        /// makeReturnState leaves the menu for the chosen index, and menuChoices supplies the
        /// option texts.
        /// </summary>
        protected abstract bool isValid(Int32 myChoice, Int32 theirChoice);
        protected abstract void makeReturnState(Int32 menuOption);

        protected Player localPlayer;
        protected Player remotePlayer;

        protected abstract IList<string> menuChoices { get; }


        /// <summary>
        /// menuChoices is read here in the base constructor, so subclasses must supply it from
        /// field initializers, which C# runs before this body; values assigned in a subclass
        /// constructor body are not set yet.
        /// </summary>
        protected NetworkMenuState(Player localPlayer, Player remotePlayer):base()
        {

            font = FontManager.GetFont(FontType.Menu);

            backgroundTexture = Content.Load<Texture2D>("Background");
            this.localPlayer = localPlayer;
            this.remotePlayer = remotePlayer;

          
            float iHeight = FontManager.GetHeight(FontScales.Small);
            instructionsTop = ViewRect.Height * 0.75f - iHeight;

            float optionHeight = FontManager.GetHeight(FontScales.Regular);
            iconHeight = optionHeight;
            lookingIcon = Content.Load<Texture2D>("StarPoint");
            // Icons are scaled to the option line height, keeping their aspect ratio. For example,
            // a 64 by 32 texture with a 30-pixel line gets a width of 60.
            lookingIconWidth = (optionHeight / lookingIcon.Height) * lookingIcon.Width;
            selectedIcon = Content.Load<Texture2D>("selected");
            selectedIconWidth = (optionHeight / selectedIcon.Height) * selectedIcon.Width;
            input = new MenuInputAll();

            myCurrentChoice = 0;
            theirCurrentChoice = 0;

            iChose = false;
            theyChose = false;

            smallScale = FontManager.GetScale(FontScales.Small, font);
            normalScale = FontManager.GetScale(FontScales.Regular, font);
            selectedScale = FontManager.GetScale(FontScales.Large, font);


            // The instruction box spans the middle 60% of the width and is a quarter of the screen
            // tall, starting one small-text line above the three-quarter mark.
            instructionRect = new Rectangle((int)(ViewRect.Width * 0.2f),
                (int)instructionsTop, (int)(ViewRect.Width * 0.6f),
                (int)(ViewRect.Height * 0.25f));


            bothFailedSet = TextBlock.GetVCenteredPositionedStringSet(BOTH_FAILED_INSTRUCTIONS,
                instructionRect, font, HAlignment.Center, FontScales.Regular);

            localOnlySet = TextBlock.GetVCenteredPositionedStringSet(LOCAL_ONLY_INSTRUCTIONS,
                instructionRect, font, HAlignment.Center, FontScales.Regular);

            bothWaitingSet = TextBlock.GetVCenteredPositionedStringSet(BOTH_WAITING_INSTRUCTIONS,
                instructionRect, font, HAlignment.Center, FontScales.Regular);

            noSelectSet = TextBlock.GetVCenteredPositionedStringSet(NO_SELECTION_INSTRUCTIONS,
                instructionRect, font, HAlignment.Center, FontScales.Regular);



            optionPositions = new Dictionary<Int32, Vector2>(menuChoices.Count);

            Single xCoord = ViewRect.Width / 2;
            Single yCoord = ViewRect.Height * 0.6f - optionHeight;

            // Options are laid out bottom-up: the last sits one option height above 60% of the
            // screen height, and each earlier one is a Large-scale line higher. For example, with
            // three options, a 720-pixel view, 30-pixel option height and 40-pixel step, index 2
            // is at y 402, index 1 at 362 and index 0 at 322.
            for (Int32 i = menuChoices.Count - 1; i >= 0; --i)
            {
                optionPositions.Add(i, new Vector2(xCoord, yCoord));
                yCoord -= font.MeasureString("I").Y * selectedScale;
            }

            
            Single maxOptionWidth = 0;
            
            optionOrigins = new Dictionary<int, Vector2>(menuChoices.Count);
            
            for (Int32 i = 0; i < menuChoices.Count; ++i)
            {
                Vector2 optionSize = font.MeasureString(menuChoices[i]);
                if (optionSize.X > maxOptionWidth)
                {
                    maxOptionWidth = optionSize.X;
                }
                // Origins are half the unscaled text size, so each option is centred on its
                // position at any drawing scale; maxOptionWidth also stays unscaled here.
                optionOrigins.Add(i, new Vector2(optionSize.X / 2, optionSize.Y / 2));
                
            }


            optionLocalTopRightPoints = new Dictionary<int, Vector2>(optionOrigins.Count);
            optionRemoteTopLeftPoints = new Dictionary<int, Vector2>(optionOrigins.Count);

            
            //get coordinates of corners for icon coords.
            //subtract half icon height to center the icon vertically
            float normalMaxWidth = (maxOptionWidth / 2) *normalScale * 1.1f;
            // normalMaxWidth is half the widest option at normal scale plus 10%, so the cursors
            // clear the longest text. With a widest width of 100 and normalScale 0.8 it is 44: the
            // local icon's right edge sits 44 pixels left of centre and the remote icon's left
            // edge 44 pixels right.
            foreach (KeyValuePair<Int32, Vector2> item in optionPositions)
            {
                optionLocalTopRightPoints.Add(item.Key, new Vector2(item.Value.X - normalMaxWidth, item.Value.Y - iconHeight/2));
                optionRemoteTopLeftPoints.Add(item.Key, new Vector2(item.Value.X + normalMaxWidth, item.Value.Y - iconHeight/2));

            }

          
            menuTitle = TextBlock.GetHCenteredPositionedStringSet("Select Board Size",
                (int)(ViewRect.X + ViewRect.Width * 0.1),
                (int)(ViewRect.X + ViewRect.Width * 0.9),
                (int)(ViewRect.Y + ViewRect.Height * 0.1),
                font, FontScales.Regular);
            titleOrigin = new Vector2(font.MeasureString("Select Board Size").X / 2, 0);

            // The handler only sets a flag, so the actual state change happens inside OnUpdate
            // rather than in the event callback.
            GoNetwork.Instance.SomeoneLeft += new EventHandler(net_SomeoneLeft);
            someoneLeft = false;
            
        }

        void net_SomeoneLeft(object sender, EventArgs e)
        {
            someoneLeft = true;
        }


        protected override void OnRender()
        {
            SpriteBatch.Begin();
            renderBase();
            renderLocal();
            renderRemote();
            renderInstructions();

            SpriteBatch.End();
        }

        private void renderInstructions()
        {
            // remoteOnly shows the same prompt as noSelection because the local player still has
            // to choose.
            switch (menuState)
            {
                case MenuState.noSelection:
                    SpriteBatch.DrawString(noSelectSet, Color.White);
                    break;
                case MenuState.localOnly:
                    SpriteBatch.DrawString(localOnlySet, Color.White);
                    break;
                case MenuState.remoteOnly:
                    SpriteBatch.DrawString(noSelectSet, Color.White);
                    break;
                case MenuState.bothWaiting:
                    SpriteBatch.DrawString(bothWaitingSet, Color.White);
                    break;
                case MenuState.bothFailed:
                    SpriteBatch.DrawString(bothFailedSet, Color.White);
                    break;     
            }
        }

        private void renderRemote()
        {
            // The remote cursor is drawn mirrored with its left edge at the remote point: a
            // looking icon until the remote side confirms, a selected icon after.
            if (!theyChose)
            {
                SpriteBatch.Draw(lookingIcon, new Rectangle(
                    (int)optionRemoteTopLeftPoints[theirCurrentChoice].X,
                    (int)optionRemoteTopLeftPoints[theirCurrentChoice].Y,
                    (int)lookingIconWidth,
                    (int)iconHeight),
                      null,
                      Color.White,
                      0,
                      Vector2.Zero,
                      SpriteEffects.FlipHorizontally,
                      0);

            }
            else
            {
                SpriteBatch.Draw(selectedIcon, new Rectangle(
                    (int)optionRemoteTopLeftPoints[theirCurrentChoice].X,
                    (int)optionRemoteTopLeftPoints[theirCurrentChoice].Y,
                    (int)selectedIconWidth,
                    (int)iconHeight),
                    null,
                    Color.White,
                    0,
                    Vector2.Zero,
                    SpriteEffects.FlipHorizontally,
                    0);

            }

        }

        private void renderLocal()
        {
            // Subtracting the icon width puts the icon's right edge at the local point, so either
            // icon ends at the same spot beside the text.
            if (iChose)
            {
                SpriteBatch.Draw(selectedIcon, new Rectangle(
                (int)(optionLocalTopRightPoints[myCurrentChoice].X - selectedIconWidth),
                    (int)optionLocalTopRightPoints[myCurrentChoice].Y,
                    (int)selectedIconWidth,
                    (int)iconHeight),
                    Color.White);               
               
            }
            else
            {
                SpriteBatch.Draw(lookingIcon, new Rectangle(
                (int)(optionLocalTopRightPoints[myCurrentChoice].X - lookingIconWidth),
                    (int)optionLocalTopRightPoints[myCurrentChoice].Y,
                    (int)lookingIconWidth,
                    (int)iconHeight),
                    Color.White);  
            }
        }


        private void renderBase()
        {
            float scale = normalScale;

            SpriteBatch.Draw(backgroundTexture, ViewRect, Defines.MenuBackgroundColorModulation);
            SpriteBatch.DrawString(menuTitle, Color.White);

            // Options are always drawn at normal scale; confirmation is shown only by the icons.
            for (Int32 i = 0; i < menuChoices.Count; ++i)
            {
                SpriteBatch.DrawString(font,
                    menuChoices[i],
                    optionPositions[i],
                    Color.White,
                    0f,
                    optionOrigins[i],
                    scale,
                    SpriteEffects.None,
                    0f);
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // The disconnect prompt needs the local player's gamepad, so localPlayer must be a
            // LocalHumanPlayer or the cast throws.
            if (someoneLeft)
            {
                GoNetwork.Instance.Dispose();
                EndState(new ConfirmStateChangeState(
                    delegate() { return new MainMenuState(); },
                    delegate() { return null; },
                    ((LocalHumanPlayer)localPlayer).Gamepad, "Your Opponent\nHas Been Disconnected"));
                return;
            }

           
            // The network is updated before GetAction so data received this frame can be read;
            // only one action is handled per update.
            GoNetwork.Instance.Update();

            NetworkAction action = GoNetwork.Instance.GetAction();
            input.Update(gameTime);

            // The phase is read once before the handler runs, so the handler's changes take effect
            // next update, and previousState records the phase this update handled.
            MenuState newState = menuState;
            switch (newState)
            {
                case MenuState.noSelection:
                    noSelectionUpdate(action);
                    break;
                case MenuState.localOnly:
                    localOnlyUpdate(action);
                    break;
                case MenuState.remoteOnly:
                    remoteOnlyUpdate(action);
                    break;
                case MenuState.bothWaiting:
                    bothWaitingUpdate(action);
                    break;
                case MenuState.bothFailed:
                    bothFailedUpdate(action);
                    break;
            }

            previousState = newState;
        }


        /// <summary>
        /// Both confirmed but incompatible: the remote side may only cancel or acknowledge, and the
        /// local player can cancel their own selection to choose again. A remote move or select
        /// throws as a desync.
        /// </summary>
        private void bothFailedUpdate(NetworkAction action)
        {
            switch (action.type)
            {
                case ActionType.MenuCancel:
                    theyChose = false;
                    goto case ActionType.NoAction;
                case ActionType.MenuMoveLeft:
                case ActionType.MenuMoveRight:
                case ActionType.MenuSelect:
                default:
                    throw new Exception("Desync: recieved network packet other than cancel or ack  (" + action.type.ToString() + ") when remote player had an option selected");
                    

                case ActionType.NoAction:
                case ActionType.NetAcknoledge:
                    if (input.Cancel)
                    {
                        GoNetwork.Instance.LocalPlayerActionPerformed(new PlayerAction(ActionType.MenuCancel, localPlayer));
                        iChose = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Both confirmed and compatible: an acknowledgement is sent once on entering this phase. A
        /// remote cancel drops back to localOnly, and the remote acknowledgement finishes the menu
        /// with the local choice, which isValid has accepted against the remote one. Local input is
        /// ignored here.
        /// </summary>
        private void bothWaitingUpdate(NetworkAction action)
        {
            if (previousState != MenuState.bothWaiting)
            {
                GoNetwork.Instance.LocalPlayerActionPerformed(new PlayerAction(ActionType.NetAcknoledge, localPlayer));
            }
            switch (action.type)
            {
                case ActionType.MenuCancel:
                    theyChose = false;
                    break;
                case ActionType.MenuMoveLeft:
                case ActionType.MenuMoveRight:
                case ActionType.MenuSelect:
                default:
                    throw new Exception("Desync: recieved network packet other than cancel or ack  (" + action.type.ToString() + ") when remote player had an option selected");

                case ActionType.NetAcknoledge:
                    //after recieveing
                    //network acknoledge, pass on to next state,
                    makeReturnState(myCurrentChoice);
                    break;


                case ActionType.NoAction:
                    break;
            }
            
        }


        /// <summary>
        /// Only the remote side has confirmed, so it may only cancel or acknowledge. The local
        /// player moves, confirms, or cancels out of the menu entirely, which also disposes the
        /// network.
        /// </summary>
        private void remoteOnlyUpdate(NetworkAction action)
        {
            switch (action.type)
            {
                case ActionType.MenuCancel:
                    theyChose = false;
                    goto case ActionType.NoAction;
                case ActionType.MenuMoveLeft:
                case ActionType.MenuMoveRight:
                case ActionType.MenuSelect:
                default:
                    throw new Exception("Desync: recieved network packet other than cancel or ack  (" + action.type.ToString() + ") when remote player had an option selected");

                case ActionType.NoAction:
                case ActionType.NetAcknoledge:

                if (input.MoveUp)
                {
                    GoNetwork.Instance.LocalPlayerActionPerformed(new PlayerAction(ActionType.MenuMoveLeft, localPlayer));
                    myCurrentChoice -= 1;
                }

                if (input.MoveDown)
                {
                    GoNetwork.Instance.LocalPlayerActionPerformed(new PlayerAction(ActionType.MenuMoveRight, localPlayer));
                    myCurrentChoice += 1;
                }

                if (input.Select)
                {
                    GoNetwork.Instance.LocalPlayerActionPerformed(new PlayerAction(ActionType.MenuSelect, localPlayer));
                    iChose = true;                    
                }

                if (input.Cancel)
                {
                    GoNetwork.Instance.LocalPlayerActionPerformed(new PlayerAction(ActionType.MenuCancel, localPlayer));
                    GoNetwork.Instance.Dispose();
                    EndState();
                }

                // Wrap around
                if (myCurrentChoice == menuChoices.Count)
                {
                    // Up and down in one update cancel out, so the index is at most one step out
                    // of range. With three options, moving up from 0 gives -1, which wraps to 2.
                    myCurrentChoice = 0;
                }
                else if (myCurrentChoice == -1)
                {
                    myCurrentChoice = menuChoices.Count - 1;
                }

                break;
            }

        }

        /// <summary>
        /// Only the local side has confirmed: the remote cursor follows received moves and a remote
        /// select completes the pair. A remote cancel means the other player left the menu, so the
        /// network is disposed and this state ends. Locally, only cancelling the selection is
        /// possible.
        /// </summary>
        private void localOnlyUpdate(NetworkAction action)
        {
            switch (action.type)
            {
                case ActionType.MenuMoveLeft:
                    theirCurrentChoice -= 1;
                    goto case ActionType.NoAction;
                case ActionType.MenuMoveRight:
                    theirCurrentChoice += 1;
                    goto case ActionType.NoAction;
                case ActionType.MenuSelect:
                    theyChose = true;
                    goto case ActionType.NoAction;
                case ActionType.MenuCancel:
                    GoNetwork.Instance.Dispose();
                    EndState();    
                    goto case ActionType.NoAction;

                default:
                    throw new Exception("Desync: recieved a non menu packet type (" + action.type.ToString() + ") in the menu state when the remote player has not selected an option yet");
                case ActionType.NoAction:
                // remote player selection wrapping
                    if (theirCurrentChoice == menuChoices.Count)
                    {
                        theirCurrentChoice = 0;
                    }
                    else if (theirCurrentChoice == -1)
                    {
                        theirCurrentChoice = menuChoices.Count - 1;
                    }

                    // local cancel - only valid place for a "remote JUST SELECT a size" instruction
                    if (input.Cancel)
                    {
                        GoNetwork.Instance.LocalPlayerActionPerformed(new PlayerAction(ActionType.MenuCancel, localPlayer));
                        iChose = false;
                    }
                    break;
            }
        }


        /// <summary>
        /// Neither side has confirmed: remote moves, select and cancel are applied as in
        /// localOnlyUpdate, then local input is sent and applied as in remoteOnlyUpdate.
        /// </summary>
        private void noSelectionUpdate(NetworkAction action)
        {
            switch (action.type)
            {
                case ActionType.MenuMoveLeft:
                    theirCurrentChoice -= 1;
                    goto case ActionType.NoAction;
                case ActionType.MenuMoveRight:
                    theirCurrentChoice += 1;
                    goto case ActionType.NoAction;
                case ActionType.MenuSelect:
                    theyChose = true;
                    goto case ActionType.NoAction;
                case ActionType.MenuCancel:
                    GoNetwork.Instance.Dispose();
                    EndState();
                    goto case ActionType.NoAction;

                default:
                    throw new Exception("Desync: recieved a non menu packet type (" + action.type.ToString() + ") in the menu state when the remote player has not selected an option yet");

                case ActionType.NoAction:
                    // remote player selection wrapping
                    if (theirCurrentChoice == menuChoices.Count)
                    {
                        theirCurrentChoice = 0;
                    }
                    else if (theirCurrentChoice == -1)
                    {
                        theirCurrentChoice = menuChoices.Count - 1;
                    }


                    // A received MenuMoveLeft decrements theirCurrentChoice just as local up
                    // decrements myCurrentChoice, which keeps the two cursor copies in step across
                    // the network.
                    if (input.MoveUp)
                    {
                        GoNetwork.Instance.LocalPlayerActionPerformed(new PlayerAction(ActionType.MenuMoveLeft, localPlayer));
                        myCurrentChoice -= 1;
                    }

                    if (input.MoveDown)
                    {
                        GoNetwork.Instance.LocalPlayerActionPerformed(new PlayerAction(ActionType.MenuMoveRight, localPlayer));
                        myCurrentChoice += 1;
                    }

                    if (input.Select)
                    {
                        GoNetwork.Instance.LocalPlayerActionPerformed(new PlayerAction(ActionType.MenuSelect, localPlayer));
                        iChose = true;
                    }

                    if (input.Cancel)
                    {
                        GoNetwork.Instance.LocalPlayerActionPerformed(new PlayerAction(ActionType.MenuCancel, localPlayer));
                        GoNetwork.Instance.Dispose();
                        EndState();
                    }

                    // Wrap around
                    if (myCurrentChoice == menuChoices.Count)
                    {
                        myCurrentChoice = 0;
                    }
                    else if (myCurrentChoice == -1)
                    {
                        myCurrentChoice = menuChoices.Count - 1;
                    }

                    break;
            }

        }

        /// <summary>
        /// Recomputed from the flags and cursors on every read, so OnRender sees the phase produced
        /// by this update's changes.
        /// </summary>
        private MenuState menuState
        {
            get
            {
                if (iChose)
                {
                    if (theyChose)
                    {
                        // When both sides have confirmed, isValid decides between waiting for
                        // acknowledgement and asking for compatible selections.
                        if (isValid(myCurrentChoice, theirCurrentChoice))
                        {
                            return MenuState.bothWaiting;
                        }
                        else
                        {
                            return MenuState.bothFailed;
                        }
                    }
                    else
                    {
                        return MenuState.localOnly;
                    }                    
                }
                else
                {
                    if(theyChose)
                    {
                        return MenuState.remoteOnly;
                    }
                    else
                    {
                        return MenuState.noSelection;
                    }
                }
            }
        }
    }
}
