// Stand-in helper with no XNA counterpart: one gamer's seat in an in-process SharedSession.
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A gamer in a shared session: who, with which id, and through which machine's handle.
    /// </summary>
    internal class SessionMember
    {
        public readonly SignedInGamer Gamer;
        public readonly byte Id;
        public readonly NetworkSession Handle;
        public readonly bool InPrivateSlot;

        /// <summary>
        /// This gamer's LocalNetworkGamer in its own handle; it holds the gamer's incoming packets.
        /// </summary>
        public LocalNetworkGamer LocalGamer;

        public SessionMember(SignedInGamer gamer, byte id, NetworkSession handle, bool inPrivateSlot)
        {
            Gamer = gamer;
            Id = id;
            Handle = handle;
            InPrivateSlot = inPrivateSlot;
        }
    }
}
