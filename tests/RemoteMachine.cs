using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace BrariRa.Go.Tests
{
    /// <summary>
    /// The other machine of an online game: its own gamer, driven through the Xbox Live stand-in,
    /// speaking the game's packet formats. Use it on the game's thread.
    /// </summary>
    public class RemoteMachine
    {
        public readonly SignedInGamer Gamer;
        public NetworkSession Session;
        public readonly List<byte[]> Received = new List<byte[]>();

        private readonly PacketWriter writer = new PacketWriter();
        private readonly PacketReader reader = new PacketReader();

        public RemoteMachine(string gamertag)
        {
            Gamer = SignedInGamer.SignIn(gamertag);
        }

        /// <summary>
        /// Updates the session and keeps the packets the game sent.
        /// </summary>
        public void Update()
        {
            Session.Update();
            // The remote has a single gamer, always the first local one.
            LocalNetworkGamer self = Session.LocalGamers[0];
            while (self.IsDataAvailable)
            {
                NetworkGamer sender;
                self.ReceiveData(reader, out sender);
                // Broadcasts reach the sender too, so only the game's packets are kept.
                if (!sender.IsLocal)
                {
                    // Keeps the whole packet, so that Actions() can read it from offset 0.
                    Received.Add(reader.ReadBytes(reader.Length));
                }
            }
        }

        /// <summary>
        /// Sends a packet to one gamer, or to all when the recipient is null.
        /// </summary>
        public void Send(NetworkGamer recipient, Action<PacketWriter> write)
        {
            write(writer);
            if (recipient == null)
            {
                // ReliableInOrder keeps menu moves ahead of the select that follows them.
                Session.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder);
            }
            else
            {
                Session.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder, recipient);
            }
        }

        /// <summary>
        /// Sends an action in GoNetwork's format: type, letter, number, whether White acts.
        /// </summary>
        public void SendAction(ActionType type, int letter = 1, int number = 1)
        {
            Send(null, w =>
            {
                // 13 bytes: three 4-byte ints, then a 1-byte flag, matching the offsets Actions()
                // reads.
                w.Write((int)type);
                w.Write(letter);
                w.Write(number);
                // The remote always acts as White.
                w.Write(true);
            });
        }

        /// <summary>
        /// The actions received so far, in GoNetwork's format.
        /// </summary>
        public List<NetworkAction> Actions()
        {
            List<NetworkAction> actions = new List<NetworkAction>();
            foreach (byte[] packet in Received)
            {
                NetworkAction action = new NetworkAction();
                // Offsets 0, 4, 8 and 12 follow the layout SendAction writes.
                action.type = (ActionType)BitConverter.ToInt32(packet, 0);
                action.location = new BoardLocation(BitConverter.ToInt32(packet, 4), BitConverter.ToInt32(packet, 8));
                // Any nonzero flag byte means White.
                action.color = packet[12] != 0 ? StoneColor.White : StoneColor.Black;
                actions.Add(action);
            }
            return actions;
        }
    }
}
