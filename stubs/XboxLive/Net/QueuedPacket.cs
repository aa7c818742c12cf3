// Stand-in helper with no XNA counterpart: a packet waiting in a LocalNetworkGamer's in-process queue.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The bytes of a sent packet and the gamer who sent it.
    /// </summary>
    internal class QueuedPacket
    {
        public readonly byte[] Data;
        public readonly SessionMember Sender;

        public QueuedPacket(byte[] data, SessionMember sender)
        {
            Data = data;
            Sender = sender;
        }
    }
}
