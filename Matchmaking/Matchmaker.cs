/*
 * Finds a two-player match through a shared lobby session: a player who finds no lobby creates one
 * and becomes the superpeer, while others join it and broadcast their match data so each side
 * lists the rest as peers. After GetMatch, Update must run every frame; it pumps both sessions,
 * drains incoming packets, then runs the handler for the current state. Only the superpeer turns
 * an accepted invite into a match, telling the accepter to host a game session tagged with a
 * random key and the inviter to find and join it. Matching fills the shared MatchProgress, fires
 * the callback and returns to Idle.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace BrariRa.Matchmaking
{
    public delegate void MatchFoundCallback(NetworkSession session);

    public delegate void InviteCallback(Peer inviter);

    public delegate void PeerCallback(Peer peer, int index);

    public class Matchmaker
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so all matchmaking state lives here.
        /// </summary>
        public static readonly Matchmaker Instance = new Matchmaker();

        /// <summary>
        /// Raised on the invited side when an InviteGamer packet arrives, with the sender's Peer;
        /// the game then calls AcceptInvite or DeclineInvite.
        /// </summary>
        public InviteCallback InvitedToGameCallback;
        public InviteCallback InviteDeclinedCallback;
        /// <summary>
        /// These receive the peer and its position in the list from GetPeers: on join that is the
        /// last slot, on leave the slot it held before removal, after which later peers shift down
        /// by one.
        /// </summary>
        public PeerCallback PeerJoinedCallback;
        public PeerCallback PeerLeftCallback;

        private Random random;

        // state tracking for the matchmaking session
        private enum MatchmakingState
        {
            Idle,
            LookingForSuperpeer,
            JoinedSuperpeer,
            IsSuperpeer,
            Hosting,
            Joining,
        }

        /// <summary>
        /// Set by GetMatch and the state handlers; Idle makes Update return at once.
        /// </summary>
        private MatchmakingState currentState;
        /// <summary>
        /// Lobby session whose property 0 is 1; it lives until a host or join command arrives.
        /// </summary>
        private NetworkSession matchingSession;
        private NetworkSession gameSession;
        private PacketReader packetReader;
        private PacketWriter packetWriter;
        /// <summary>
        /// Random key from the superpeer; the host writes it into property 1 of its game session
        /// and the joiner searches for that value.
        /// </summary>
        private int sessionKey;
        
        private Func<int[], int[], float> matchDistance; // fitness test used for comparing each peer's data
        /// <summary>
        /// Two views of the same peers: lookup by gamer for packets and events, and a list whose
        /// order gives the indexes passed to the callbacks. Entries are added only in ReadDataDump
        /// and cleared when a lobby is entered.
        /// </summary>
        private Dictionary<Gamer, Peer> peers;
        private List<Peer> peerList;
        private int[] matchData; // unique indicies representing each player's data

        // data about matchmaking session
        private MatchProgress currentGetMatchProgress;
        private MatchFoundCallback matchFoundCallback;

        /// <summary>
        /// Null until a lobby session is created or joined; the packet loop in Update and every
        /// send go through it.
        /// </summary>
        private LocalNetworkGamer localGamer;
        /// <summary>
        /// Holds only the gamer passed to GetMatch; used when creating and finding sessions.
        /// </summary>
        private SignedInGamer[] localGamers; // localgamers used to actually create a match

        private Matchmaker()
        {
            currentState = MatchmakingState.Idle;
            
            packetReader = new PacketReader();
            packetWriter = new PacketWriter();
            peers = new Dictionary<Gamer, Peer>();
            peerList = new List<Peer>();

            random = new Random();
        }

        /// <summary>
        /// Pumps the sessions before reading so that packets and GamerJoined or GamerLeft events
        /// from this frame are delivered; each packet starts with a PacketHeader byte that selects
        /// its reader. The state handler runs after the packets, so a command that switches state,
        /// such as HostCommand moving to Hosting, takes effect in the same call.
        /// </summary>
        public void Update()
        {
            if (currentState == MatchmakingState.Idle)
                return;

            if (matchingSession != null && !matchingSession.IsDisposed)
                matchingSession.Update();

            if (gameSession != null && !gameSession.IsDisposed)
                gameSession.Update();

            // Reads until no packets are queued, and stops early once a host or join command has
            // disposed the lobby.
            while(matchingSession != null && !matchingSession.IsDisposed && localGamer != null && localGamer.IsDataAvailable)
            {
                // handle packet receiving
                NetworkGamer sender;
                localGamer.ReceiveData(packetReader, out sender);

                PacketHeader packetType = (PacketHeader)packetReader.ReadByte();

                switch (packetType)
                {
                    case PacketHeader.DataDump:
                        ReadDataDump(sender);
                        break;
                    case PacketHeader.HostCommand:
                        ReadHostCommand();
                        break;
                    case PacketHeader.JoinCommand:
                        ReadJoinCommand();
                        break;
                    case PacketHeader.ConfirmInvite:
                        ReadConfirmInviteCommand(sender);
                        break;
                    case PacketHeader.InviteGamer:
                        if (InvitedToGameCallback != null)
                            InvitedToGameCallback(peers[sender]);
                        break;
                    case PacketHeader.DeclineInvite:
                        if (InviteDeclinedCallback != null)
                            InviteDeclinedCallback(peers[sender]);
                        break;
                }
            }

            switch (currentState)
            {
                case MatchmakingState.LookingForSuperpeer:
                    LookingForSuperpeerUpdate();
                    break;
                case MatchmakingState.JoinedSuperpeer:
                    JoinedSuperpeerUpdate();
                    break;
                case MatchmakingState.IsSuperpeer:
                    IsSuperpeerUpdate();
                    break;
                case MatchmakingState.Joining:
                    JoiningUpdate();
                    break;
                case MatchmakingState.Hosting:
                    HostingUpdate();
                    break;
            }
        }

        // accept a peer who has sent us a match invite
        public void AcceptInvite(Peer inviteToAccept)
        {
            // No recipient is given, so this goes to every gamer in the lobby; only the one in the
            // IsSuperpeer state acts on it, and the id tells it who made the invite.
            packetWriter.Write((byte)PacketHeader.ConfirmInvite);
            packetWriter.Write(inviteToAccept.Id);
            localGamer.SendData(packetWriter, SendDataOptions.ReliableInOrder);
        }

        // read a peer's acceptance notice and send players that match invitation
        private void ReadConfirmInviteCommand(NetworkGamer sender)
        {
            // The sender of this packet is the accepting gamer and the byte names the inviter;
            // nothing happens if the inviter has left or this gamer is not the superpeer.
            byte inviterId = packetReader.ReadByte();

            NetworkGamer inviter = matchingSession.FindGamerById(inviterId);

            if (inviter == null || currentState != MatchmakingState.IsSuperpeer)
                return;

            // The accepter hosts and the inviter joins.
            MakeMatch(sender, inviter);
        }

        private void MakeMatch(NetworkGamer sender, NetworkGamer other)
        {
            // random.Next() gives 0 up to int.MaxValue - 1 and the coin flip picks its sign, e.g.
            // 12345 with Next(2) = 1 becomes -12345; the same key goes to both gamers.
            int matchKey = random.Next() * (random.Next(2) == 0 ? 1 : -1);
            packetWriter.Write((byte)PacketHeader.HostCommand);
            packetWriter.Write(matchKey);
            localGamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, sender);

            // The writer is reused for the second packet, which relies on SendData emptying it
            // after each send.
            packetWriter.Write((byte)PacketHeader.JoinCommand);
            packetWriter.Write(matchKey);
            localGamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, other);
        }

        private void ReadJoinCommand()
        {
            // JoiningUpdate uses this key as its search filter.
            sessionKey = packetReader.ReadInt32();

            // dont need matchingsession anymore
            matchingSession.Dispose();
            matchingSession.GamerJoined -= session_GamerJoined;
            matchingSession.GamerLeft -= session_GamerLeft;

            // JoiningUpdate then polls for the host's session on each Update.
            currentState = MatchmakingState.Joining;
        }

        private void ReadHostCommand()
        {
            sessionKey = packetReader.ReadInt32();

            // dont need matchingsession anymore
            matchingSession.Dispose();
            matchingSession.GamerJoined -= session_GamerJoined;
            matchingSession.GamerLeft -= session_GamerLeft;

            NetworkSessionProperties properties = new NetworkSessionProperties();
            // Property 1 carries the key the joining gamer filters on; property 0 is left unset,
            // unlike the lobby's.
            properties[1] = sessionKey;

            // At most 2 gamers and no private slots, so the first remote gamer to join completes
            // the match.
            gameSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, localGamers, 2, 0, properties);
            gameSession.GamerJoined += hostingSession_GamerJoined; // the moment we have enough players, we're done
            currentState = MatchmakingState.Hosting;
        }

        // read data packet from the supplied peer and informat hte state manager of changes
        private void ReadDataDump(NetworkGamer gamer)
        {
            // Layout written by DumpLocalGamerData: an Int32 count, then that many Int32 values. A
            // packet with header byte, count 3 and three ints is 17 bytes; after the count the
            // position is 5, leaving 12 bytes, so counts 0 to 3 pass and anything else drops the
            // packet.
            int count = packetReader.ReadInt32();

            // the count must match the ints actually present in this packet
            if (count < 0 || count > (packetReader.Length - packetReader.Position) / sizeof(int))
                return;

            int[] dataToUse = new int[count];

            for (int i = 0; i < dataToUse.Length; i++)
                dataToUse[i] = packetReader.ReadInt32();

            // discard our own data, saves some time later in the vector distance function
            if (gamer == localGamer)
                return;

            // A gamer's data is stored only the first time; later dumps from the same gamer are
            // read and ignored, so a peer's MatchData never changes.
            if (!peers.ContainsKey(gamer))
            {
                Peer peer = new Peer(gamer, gamer.Id, dataToUse);
                peerList.Add(peer);
                peers.Add(gamer, peer);

                // The new peer is at the end of the list, so this index is peerList.Count - 1.
                int index = peerList.IndexOf(peer);
                if (PeerJoinedCallback != null)
                    PeerJoinedCallback(peer, index);
            }
        }

        // update function if we are waiting to find a superpeer to join
        public void LookingForSuperpeerUpdate()
        {
            // this filter denotes a superpeer is present, type 1
            NetworkSessionProperties filter = new NetworkSessionProperties();
            // Property 0 set to 1 marks a lobby; the same object serves as the search filter and,
            // when no lobby exists, as the properties of the created one.
            filter[0] = 1;

            AvailableNetworkSessionCollection sessions = NetworkSession.Find(NetworkSessionType.PlayerMatch, localGamers, filter);
            
            // no superpeers found, create one and become the superpeer
            if (sessions.Count == 0)
            {
                // Up to 31 gamers, none private; creating puts this gamer straight into the
                // superpeer role with an empty peer list.
                matchingSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, localGamers, 31, 0, filter);
                currentState = MatchmakingState.IsSuperpeer;
                currentGetMatchProgress.Status = MatchStatus.Waiting;

                // by default, no host migration, but thats cool here because we are only transferring a little data
                // thats anti climactic, so turn host migration on for the match session intead
                matchingSession.AllowHostMigration = true;

                // localGamers holds a single gamer, so index 0 is it.
                localGamer = matchingSession.LocalGamers[0];

                // Peers from any earlier lobby are dropped before this one's gamers report in.
                peers.Clear();
                peerList.Clear();

                matchingSession.GamerJoined += session_GamerJoined;
                matchingSession.GamerLeft += session_GamerLeft;
            }
            // found a superpeer, join it
            else
            {
                // If joining throws NetworkException the state stays LookingForSuperpeer, so the
                // next Update searches again.
                try
                {
                    // attempt to join the session
                    matchingSession = NetworkSession.Join(sessions[0]);
                    currentState = MatchmakingState.JoinedSuperpeer;
                    currentGetMatchProgress.Status = MatchStatus.Waiting;

                    // The data dump below is broadcast before the join handlers are attached, so
                    // gamers already in the lobby learn of this gamer from it and answer through
                    // their own GamerJoined handlers with their data.
                    localGamer = matchingSession.LocalGamers[0];

                    peers.Clear();
                    peerList.Clear();

                    // send our data pack
                    DumpLocalGamerData();

                    matchingSession.GamerJoined += session_GamerJoined;
                    matchingSession.GamerLeft += session_GamerLeft;
                }
                catch (NetworkException)
                {
                }
            }
        }

        // idle calback for when a peer leaves the wait lobby
        private void session_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            // Gamers that never sent a data dump have no Peer and are ignored.
            if (peers.ContainsKey(e.Gamer))
            {
                Peer removedPeer = peers[e.Gamer];
                // The index is taken before removal so the callback receives the slot the peer
                // occupied.
                int index = peerList.IndexOf(removedPeer);

                peerList.Remove(removedPeer);
                peers.Remove(e.Gamer);

                if (PeerLeftCallback != null)
                    PeerLeftCallback(removedPeer, index);
            }
        }

        // idle callback for when a peer joins the wait lobby
        private void session_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // its me
            if (e.Gamer.IsLocal)
                return;

            // send out match data so people sort me
            DumpLocalGamerData();
        }

        /// <summary>
        /// Broadcasts to the whole lobby rather than only a newcomer, so existing peers receive it
        /// again; ReadDataDump ignores repeats.
        /// </summary>
        private void DumpLocalGamerData()
        {
            packetWriter.Write((byte)PacketHeader.DataDump);
            packetWriter.Write(matchData.Length);
            for (int i = 0; i < matchData.Length; i++)
                packetWriter.Write(matchData[i]);

            localGamer.SendData(packetWriter, SendDataOptions.ReliableInOrder);
        }

        // update function when we are waiting for the superpeer to make our match
        public void JoinedSuperpeerUpdate()
        {
            // This handler and IsSuperpeerUpdate switch between the two lobby roles as host
            // migration changes which gamer is host; a missing or disposed lobby sends the search
            // back to the start.
            if (matchingSession == null || matchingSession.IsDisposed)
            {
                // we lost connection with the superpeer
                currentState = MatchmakingState.LookingForSuperpeer;
                currentGetMatchProgress.Status = MatchStatus.LookingForLobby;
            }
            // superpeer became host
            else if (matchingSession.IsHost)
            {
                // After host migration this gamer is the new host and takes over making matches.
                currentState = MatchmakingState.IsSuperpeer;
                currentGetMatchProgress.Status = MatchStatus.Waiting;
            }
        }

        // current state if we are the superpeer
        public void IsSuperpeerUpdate()
        {
            // if no session exists, or if we are not the host
            // this assumes the SuperPeer is always the host
            if (matchingSession == null || matchingSession.IsDisposed)
            {
                // The next Update searches again and may create a fresh lobby.
                currentState = MatchmakingState.LookingForSuperpeer;
                currentGetMatchProgress.Status = MatchStatus.LookingForLobby;
            }
            else if (!matchingSession.IsHost)
            {
                // we are no longer the superpeer, so allow other peers to come forward
                currentState = MatchmakingState.JoinedSuperpeer;
                currentGetMatchProgress.Status = MatchStatus.Waiting;
            }
        }


        // wait for match to fill up to begin the game
        public void HostingUpdate()
        {

        }

        /// <summary>
        /// Attached only in ReadHostCommand; the first remote gamer fills the two-gamer session and
        /// ends matchmaking. The handler detaches itself so later joins do not fire the callback
        /// again.
        /// </summary>
        private void hostingSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // ignore if its us
            if (e.Gamer.IsLocal)
                return;

            // ready to continue matchmaking process
            gameSession.GamerJoined -= hostingSession_GamerJoined;

            currentGetMatchProgress.Session = gameSession;
            currentGetMatchProgress.Status = MatchStatus.Matched;
            matchFoundCallback(gameSession);
            currentState = MatchmakingState.Idle;
        }

        public void JoiningUpdate()
        {
            // this filter denotes that we're interested in a match for the supplied key
            NetworkSessionProperties filter = new NetworkSessionProperties();
            // Only sessions whose property 1 equals the key from the JoinCommand are returned,
            // which is the property the host's game session sets.
            filter[1] = sessionKey;

            // An empty result leaves the state as Joining, so the search repeats on the next
            // Update.
            AvailableNetworkSessionCollection sessions = NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, filter);

            // host has probably told us our assignment by now
            if (sessions.Count > 0)
            {
                // A failed join also leaves the state as Joining, so it is retried on the next
                // Update.
                try
                {
                    gameSession = NetworkSession.Join(sessions[0]);

                    currentGetMatchProgress.Session = gameSession;
                    currentGetMatchProgress.Status = MatchStatus.Matched;
                    matchFoundCallback(gameSession);
                    currentState = MatchmakingState.Idle;
                }
                catch (NetworkException)
                {
                }
            }

        }

        /// <summary>
        /// Only records the inputs and sets the state; the lobby search happens in later Update
        /// calls. The returned MatchProgress is the same object the state handlers update, so the
        /// caller can poll its Status and, once Matched, its Session. Calling it again replaces the
        /// progress object and the callback.
        /// </summary>
        public MatchProgress GetMatch(Func<int[], int[], float> matchDistance, int[] matchData, SignedInGamer gamer, MatchFoundCallback matchFoundCallback)
        {
            currentState = MatchmakingState.LookingForSuperpeer;
            this.matchFoundCallback = matchFoundCallback;
            this.matchData = matchData;
            this.matchDistance = matchDistance;
            localGamer = null;
            localGamers = new SignedInGamer[] { gamer };
            
            currentGetMatchProgress = new MatchProgress
            {
                Session = null,
                Status = MatchStatus.LookingForLobby
            };

            return currentGetMatchProgress;
        }

        /// <summary>
        /// Returns the internal list itself, which changes as peers join and leave.
        /// </summary>
        public List<Peer> GetPeers() { return peerList; }
        public bool IsPeerPresent(Peer peer) { return peers.ContainsValue(peer); }

        /// <summary>
        /// Does nothing outside the two lobby roles or if the peer has left the lobby. The packet
        /// is a header only and goes to that gamer alone, whose Update raises
        /// InvitedToGameCallback.
        /// </summary>
        public void InviteGamer(Peer peer)
        {
            if (currentState != MatchmakingState.IsSuperpeer && currentState != MatchmakingState.JoinedSuperpeer)
                return;

            NetworkGamer receiver = matchingSession.FindGamerById(peer.Id);

            if (receiver == null)
                return;

            packetWriter.Write((byte)PacketHeader.InviteGamer);
            localGamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, receiver);
        }

        /// <summary>
        /// Same checks as InviteGamer; the receiving gamer's Update raises InviteDeclinedCallback.
        /// </summary>
        public void DeclineInvite(Peer peer)
        {
            if (currentState != MatchmakingState.IsSuperpeer && currentState != MatchmakingState.JoinedSuperpeer)
                return;

            NetworkGamer receiver = matchingSession.FindGamerById(peer.Id);

            if (receiver == null)
                return;

            packetWriter.Write((byte)PacketHeader.DeclineInvite);
            localGamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, receiver);
        }

        /// <summary>
        /// Sent as the first byte of every lobby packet; the numeric values are the wire format, so
        /// reordering members changes what other players' Update reads.
        /// </summary>
        private enum PacketHeader : byte
        {
            DataDump,
            JoinCommand,
            HostCommand,
            InviteGamer,
            ConfirmInvite,
            DeclineInvite,
        };

        /// <summary>
        /// Leaves the lobby and stops the search: the caller's MatchProgress shows UserCancelled
        /// and Update does nothing further. The game session is not touched here; KillAllSessions
        /// disposes both sessions.
        /// </summary>
        public void Dispose()
        {
            if (matchingSession != null && !matchingSession.IsDisposed)
                matchingSession.Dispose();

            peers.Clear();
            peerList.Clear();

            if (matchingSession != null)
            {
                matchingSession.GamerJoined -= session_GamerJoined;
                matchingSession.GamerLeft -= session_GamerLeft;
            }
            currentState = MatchmakingState.Idle;
            if (currentGetMatchProgress != null)
                currentGetMatchProgress.Status = MatchStatus.UserCancelled;
        }

        /// <summary>
        /// Disposes whichever sessions are open without changing the state or the peer lists.
        /// </summary>
        public void KillAllSessions()
        {
            if (matchingSession != null && !matchingSession.IsDisposed)
                matchingSession.Dispose();

            if (gameSession != null && !gameSession.IsDisposed)
                gameSession.Dispose();
        }
    }
}
