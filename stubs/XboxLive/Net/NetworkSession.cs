// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkSession: in-process, no Xbox Live.
//
// Every session lives in this process. Each NetworkSession object is one machine's handle onto a
// shared session: the gamers it was created or joined with are its local gamers. A test plays a
// second machine by signing in a gamer with SignedInGamer.SignIn(string) and passing that gamer
// to Create, Find or JoinInvited.
//
// Stand-in-only calls for tests:
//   NetworkSession.JoinInvited(IEnumerable<SignedInGamer> localGamers)  joins the session those
//       gamers were last invited to (how another machine answers an invite).
//   NetworkSession.ResetAll()  disposes every session, forgets all invites and resets the Guide.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// One machine's handle onto a multiplayer session.
    /// </summary>
    public class NetworkSession : IDisposable
    {
        private static readonly List<NetworkSession> liveHandles = new List<NetworkSession>();
        private static readonly List<KeyValuePair<SignedInGamer, SharedSession>> pendingInvites = new List<KeyValuePair<SignedInGamer, SharedSession>>();
        private static SharedSession acceptedInvite;

        private readonly SharedSession core;
        private readonly Dictionary<SessionMember, NetworkGamer> views = new Dictionary<SessionMember, NetworkGamer>();
        private readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        private readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        private readonly List<NetworkGamer> remoteGamers = new List<NetworkGamer>();
        private readonly GamerCollection<NetworkGamer> allGamerCollection;
        private readonly GamerCollection<LocalNetworkGamer> localGamerCollection;
        private readonly GamerCollection<NetworkGamer> remoteGamerCollection;
        private readonly Queue<EventArgs> pendingEvents = new Queue<EventArgs>();
        private bool isDisposed;

        /// <summary>
        /// Raised on this machine when one of its gamers accepts a game invite (see Guide.ShowGameInvite).
        /// </summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        /// <summary>
        /// Raised from Update for each gamer who joined after this handle was made.
        /// </summary>
        public event EventHandler<GamerJoinedEventArgs> GamerJoined;

        /// <summary>
        /// Raised from Update for each gamer who left after this handle was made.
        /// </summary>
        public event EventHandler<GamerLeftEventArgs> GamerLeft;

        private NetworkSession(SharedSession core, IList<SignedInGamer> gamers, bool invited)
        {
            this.core = core;
            allGamerCollection = new GamerCollection<NetworkGamer>(allGamers);
            localGamerCollection = new GamerCollection<LocalNetworkGamer>(localGamers);
            remoteGamerCollection = new GamerCollection<NetworkGamer>(remoteGamers);

            foreach (SessionMember member in core.Members)
                AddGamer(member, false);

            core.Handles.Add(this);
            core.Add(this, gamers, invited);
            liveHandles.Add(this);
        }

        #region Creating, finding and joining

        /// <summary>
        /// Creates a session hosted by the given gamers' machine.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            List<SignedInGamer> gamers = CheckGamers(localGamers);
            if (maxGamers < 2 || maxGamers > 31)
                throw new ArgumentOutOfRangeException("maxGamers");
            if (privateGamerSlots < 0 || privateGamerSlots > maxGamers)
                throw new ArgumentOutOfRangeException("privateGamerSlots");
            if (gamers.Count > maxGamers)
                throw new ArgumentException("More local gamers than maxGamers.", "localGamers");

            SharedSession shared = new SharedSession(sessionType, maxGamers, privateGamerSlots, sessionProperties);
            return new NetworkSession(shared, gamers, false);
        }

        /// <summary>
        /// Finds open sessions of the type whose properties match every set property of the filter,
        /// leaving out sessions that the gamers' machine is already in and sessions in progress
        /// that do not allow joining in progress.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties)
        {
            List<SignedInGamer> gamers = CheckGamers(localGamers);
            List<SignedInGamer> machine = MachineOf(gamers);
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();

            foreach (SharedSession shared in SharedSession.Open)
            {
                if (shared.Type == sessionType
                    && shared.OpenPublicSlots >= gamers.Count
                    && (shared.State == NetworkSessionState.Lobby || shared.AllowJoinInProgress)
                    && shared.Properties.Matches(searchProperties)
                    && !machine.Exists(g => shared.Contains(g)))
                {
                    found.Add(new AvailableNetworkSession(shared, gamers));
                }
            }
            return new AvailableNetworkSessionCollection(found);
        }

        /// <summary>
        /// Finds sessions for up to maxLocalGamers of this machine's signed-in gamers.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers,
            NetworkSessionProperties searchProperties)
        {
            return Find(sessionType, MachineGamers(maxLocalGamers), searchProperties);
        }

        /// <summary>
        /// Joins a session returned by Find, with the gamers Find was called for.
        /// </summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            if (availableSession == null)
                throw new ArgumentNullException("availableSession");

            return JoinShared(availableSession.Session, CheckGamers(availableSession.LocalGamers), false);
        }

        /// <summary>
        /// Joins the session of the invite this machine last accepted, with up to maxLocalGamers of its gamers.
        /// </summary>
        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            List<SignedInGamer> gamers = MachineGamers(maxLocalGamers);
            if (acceptedInvite == null)
                throw new InvalidOperationException("No game invite has been accepted.");

            return JoinShared(acceptedInvite, gamers, true);
        }

        /// <summary>
        /// Stand-in only: joins the session that one of these gamers was last invited to.
        /// This is how a test's other machine answers an invite.
        /// </summary>
        public static NetworkSession JoinInvited(IEnumerable<SignedInGamer> localGamers)
        {
            List<SignedInGamer> gamers = CheckGamers(localGamers);
            SignedInGamer invitee = gamers.Find(g => g.LastInvite != null);
            if (invitee == null)
                throw new InvalidOperationException("None of these gamers has been invited to a session.");

            return JoinShared(invitee.LastInvite, gamers, true);
        }

        private static NetworkSession JoinShared(SharedSession shared, List<SignedInGamer> gamers, bool invited)
        {
            if (!shared.IsOpen)
                throw new NetworkException("The session has ended.");
            if (!invited && shared.State != NetworkSessionState.Lobby && !shared.AllowJoinInProgress)
                throw new NetworkException("The session is in progress.");

            foreach (SignedInGamer gamer in gamers)
            {
                if (shared.Contains(gamer))
                    throw new InvalidOperationException(gamer.Gamertag + " is already in this session.");
            }

            int room = invited ? shared.OpenPublicSlots + shared.OpenPrivateSlots : shared.OpenPublicSlots;
            if (room < gamers.Count)
                throw new NetworkException("The session is full.");

            return new NetworkSession(shared, gamers, invited);
        }

        private static List<SignedInGamer> CheckGamers(IEnumerable<SignedInGamer> localGamers)
        {
            if (localGamers == null)
                throw new ArgumentNullException("localGamers");

            List<SignedInGamer> gamers = new List<SignedInGamer>();
            foreach (SignedInGamer gamer in localGamers)
            {
                if (gamer == null || !gamer.IsSignedIn)
                    throw new InvalidOperationException("A local gamer is not signed in.");
                if (!gamers.Contains(gamer))
                    gamers.Add(gamer);
            }

            if (gamers.Count < 1 || gamers.Count > 4)
                throw new ArgumentException("Between 1 and 4 local gamers are needed.", "localGamers");
            return gamers;
        }

        /// <summary>
        /// Up to maxLocalGamers of this machine's signed-in gamers.
        /// </summary>
        private static List<SignedInGamer> MachineGamers(int maxLocalGamers)
        {
            if (maxLocalGamers < 1 || maxLocalGamers > 4)
                throw new ArgumentOutOfRangeException("maxLocalGamers");

            List<SignedInGamer> gamers = new List<SignedInGamer>();
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamers.Count == maxLocalGamers)
                    break;
                gamers.Add(gamer);
            }

            if (gamers.Count == 0)
                throw new InvalidOperationException("No gamer is signed in on this machine.");
            return gamers;
        }

        /// <summary>
        /// The gamers plus, if one of them is of this machine, all of this machine's gamers.
        /// </summary>
        private static List<SignedInGamer> MachineOf(List<SignedInGamer> gamers)
        {
            List<SignedInGamer> machine = new List<SignedInGamer>(gamers);
            if (gamers.Exists(g => g.IsOnThisMachine))
                machine.AddRange(Gamer.SignedInGamers);
            return machine;
        }

        #endregion

        #region Invites and resetting

        /// <summary>
        /// Records an invite from the sender to the recipients, to the session the sender is in.
        /// </summary>
        internal static void SendInvite(SignedInGamer sender, List<SignedInGamer> recipients)
        {
            SharedSession invitedTo = SharedSession.Open.FindLast(s => s.Contains(sender));
            if (invitedTo == null)
                throw new InvalidOperationException(sender.Gamertag + " is not in a network session to invite to.");

            sender.InvitesSent.Clear();
            foreach (SignedInGamer recipient in recipients)
            {
                sender.InvitesSent.Add(recipient);
                recipient.LastInvite = invitedTo;
                if (recipient.IsOnThisMachine)
                    pendingInvites.Add(new KeyValuePair<SignedInGamer, SharedSession>(recipient, invitedTo));
            }
        }

        /// <summary>
        /// Accepts the invites received by this machine's gamers, raising InviteAccepted for each.
        /// Called by Guide.Update.
        /// </summary>
        internal static void DeliverInvites()
        {
            if (pendingInvites.Count == 0)
                return;

            List<KeyValuePair<SignedInGamer, SharedSession>> due = new List<KeyValuePair<SignedInGamer, SharedSession>>(pendingInvites);
            pendingInvites.Clear();

            foreach (KeyValuePair<SignedInGamer, SharedSession> invite in due)
            {
                SignedInGamer gamer = invite.Key;
                SharedSession shared = invite.Value;
                if (!gamer.IsSignedIn || !shared.IsOpen)
                    continue;

                acceptedInvite = shared;

                EventHandler<InviteAcceptedEventArgs> handler = InviteAccepted;
                if (handler != null)
                    handler(null, new InviteAcceptedEventArgs(gamer));
            }
        }

        /// <summary>
        /// Disposes every handle in which the gamer is local. Called when the gamer signs out.
        /// </summary>
        internal static void DisposeHandlesOf(SignedInGamer gamer)
        {
            foreach (NetworkSession handle in liveHandles.ToArray())
            {
                if (handle.localGamers.Exists(g => g.SignedInGamer == gamer))
                    handle.Dispose();
            }
        }

        /// <summary>
        /// Stand-in only: disposes every session handle, forgets all invites and resets the Guide,
        /// so that a test starts clean. Signed-in gamers stay signed in (see SignedInGamer.SignOutAll).
        /// </summary>
        public static void ResetAll()
        {
            foreach (NetworkSession handle in liveHandles.ToArray())
                handle.Dispose();

            pendingInvites.Clear();
            acceptedInvite = null;
            SignedInGamer.ClearInvites();
            Guide.Reset();
        }

        #endregion

        #region Session state

        /// <summary>
        /// All gamers in the session, in the order they joined.
        /// </summary>
        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return allGamerCollection; }
        }

        /// <summary>
        /// The gamers of this handle's machine.
        /// </summary>
        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return localGamerCollection; }
        }

        /// <summary>
        /// The gamers of other machines.
        /// </summary>
        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get { return remoteGamerCollection; }
        }

        /// <summary>
        /// True when this handle's machine hosts the session.
        /// </summary>
        public bool IsHost
        {
            get { return core.Host != null && core.Host.Handle == this; }
        }

        /// <summary>
        /// True after this handle's own Dispose (not when the session was ended by others).
        /// </summary>
        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// Lobby, Playing, or Ended once the session is over for this handle.
        /// </summary>
        public NetworkSessionState SessionState
        {
            get { return isDisposed ? NetworkSessionState.Ended : core.State; }
        }

        /// <summary>
        /// Whether the host role passes to another gamer when the host leaves; otherwise the session ends.
        /// </summary>
        public bool AllowHostMigration
        {
            get { return core.AllowHostMigration; }
            set { core.AllowHostMigration = value; }
        }

        /// <summary>
        /// Whether Find lists and Join accepts the session while it is Playing; invites can always join.
        /// </summary>
        public bool AllowJoinInProgress
        {
            get { return core.AllowJoinInProgress; }
            set { core.AllowJoinInProgress = value; }
        }

        /// <summary>
        /// Slots kept for invited gamers: Find and Join cannot use them, JoinInvited can.
        /// </summary>
        public int PrivateGamerSlots
        {
            get { return core.PrivateGamerSlots; }
            set
            {
                if (value < 0 || value > core.MaxGamers)
                    throw new ArgumentOutOfRangeException("value");
                core.PrivateGamerSlots = value;
            }
        }

        /// <summary>
        /// The gamer with this id, or null when no such gamer is in the session.
        /// </summary>
        public NetworkGamer FindGamerById(byte gamerId)
        {
            return allGamers.Find(g => g.Id == gamerId);
        }

        /// <summary>
        /// Moves the session from Lobby to Playing. Only the host may.
        /// </summary>
        public void StartGame()
        {
            CheckHostIn(NetworkSessionState.Lobby);
            core.State = NetworkSessionState.Playing;
        }

        /// <summary>
        /// Moves the session from Playing back to Lobby. Only the host may.
        /// </summary>
        public void EndGame()
        {
            CheckHostIn(NetworkSessionState.Playing);
            core.State = NetworkSessionState.Lobby;
        }

        private void CheckHostIn(NetworkSessionState state)
        {
            CheckNotDisposed();
            if (!IsHost)
                throw new InvalidOperationException("Only the host can change the session state.");
            if (core.State != state)
                throw new InvalidOperationException("The session is not in the " + state + " state.");
        }

        #endregion

        #region Updating and leaving

        /// <summary>
        /// Raises GamerJoined and GamerLeft for what happened since the last Update.
        /// </summary>
        public void Update()
        {
            CheckNotDisposed();

            while (pendingEvents.Count > 0)
            {
                EventArgs e = pendingEvents.Dequeue();
                GamerJoinedEventArgs joined = e as GamerJoinedEventArgs;
                if (joined != null)
                {
                    if (GamerJoined != null)
                        GamerJoined(this, joined);
                }
                else if (GamerLeft != null)
                {
                    GamerLeft(this, (GamerLeftEventArgs)e);
                }
            }
        }

        /// <summary>
        /// Leaves the session: this handle's gamers leave and the handle is disposed.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            isDisposed = true;
            pendingEvents.Clear();
            core.Leave(this);
            foreach (LocalNetworkGamer gamer in localGamers)
                gamer.ClearPackets();
            allGamers.Clear();
            localGamers.Clear();
            remoteGamers.Clear();
            liveHandles.Remove(this);
        }

        #endregion

        #region Shared session callbacks

        internal SharedSession Core
        {
            get { return core; }
        }

        internal void CheckNotDisposed()
        {
            if (isDisposed)
                throw new ObjectDisposedException("NetworkSession");
        }

        /// <summary>
        /// Makes this handle's object for a gamer who is now in the session.
        /// </summary>
        internal void AddGamer(SessionMember member, bool raiseJoined)
        {
            NetworkGamer gamer;
            if (member.Handle == this)
            {
                LocalNetworkGamer local = new LocalNetworkGamer(member, this);
                member.LocalGamer = local;
                localGamers.Add(local);
                gamer = local;
            }
            else
            {
                gamer = new NetworkGamer(member, this);
                remoteGamers.Add(gamer);
            }

            views[member] = gamer;
            allGamers.Add(gamer);
            if (raiseJoined)
                pendingEvents.Enqueue(new GamerJoinedEventArgs(gamer));
        }

        /// <summary>
        /// Takes a gamer who left out of this handle's collections.
        /// </summary>
        internal void RemoveGamer(SessionMember member)
        {
            NetworkGamer gamer;
            if (!views.TryGetValue(member, out gamer) || !allGamers.Remove(gamer))
                return;

            LocalNetworkGamer local = gamer as LocalNetworkGamer;
            if (local != null)
                localGamers.Remove(local);
            else
                remoteGamers.Remove(gamer);

            pendingEvents.Enqueue(new GamerLeftEventArgs(gamer));
        }

        /// <summary>
        /// This handle's object for a gamer, also after the gamer left.
        /// </summary>
        internal NetworkGamer ViewOf(SessionMember member)
        {
            return views[member];
        }

        #endregion
    }
}
