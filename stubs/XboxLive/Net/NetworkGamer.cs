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
        private readonly SessionMember member;
        private readonly NetworkSession session;

        internal NetworkGamer(SessionMember member, NetworkSession session)
        {
            this.member = member;
            this.session = session;
        }

        /// <summary>
        /// The gamer's id, unique in the session and the same on every machine.
        /// </summary>
        public byte Id
        {
            get { return member.Id; }
        }

        /// <summary>
        /// True when the gamer belongs to the machine of this handle.
        /// </summary>
        public bool IsLocal
        {
            get { return member.Handle == session; }
        }

        /// <summary>
        /// True when the gamer hosts the session.
        /// </summary>
        public bool IsHost
        {
            get { return session.Core.Host == member; }
        }

        internal SessionMember Member
        {
            get { return member; }
        }

        internal NetworkSession Session
        {
            get { return session; }
        }

        internal override SignedInGamer Identity
        {
            get { return member.Gamer; }
        }
    }
}
