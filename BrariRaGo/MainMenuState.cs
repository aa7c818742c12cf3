/*
 * Shows the title menu and routes each selection to the next game state. The constructor picks the
 * trial or full item list from Guide.IsTrialMode, and OnUpdate rebuilds the whole menu once the
 * trial is unlocked, since item indices differ between the two lists. The online items are enabled
 * or disabled every frame from the signed-in gamers' privileges. Selecting one of them re-checks
 * the first selecting player before moving on. A failed check goes through ShowError, which starts
 * the message with a gamertag, a player number or "You".
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Text;

namespace BrariRa.Go
{
    public class MainMenuState : MenuState
    {
        /// <summary>
        /// Full-version items; their order fixes the choice indices handled in OnSelect, where Exit
        /// is index 5.
        /// </summary>
        private static readonly string[] menuItemText = { 
            "Local Game", 
            "Xbox Live Game Lobby", 
            "Invite Friend", 
            "Tutorial", 
            "Credits",
            "Exit" };

        /// <summary>
        /// Trial items insert Purchase Full Game at index 5, which moves Exit to index 6.
        /// </summary>
        private static readonly string[] trialMenuChoices = { 
            "Local Game", 
            "Xbox Live Game Lobby", 
            "Invite Friend", 
            "Tutorial", 
            "Credits",
            "Purchase Full Game",
            "Exit" };

        private const string EXIT_TEXT = "Exit";
        private const string CONFIRM_EXIT_MESSAGE = "Are you sure you want to exit " + "Go" + "?";
        private const string XBOX_LIVE_PERMISSION_MESSAGE = "must be signed into Xbox Live Gold to play on Xbox Live.";
        private const string INVITE_FRIEND_PERMISSION_MESSAGE = "must be signed into Xbox Live Gold to invite a friend to play.";
        private const string BUY_FULL_VERSION_PERMISSION_MESSAGE = "must be signed into Xbox Live to purcahse the full version.";
        private const string UNLOCKgame_MESSAGE = "must unlock the full game to use this feature.";
        private const string UNLOCKgame_MESSAGE_TITLE = "Unlock Full Game";
        private const string PERMISSION_MESSAGE_TITLE = "Insufficient Permissions";
        
        private Texture2D titleTexture;
        private Rectangle titleRectangle;

        /// <summary>
        /// Trial flag captured at construction; OnUpdate compares it with the live flag to notice
        /// an unlock while this menu is showing.
        /// </summary>
        private bool wasTrialMode;

        /// <summary>
        /// Lets OnUpdate check for a leftover network session exactly once, on the first update of
        /// this menu.
        /// </summary>
        bool firstUpdate = true;

        public MainMenuState()
            : base(Guide.IsTrialMode ? trialMenuChoices : menuItemText, null, null)
        {
            this.titleTexture = Content.Load<Texture2D>("Title");
            this.titleRectangle = ViewRect;
            this.wasTrialMode = Guide.IsTrialMode;

            // Items 1 and 2 start disabled in trial mode, and OnUpdate keeps them disabled while
            // the trial lasts.
            if (Guide.IsTrialMode)
            {
                this.menuItems[1].Enabled = false;
                this.menuItems[2].Enabled = false;
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (this.firstUpdate)
            {
                this.firstUpdate = false;
                // A session still open when the menu first updates is disposed, so later choices
                // start without one.
                if(GoNetwork.Instance.IsInSession)
                {
                    GoNetwork.Instance.Dispose();
                }
            }
            
            // After a purchase the item list must switch from seven entries to six, so a fresh
            // menu replaces this one and also becomes the default state that other states return
            // to.
            if (this.wasTrialMode && !Guide.IsTrialMode)
            {
                GameState.DefaultState = new MainMenuState();
                this.EndState(GameState.DefaultState);
            }

            // Recomputed every frame so sign-in or privilege changes take effect at once; in trial
            // mode both items stay disabled whatever the privileges.
            this.menuItems[1].Enabled = GamerPrivilegeManager.OneCanHaveOnlineSessions() && !Guide.IsTrialMode;
            this.menuItems[2].Enabled = GamerPrivilegeManager.OneCanInvite() && !Guide.IsTrialMode;

            base.OnUpdate(gameTime);
        }

        /// <summary>
        /// The choice index maps onto whichever list the constructor used: index 5 means Purchase
        /// in trial mode and Exit otherwise, and index 6 exists only in the trial list.
        /// </summary>
        protected override void OnSelect(Gamepad chooser, int choice)
        {
            switch (choice)
            {
                case 0:
                    this.EndState(new ChooseColorState());
                    break;
                case 1:
                    // Sessions are killed before the privilege check, so they are killed even when
                    // an error box is shown instead.
                    BrariRa.Matchmaking.Matchmaker.Instance.KillAllSessions();
                    RandomXBoxLiveGame(chooser);
                    break;
                case 2:
                    BrariRa.Matchmaking.Matchmaker.Instance.KillAllSessions();
                    InviteFriend(chooser);
                    break;
                case 3:
                    this.EndState(new TutorialMenuState());
                    break;
                case 4:
                    this.EndState(new CreditsState());
                    break;
                case 5:
                    if (Guide.IsTrialMode)
                    {
                        this.BuyFullVersion(chooser);
                    }
                    else
                    {
                        Exit(chooser);
                    }
                    break;
                case 6:
                    Exit(chooser);
                    break;
            }
        }

        private void RandomXBoxLiveGame(Gamepad chooser)
        {
            List<SignedInGamer> eligableGamers;
            // Fills eligableGamers with the signed-in gamers allowed online sessions; the check
            // uses the gamer of input.firstPlayerToSelect, while the next state receives chooser.
            GamerPrivilegeManager.OneCanHaveOnlineSessions(out eligableGamers);

            SignedInGamer firstPlayer = this.input.firstPlayerToSelect.Gamer as SignedInGamer;
            // Trial mode is tested first, so a trial player gets the unlock message even when they
            // hold the privilege.
            if (!Guide.IsTrialMode && eligableGamers.Contains(firstPlayer))
            {
                this.EndState(new XblSelectionState(chooser));
            }
            else
            {
                if (Guide.IsTrialMode)
                {
                    ShowError(chooser, UNLOCKgame_MESSAGE_TITLE, UNLOCKgame_MESSAGE);
                }
                else
                {
                    ShowError(chooser, PERMISSION_MESSAGE_TITLE, XBOX_LIVE_PERMISSION_MESSAGE);
                }
            }
        }

        private void InviteFriend(Gamepad chooser)
        {
            List<SignedInGamer> eligableGamers;
            // Same flow as RandomXBoxLiveGame, using the invite privilege, its own error text and
            // a FriendInviteState.
            GamerPrivilegeManager.OneCanInvite(out eligableGamers);

            SignedInGamer firstPlayer = this.input.firstPlayerToSelect.Gamer as SignedInGamer;
            if (!Guide.IsTrialMode && eligableGamers.Contains(firstPlayer))
            {
                this.EndState(new FriendInviteState(chooser));
            }
            else
            {
                if (Guide.IsTrialMode)
                {
                    ShowError(chooser, UNLOCKgame_MESSAGE_TITLE, UNLOCKgame_MESSAGE);
                }
                else
                {
                    ShowError(chooser, PERMISSION_MESSAGE_TITLE, INVITE_FRIEND_PERMISSION_MESSAGE);
                }
            }
        }

        private void BuyFullVersion(Gamepad chooser)
        {
            SignedInGamer firstPlayer = this.input.firstPlayerToSelect.Gamer as SignedInGamer;
            // The null check covers a first player who is not a signed-in gamer; the privilege is
            // checked on that first player, but the marketplace opens for the chooser's
            // controller.
            if (firstPlayer != null && firstPlayer.Privileges.AllowPurchaseContent)
            {
                Guide.ShowMarketplace(chooser.PlayerIndex);
            }
            else
            {
                ShowError(chooser, PERMISSION_MESSAGE_TITLE, BUY_FULL_VERSION_PERMISSION_MESSAGE);
            }
        }
        private void Exit(Gamepad chooser)
        {
            // The first callback yields null and the second yields this menu, so one outcome of
            // the prompt leaves no next state and the other returns here; IsDiscoState is turned
            // off for this prompt.
            this.EndState(new ConfirmStateChangeState(
                () => 
                { 
                    return null; 
                }, 
                () => 
                { 
                    return this; 
                }, 
                chooser, 
                CONFIRM_EXIT_MESSAGE)
            {
                ConfirmMessage = EXIT_TEXT,
                IsDiscoState = false
            });
        }

        private void ShowError(Gamepad chooser, string title, string body)
        {
            // Builds "<subject> <body>". In a full game the subject is the first player's
            // gamertag, or else "Player N" from the zero-based chooser index: Index 0 gives
            // "Player 1 must be signed into...". In trial mode it is "You".
            StringBuilder messageBuilder = new StringBuilder();
            
            if (!Guide.IsTrialMode)
            {
                SignedInGamer firstPlayer = this.input.firstPlayerToSelect.Gamer as SignedInGamer;
                if (firstPlayer != null)
                {
                    messageBuilder.AppendFormat("{0} ", firstPlayer.Gamertag);
                }
                else
                {
                    messageBuilder.AppendFormat("Player {0} ", (chooser.Index + 1));
                }
            }
            else
            {
                messageBuilder.Append("You ");
            }

            messageBuilder.Append(body);

            // The message box is opened asynchronously with one button and no callback, so its
            // result is ignored and no state change follows.
            Guide.BeginShowMessageBox(
                chooser.PlayerIndex, 
                title, 
                messageBuilder.ToString(), 
                new string[] { "Return to Main Menu" }, 
                0, 
                MessageBoxIcon.Error, 
                null, 
                null);
        }
        
        /// <summary>
        /// Empty override: cancelling on the main menu does nothing.
        /// </summary>
        protected override void OnCancel()
        {
        }

        protected override void OnRender()
        {
            base.OnRender();

            // Skips the title once the shared SpriteBatch is disposed, since Begin on a disposed
            // batch throws.
            if (this.SpriteBatch.IsDisposed)
            {
                return;
            }

            this.SpriteBatch.Begin();
            // Stretched over the full view rectangle and drawn after the base menu output.
            this.SpriteBatch.Draw(this.titleTexture, this.titleRectangle, Color.White);
            this.SpriteBatch.End();
        }
    }
}
