// Stand-in helper with no XNA counterpart: the state of one in-process session, shared by every
// NetworkSession handle (one per machine) onto it.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// One session as the "Xbox Live servers" see it: its settings, its gamers and the handles onto it.
    /// </summary>
    internal class SharedSession
    {
        /// <summary>
        /// Every session that still has gamers and has not ended.
        /// </summary>
        public static readonly List<SharedSession> Open = new List<SharedSession>();

        public readonly NetworkSessionType Type;
        public readonly int MaxGamers;
        public readonly NetworkSessionProperties Properties;
        public readonly List<SessionMember> Members = new List<SessionMember>();
        public readonly List<NetworkSession> Handles = new List<NetworkSession>();
        public int PrivateGamerSlots;
        public bool AllowHostMigration;
        public bool AllowJoinInProgress;
        public NetworkSessionState State = NetworkSessionState.Lobby;
        public SessionMember Host;

        private byte nextId;

        public SharedSession(NetworkSessionType type, int maxGamers, int privateGamerSlots, NetworkSessionProperties properties)
        {
            Type = type;
            MaxGamers = maxGamers;
            PrivateGamerSlots = privateGamerSlots;
            Properties = properties != null ? properties.Clone() : new NetworkSessionProperties();
            Open.Add(this);
        }

        /// <summary>
        /// True while the session has gamers and has not ended.
        /// </summary>
        public bool IsOpen
        {
            get { return Open.Contains(this); }
        }

        /// <summary>
        /// Free slots that Find and Join can use.
        /// </summary>
        public int OpenPublicSlots
        {
            get
            {
                int publicUsed = Members.Count - PrivateUsed;
                return Math.Max(0, MaxGamers - PrivateGamerSlots - publicUsed);
            }
        }

        /// <summary>
        /// Free slots kept for invited gamers.
        /// </summary>
        public int OpenPrivateSlots
        {
            get { return Math.Max(0, PrivateGamerSlots - PrivateUsed); }
        }

        private int PrivateUsed
        {
            get { return Members.FindAll(m => m.InPrivateSlot).Count; }
        }

        /// <summary>
        /// True when the gamer is in this session.
        /// </summary>
        public bool Contains(SignedInGamer gamer)
        {
            return Members.Exists(m => m.Gamer == gamer);
        }

        /// <summary>
        /// Seats the gamers of a handle (already in Handles). The other handles see them join.
        /// </summary>
        public void Add(NetworkSession handle, IList<SignedInGamer> gamers, bool invited)
        {
            foreach (SignedInGamer gamer in gamers)
            {
                bool inPrivateSlot = invited ? OpenPrivateSlots > 0 : OpenPublicSlots == 0;
                SessionMember member = new SessionMember(gamer, NewId(), handle, inPrivateSlot);
                Members.Add(member);
                if (Host == null)
                    Host = member;

                foreach (NetworkSession other in Handles)
                    other.AddGamer(member, other != handle);
            }
        }

        /// <summary>
        /// Takes a handle's gamers out. If the host leaves, the host migrates when allowed,
        /// otherwise the session ends and every other gamer leaves too.
        /// </summary>
        public void Leave(NetworkSession handle)
        {
            Handles.Remove(handle);

            List<SessionMember> leaving = Members.FindAll(m => m.Handle == handle);
            bool hostLeft = leaving.Contains(Host);
            RemoveMembers(leaving);

            if (Members.Count == 0)
            {
                Close();
            }
            else if (hostLeft)
            {
                if (AllowHostMigration)
                {
                    Host = Members[0];
                }
                else
                {
                    RemoveMembers(new List<SessionMember>(Members));
                    Close();
                }
            }
        }

        private void RemoveMembers(List<SessionMember> leaving)
        {
            foreach (SessionMember member in leaving)
            {
                Members.Remove(member);
                foreach (NetworkSession other in Handles)
                    other.RemoveGamer(member);
            }
        }

        private void Close()
        {
            Host = null;
            State = NetworkSessionState.Ended;
            Open.Remove(this);
        }

        private byte NewId()
        {
            while (Members.Exists(m => m.Id == nextId))
                nextId++;
            return nextId++;
        }
    }
}
