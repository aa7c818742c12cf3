// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkGamer: in-process, no Xbox Live.
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A gamer in a session, as seen through one machine's session handle.
    /// The same object stands for the gamer for as long as the handle lives.
    /// </summary>
    public class NetworkGamer : Gamer
    {
        internal readonly SessionMember Member;
        internal readonly NetworkSession Session;

        internal NetworkGamer(SessionMember member, NetworkSession session)
        {
            Member = member;
            Session = session;
        }

        /// <summary>
        /// The gamer's id, unique in the session and the same on every machine.
        /// </summary>
        public byte Id
        {
            get { return Member.Id; }
        }

        /// <summary>
        /// True when the gamer belongs to the machine of this handle.
        /// </summary>
        public bool IsLocal
        {
            get { return Member.Handle == Session; }
        }

        internal override SignedInGamer Identity
        {
            get { return Member.Gamer; }
        }
    }
}
