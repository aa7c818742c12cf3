// Stand-in for XNA's Microsoft.Xna.Framework.Net.SendDataOptions: in-process, no Xbox Live.
using System;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Delivery options for a packet. In process every packet arrives, in order, so these are ignored.
    /// </summary>
    [Flags]
    public enum SendDataOptions
    {
        None = 0,
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = Reliable | InOrder,
        Chat = 4,
    }
}
