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
            : base(new MemoryStream())
        {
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
