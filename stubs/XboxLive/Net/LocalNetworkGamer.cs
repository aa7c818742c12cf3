// Stand-in for XNA's Microsoft.Xna.Framework.Net.LocalNetworkGamer: in-process, no Xbox Live.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A gamer of this handle's machine: sends packets and has its own queue of received ones.
    /// </summary>
    public class LocalNetworkGamer : NetworkGamer
    {
        private readonly Queue<QueuedPacket> packets = new Queue<QueuedPacket>();

        internal LocalNetworkGamer(SessionMember member, NetworkSession session)
            : base(member, session)
        {
        }

        /// <summary>
        /// The signed-in gamer behind this network gamer.
        /// </summary>
        public SignedInGamer SignedInGamer
        {
            get { return Member.Gamer; }
        }

        /// <summary>
        /// True when a packet is waiting to be received.
        /// </summary>
        public bool IsDataAvailable
        {
            get { return packets.Count > 0; }
        }

        /// <summary>
        /// Takes the next packet into the reader (rewound to 0) and returns its size in bytes.
        /// The sender is given as this handle's object for that gamer.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (packets.Count == 0)
                throw new InvalidOperationException("No packet is waiting; check IsDataAvailable first.");

            QueuedPacket packet = packets.Dequeue();
            data.Fill(packet.Data);
            sender = Session.ViewOf(packet.Sender);
            return packet.Data.Length;
        }

        /// <summary>
        /// Sends the writer's content to every gamer in the session, this one included, and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            Send(data, null);
        }

        /// <summary>
        /// Sends the writer's content to one gamer only and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            if (recipient == null)
                throw new ArgumentNullException("recipient");
            Send(data, recipient);
        }

        /// <summary>
        /// Voice is not simulated; this does nothing.
        /// </summary>
        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable)
        {
        }

        internal void ClearPackets()
        {
            packets.Clear();
        }

        private void Send(PacketWriter data, NetworkGamer recipient)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            Session.CheckNotDisposed();

            byte[] bytes = data.TakeData();
            List<SessionMember> members = Session.Core.Members;

            // after the session ended for this gamer there is nobody left to send to
            if (!members.Contains(Member))
                return;

            QueuedPacket packet = new QueuedPacket(bytes, Member);
            if (recipient == null)
            {
                foreach (SessionMember member in members)
                    member.LocalGamer.packets.Enqueue(packet);
            }
            else if (members.Contains(recipient.Member))
            {
                recipient.Member.LocalGamer.packets.Enqueue(packet);
            }
        }
    }
}
