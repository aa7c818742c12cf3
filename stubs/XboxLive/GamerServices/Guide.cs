// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide: in-process, no Xbox Live.
//
// The Guide's screens are printed to standard output. A message box stays visible until the next
// Guide.Update (which GamerServicesComponent.Update calls), then answers with Guide.MessageBoxAnswer
// if a test set it, else with the focus button. The game stays in trial mode: only a test changes
// SimulateTrialMode, and the Marketplace never sells anything.
//
// Stand-in-only calls for tests:
//   Guide.MessageBoxAnswer (int?, get/set)  answer of the next message box, used once; a negative
//       value answers as if cancelled (EndShowMessageBox returns null).
//   Guide.Update()  completes the shown message box and delivers invites to this machine's gamers.
//   Guide.ShowGameInvite(SignedInGamer sender, IEnumerable<Gamer> recipients)  an invite from any
//       gamer, e.g. a test's other-machine gamer.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system UI: trial mode, message boxes, Marketplace and game invites.
    /// </summary>
    public static class Guide
    {
        private static bool simulateTrialMode = true;
        private static int? messageBoxAnswer;
        private static MessageBoxResult shownMessageBox;

        /// <summary>
        /// True while the game is a trial; answers SimulateTrialMode.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return simulateTrialMode; }
        }

        /// <summary>
        /// Whether the game runs as a trial. True until a test sets it.
        /// </summary>
        public static bool SimulateTrialMode
        {
            get { return simulateTrialMode; }
            set { simulateTrialMode = value; }
        }

        /// <summary>
        /// True while a message box is shown.
        /// </summary>
        public static bool IsVisible
        {
            get { return shownMessageBox != null; }
        }

        /// <summary>
        /// Stand-in only: the answer (button index) of the next message box, used once.
        /// Null answers with the focus button; a negative value answers as if cancelled.
        /// </summary>
        public static int? MessageBoxAnswer
        {
            get { return messageBoxAnswer; }
            set { messageBoxAnswer = value; }
        }

        /// <summary>
        /// Prints that the Marketplace was shown. Nothing can be bought: the game stays in trial mode.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            CheckNotVisible();
            Console.WriteLine("[Guide] Marketplace for {0}: purchases are not possible here; the game stays in trial mode.", player);
        }

        /// <summary>
        /// Prints a message box and makes the Guide visible. It completes on the next Guide.Update.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            if (buttons == null)
                throw new ArgumentNullException("buttons");

            List<string> buttonList = new List<string>(buttons);
            if (buttonList.Count < 1 || buttonList.Count > 3)
                throw new ArgumentException("A message box needs 1 to 3 buttons.", "buttons");
            if (focusButton < 0 || focusButton >= buttonList.Count)
                throw new ArgumentOutOfRangeException("focusButton");
            CheckNotVisible();

            Console.WriteLine("[Guide] Message box for {0} ({1}): {2}", player, icon, title);
            Console.WriteLine("[Guide]   {0}", text);
            Console.WriteLine("[Guide]   Buttons: [{0}], focus {1}", string.Join("] [", buttonList), focusButton);

            shownMessageBox = new MessageBoxResult(focusButton, callback, state);
            return shownMessageBox;
        }

        /// <summary>
        /// The index of the button chosen, or null when cancelled. A box not answered yet is answered now.
        /// </summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            MessageBoxResult box = result as MessageBoxResult;
            if (box == null)
                throw new ArgumentException("Not the result of BeginShowMessageBox.", "result");

            if (box == shownMessageBox)
                AnswerMessageBox();
            return box.Result;
        }

        /// <summary>
        /// Invites friends of the gamer at the player index to the session that gamer is in
        /// (recipients null = all friends). Invited gamers of this machine accept on the next Guide.Update.
        /// </summary>
        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
            CheckNotVisible();

            SignedInGamer sender = Gamer.SignedInGamers[player];
            if (sender == null)
                throw new InvalidOperationException("No gamer is signed in at " + player + ".");
            ShowGameInvite(sender, recipients);
        }

        /// <summary>
        /// Stand-in only: a game invite from any signed-in gamer, e.g. a test's other-machine gamer.
        /// </summary>
        public static void ShowGameInvite(SignedInGamer sender, IEnumerable<Gamer> recipients)
        {
            if (sender == null)
                throw new ArgumentNullException("sender");
            if (sender.IsOnThisMachine)
                CheckNotVisible();

            if (recipients == null)
                recipients = sender.GetFriends();

            List<SignedInGamer> invited = new List<SignedInGamer>();
            foreach (Gamer recipient in recipients)
            {
                SignedInGamer gamer = recipient != null ? recipient.Identity : null;
                if (gamer != null && gamer != sender && gamer.IsSignedIn && !invited.Contains(gamer))
                    invited.Add(gamer);
            }

            NetworkSession.SendInvite(sender, invited);
            Console.WriteLine("[Guide] {0} sent a game invite to: {1}", sender.Gamertag,
                invited.Count == 0 ? "nobody" : string.Join(", ", invited));
        }

        /// <summary>
        /// Stand-in only (GamerServicesComponent.Update calls it): answers the shown message box,
        /// then raises NetworkSession.InviteAccepted for invites to this machine's gamers.
        /// </summary>
        public static void Update()
        {
            if (shownMessageBox != null)
                AnswerMessageBox();
            NetworkSession.DeliverInvites();
        }

        /// <summary>
        /// Back to the start: trial mode, nothing shown, no answer set. Called by NetworkSession.ResetAll.
        /// </summary>
        internal static void Reset()
        {
            simulateTrialMode = true;
            messageBoxAnswer = null;
            shownMessageBox = null;
        }

        private static void AnswerMessageBox()
        {
            MessageBoxResult box = shownMessageBox;
            int? answer = box.FocusButton;
            if (messageBoxAnswer.HasValue)
            {
                answer = messageBoxAnswer.Value < 0 ? (int?)null : messageBoxAnswer.Value;
                messageBoxAnswer = null;
            }

            shownMessageBox = null;
            Console.WriteLine("[Guide] Message box answered: {0}", answer.HasValue ? answer.Value.ToString() : "cancelled");
            box.Complete(answer);
        }

        private static void CheckNotVisible()
        {
            if (IsVisible)
                throw new GuideAlreadyVisibleException("The Guide is already showing a message box.");
        }
    }
}
