// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.SignedInGamer: in-process, no Xbox Live.
//
// Nobody is signed in until a test signs a profile in.
// Signed-in gamers are on Live with every privilege, and every other signed-in gamer is a friend.
//
// Stand-in-only calls for tests:
//   SignedInGamer.SignIn(string gamertag, PlayerIndex playerIndex)  signs in a gamer of this machine.
//   SignedInGamer.SignIn(string gamertag)  signs in a gamer of another machine (not in SignedInGamers).
//   SignedInGamer.SignOut(SignedInGamer gamer)  signs out; the session handles the gamer is local in are disposed.
//   SignedInGamer.SignOutAll()  signs everybody out.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A gamer signed in on a machine.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        private static readonly List<SignedInGamer> everyone = new List<SignedInGamer>();
        private static readonly List<SignedInGamer> thisMachine = new List<SignedInGamer>();
        private static readonly GamerPrivileges allAllowed = new GamerPrivileges();

        /// <summary>
        /// Backs Gamer.SignedInGamers.
        /// </summary>
        internal static readonly SignedInGamerCollection ThisMachine = new SignedInGamerCollection(thisMachine);

        internal readonly string Tag;
        internal readonly GamerProfile Profile = new GamerProfile();
        internal readonly bool IsOnThisMachine;

        /// <summary>
        /// The friends this gamer's last game invite went to.
        /// </summary>
        internal readonly List<SignedInGamer> InvitesSent = new List<SignedInGamer>();

        /// <summary>
        /// The session of the last invite this gamer received.
        /// </summary>
        internal SharedSession LastInvite;

        internal bool IsSignedIn;

        private readonly PlayerIndex playerIndex;

        /// <summary>
        /// Signs the new gamer in: it is added to everyone.
        /// </summary>
        private SignedInGamer(string gamertag, PlayerIndex playerIndex, bool isOnThisMachine)
        {
            Tag = gamertag;
            this.playerIndex = playerIndex;
            IsOnThisMachine = isOnThisMachine;
            IsSignedIn = true;
            everyone.Add(this);
        }

        /// <summary>
        /// Stand-in only: signs a gamer in on this machine at the player index.
        /// </summary>
        public static SignedInGamer SignIn(string gamertag, PlayerIndex playerIndex)
        {
            CheckFree(gamertag);
            if (ThisMachine[playerIndex] != null)
                throw new InvalidOperationException("A gamer is already signed in at " + playerIndex + ".");

            SignedInGamer gamer = new SignedInGamer(gamertag, playerIndex, true);

            int position = 0;
            while (position < thisMachine.Count && thisMachine[position].PlayerIndex < playerIndex)
                position++;
            thisMachine.Insert(position, gamer);
            return gamer;
        }

        /// <summary>
        /// Stand-in only: signs in a gamer of another machine. The gamer is not in SignedInGamers
        /// but is everybody's friend and can be passed to NetworkSession calls.
        /// Its PlayerIndex is One, as on its own machine.
        /// </summary>
        public static SignedInGamer SignIn(string gamertag)
        {
            CheckFree(gamertag);

            return new SignedInGamer(gamertag, PlayerIndex.One, false);
        }

        /// <summary>
        /// Stand-in only: signs a gamer out. The session handles the gamer is local in are disposed.
        /// </summary>
        public static void SignOut(SignedInGamer gamer)
        {
            if (gamer == null)
                throw new ArgumentNullException("gamer");
            if (!gamer.IsSignedIn)
                return;

            NetworkSession.DisposeHandlesOf(gamer);

            gamer.IsSignedIn = false;
            everyone.Remove(gamer);
            thisMachine.Remove(gamer);
            foreach (SignedInGamer other in everyone)
                other.InvitesSent.Remove(gamer);
            gamer.InvitesSent.Clear();
            gamer.LastInvite = null;
        }

        /// <summary>
        /// Stand-in only: signs every gamer out, of every machine.
        /// </summary>
        public static void SignOutAll()
        {
            foreach (SignedInGamer gamer in everyone.ToArray())
                SignOut(gamer);
        }

        private static void CheckFree(string gamertag)
        {
            if (string.IsNullOrEmpty(gamertag))
                throw new ArgumentException("A gamertag is needed.", "gamertag");
            if (everyone.Exists(g => string.Equals(g.Tag, gamertag, StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException(gamertag + " is already signed in.");
        }

        /// <summary>
        /// Forgets every invite. Called by NetworkSession.ResetAll.
        /// </summary>
        internal static void ClearInvites()
        {
            foreach (SignedInGamer gamer in everyone)
            {
                gamer.InvitesSent.Clear();
                gamer.LastInvite = null;
            }
        }

        /// <summary>
        /// The controller this gamer signed in with.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        /// <summary>
        /// True while signed in: every signed-in gamer is on Live.
        /// </summary>
        public bool IsSignedInToLive
        {
            get { return IsSignedIn; }
        }

        /// <summary>
        /// Everything is allowed.
        /// </summary>
        public GamerPrivileges Privileges
        {
            get { return allAllowed; }
        }

        /// <summary>
        /// Every other signed-in gamer, of any machine.
        /// </summary>
        public FriendCollection GetFriends()
        {
            List<FriendGamer> friends = new List<FriendGamer>();
            if (IsSignedIn)
            {
                foreach (SignedInGamer other in everyone)
                {
                    if (other != this)
                        friends.Add(new FriendGamer(other, this));
                }
            }
            return new FriendCollection(friends);
        }

        internal override SignedInGamer Identity
        {
            get { return this; }
        }
    }
}
