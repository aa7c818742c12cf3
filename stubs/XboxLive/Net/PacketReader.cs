// Stand-in for XNA's Microsoft.Xna.Framework.Net.PacketReader: in-process, no Xbox Live.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Reads a received packet. LocalNetworkGamer.ReceiveData fills it and rewinds it to position 0.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        /// <summary>
        /// The size of the current packet in bytes.
        /// </summary>
        public int Length
        {
            get { return (int)BaseStream.Length; }
        }

        /// <summary>
        /// The read position within the current packet.
        /// </summary>
        public int Position
        {
            get { return (int)BaseStream.Position; }
        }

        /// <summary>
        /// Replaces the content with a packet and rewinds.
        /// </summary>
        internal void Fill(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }
}
