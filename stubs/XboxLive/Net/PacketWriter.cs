// Stand-in for XNA's Microsoft.Xna.Framework.Net.PacketWriter: in-process, no Xbox Live.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Builds a packet to send. LocalNetworkGamer.SendData takes its content and leaves it empty for reuse.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : this(0)
        {
        }

        public PacketWriter(int capacity)
            : base(new MemoryStream(capacity))
        {
        }

        /// <summary>
        /// The number of bytes written so far.
        /// </summary>
        public int Length
        {
            get { return (int)BaseStream.Length; }
        }

        /// <summary>
        /// The write position.
        /// </summary>
        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        /// <summary>
        /// Returns the bytes written and empties the writer.
        /// </summary>
        internal byte[] TakeData()
        {
            Flush();
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            stream.Position = 0;
            return data;
        }
    }
}
