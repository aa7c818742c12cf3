/*
 * Wraps one XNA NetworkSession as a single shared instance for a two-player Go match. It hosts,
 * finds or joins sessions and hooks the gamer join and leave events, re-raising them as its own
 * events. Local moves go out through LocalPlayerActionPerformed and SendAction as four fields, and
 * GetAction reads them back in the same order on the other side. Update must be called regularly
 * so the session pumps its traffic.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.Go
{
    public class GoNetwork
    {
        public event EventHandler SomeoneJoined;

        public event EventHandler SomeoneLeft;

        private NetworkSession session;
        public NetworkSession Session
        {
            get { return session; }
            // Assigning a session adopts it and hooks its events through SessionJoined; assigning
            // null tears everything down through Dispose.
            set 
            {
                if (value != null)
                {
                    session = value;
                    SessionJoined();
                }
                else
                    Dispose();
            }
        }

        /// <summary>
        /// Shared NoAction result that GetAction returns whenever nothing from the opponent is
        /// waiting; the constructor sets its type once.
        /// </summary>
        private static NetworkAction noAction = new NetworkAction();
        /// <summary>
        /// Single shared instance; the constructor is private.
        /// </summary>
        public readonly static GoNetwork Instance = new GoNetwork();

        PacketReader packetReader = new PacketReader();
        PacketWriter packetWriter = new PacketWriter();

        LocalNetworkGamer self; 

        private GoNetwork()
        {
            noAction.type = ActionType.NoAction;
        }
        #region Network Hosting
        public void HostForFriend(List<SignedInGamer> localGamers)
        {
            if (session != null && !session.IsDisposed)
                throw new Exception("Attempted to host a session while already in a network session");

            // Player match with at most 2 gamers, 1 of them a private slot for an invited friend.
            session = NetworkSession.Create(NetworkSessionType.PlayerMatch, localGamers, 2, 1, null);

            // SessionJoined turns AllowJoinInProgress off for a host, so it must run before the
            // line below turns it back on for this hosted session.
            SessionJoined();
            session.PrivateGamerSlots = 1;
            session.AllowJoinInProgress = true;
        }
        #endregion

        #region Finding XBL Opponents
        public AvailableNetworkSessionCollection FindXblOpponents()
        {
            // Searches player-match sessions for one local gamer, with no property filter.
            return NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null);
        }

        #endregion

        public bool IsInSession
        {
            get { return session != null && !session.IsDisposed; }
        }
        #region Session Joining Controls
        /// <summary>
        /// Needs a session with at least one local gamer; the first becomes self, which all sends
        /// and receives go through. Voice is enabled only toward remote gamers already present when
        /// this runs.
        /// </summary>
        private void SessionJoined()
        {
            self = session.LocalGamers[0];
            
            session.GamerJoined += new EventHandler<GamerJoinedEventArgs>(DetectJoin);

            if (session.IsHost)
                session.AllowJoinInProgress = false;
            
            session.GamerLeft += new EventHandler<GamerLeftEventArgs>(DetectLeave);

            foreach (NetworkGamer gamer in session.RemoteGamers)
                self.EnableSendVoice(gamer, true);
        }
        #endregion

        #region Action Communication
        /// <summary>
        /// Gets the next action received from the opponent,
        /// or NoAction if no new action is availible
        /// </summary>
        /// <returns>The next NetworkAction</returns>
        public NetworkAction GetAction()
        {
            if (session != null && !session.IsDisposed)
            {
                // Drains queued packets, reading fields in the order SendAction writes them (type,
                // letter, number, white flag). Packets from local gamers are read and dropped, and
                // the first remote one returns at once, leaving later packets for the next call.
                while (self.IsDataAvailable)
                {
                    NetworkGamer sender;
                    self.ReceiveData(packetReader, out sender);
                    NetworkAction action = new NetworkAction();

                    action.type = (ActionType)packetReader.ReadInt32();
                    // A coordinate below 1 makes BoardLocation's setter throw here.
                    action.location.LetterCoordinate = packetReader.ReadInt32();
                    action.location.NumberCoordinate = packetReader.ReadInt32();
                    // True means White, matching SendAction.
                    action.color = packetReader.ReadBoolean()?StoneColor.White:StoneColor.Black;
                    if(!sender.IsLocal)
                        return action;
                }
            }
            return noAction;
        }

        #endregion
        #region Gamer Detecting
        /// <summary>
        /// Re-raises the session's event with this object as the sender.
        /// </summary>
        private void DetectJoin(object sender, EventArgs e)
        {
            if(SomeoneJoined!=null)
                SomeoneJoined(this,e);
        }

        private void DetectLeave(object sender, EventArgs e)
        {
            if (SomeoneLeft != null)
                SomeoneLeft(this, e);
        }
        #endregion

        public void Update()
        {
            if (session != null && !session.IsDisposed)
                session.Update();
        }
        /// <summary>
        /// Disposes the session and any session collection and drops SomeoneJoined subscribers;
        /// afterwards HasSession, IsInSession and SessionState all report no session.
        /// </summary>
        public void Dispose()
        {
            if (session != null && !session.IsDisposed)
                session.Dispose();
            if (sesCol != null && !sesCol.IsDisposed)
                sesCol.Dispose();

            session = null;
            SomeoneJoined = null;
        }

        AvailableNetworkSessionCollection sesCol;

        /// <summary>
        /// Each listed action type is forwarded with the player's current cursor location and stone
        /// color; any other type throws.
        /// </summary>
        internal void LocalPlayerActionPerformed(PlayerAction playerAction)
        {
            switch (playerAction.ActionType)
            {
                case ActionType.CursorMovement:
                    SendAction(ActionType.CursorMovement, playerAction.Player.CursorLocation, playerAction.Player.StoneColor);
                    break;
                case ActionType.StonePlacement:
                    SendAction(ActionType.StonePlacement, playerAction.Player.CursorLocation, playerAction.Player.StoneColor);
                    break;
                case ActionType.Pass:
                    SendAction(ActionType.Pass, playerAction.Player.CursorLocation, playerAction.Player.StoneColor);
                    break;
                case ActionType.ToggleDead:
                    SendAction(ActionType.ToggleDead, playerAction.Player.CursorLocation, playerAction.Player.StoneColor);
                    break;
                case ActionType.NetAcknoledge:
                    SendAction(ActionType.NetAcknoledge, playerAction.Player.CursorLocation, playerAction.Player.StoneColor);
                    break;
                case ActionType.MenuSelect:
                    SendAction(ActionType.MenuSelect, playerAction.Player.CursorLocation, playerAction.Player.StoneColor);
                    break;
                case ActionType.MenuMoveRight:
                    SendAction(ActionType.MenuMoveRight, playerAction.Player.CursorLocation, playerAction.Player.StoneColor);
                    break;
                case ActionType.MenuMoveLeft:
                    SendAction(ActionType.MenuMoveLeft, playerAction.Player.CursorLocation, playerAction.Player.StoneColor);
                    break;
                case ActionType.MenuCancel:
                    SendAction(ActionType.MenuCancel, playerAction.Player.CursorLocation, playerAction.Player.StoneColor);
                    break;
                default:
                    throw new Exception(playerAction.ActionType.ToString() + " is not an action that should be sent over the network");
            }
        }

        /// <summary>
        /// Does nothing without a live session. ReliableInOrder delivers actions so the opponent's
        /// GetAction sees them in the order they were sent.
        /// </summary>
        private void SendAction(ActionType actionType, BoardLocation boardLocation, StoneColor stoneColor)
        {
            if (session != null && !session.IsDisposed)
            {
                packetWriter.Write((int)actionType);
                packetWriter.Write(boardLocation.LetterCoordinate);
                packetWriter.Write(boardLocation.NumberCoordinate);
                packetWriter.Write(stoneColor == StoneColor.White);

                self.SendData(packetWriter, SendDataOptions.ReliableInOrder);
            }
        }

        /// <summary>
        /// Is the gamertag of the player on the remote machine
        /// </summary>
        public string RemoteGamerTag
        {
            // Requires a non-null session; returns the first non-local gamer's tag, or an empty
            // string when every gamer is local.
            get
            {
                foreach(NetworkGamer gamer in session.AllGamers)
                {
                    if(!gamer.IsLocal)
                        return gamer.Gamertag;
                }
                return "";
            }
        }

        public Texture2D RemoteGamerPicture
        {
            get
            {
                // Requires a non-null session; returns null when every gamer is local.
                foreach (NetworkGamer gamer in session.AllGamers)
                {
                    if (!gamer.IsLocal)
                        return gamer.GetProfile().GamerPicture;
                }
                return null;
            }
        }

        /// <summary>
        /// Is this network currently in a session
        /// </summary>
        /// <returns>True if there is a network session</returns>
        public bool HasSession()
        {
            return !(session == null || session.IsDisposed);
        }

        /// <summary>
        /// Any existing session is disposed before joining the invited one; the argument is the
        /// number of local gamers joining.
        /// </summary>
        internal void InviteAccepted()
        {
            if (session != null)
            {
                session.Dispose();
                session = null;
            }
            
            session = NetworkSession.JoinInvited(1);
            SessionJoined();
        }

        public void StartGame()
        {
            // Unlike SendAction, starting or ending a game with no live session throws.
            if (session == null || session.IsDisposed)
                throw new Exception("Tried to start a game with no session");
            session.StartGame();
        }

        public void EndGame()
        {
            if (session == null || session.IsDisposed)
                throw new Exception("Tried to end a game with no session");
            session.EndGame();
        }

        public NetworkSessionState SessionState
        {
            get
            {
                // A missing or disposed session reads as Ended, so callers can poll this without
                // checking for null.
                return (session==null || session.IsDisposed)?NetworkSessionState.Ended :session.SessionState;
            }
        }
    }
}
