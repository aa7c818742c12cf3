// Stand-in for XNA's Microsoft.Xna.Framework.Net.AvailableNetworkSession: in-process, no Xbox Live.
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A session found by NetworkSession.Find, ready to pass to NetworkSession.Join.
    /// </summary>
    public class AvailableNetworkSession
    {
        private readonly SharedSession session;
        private readonly List<SignedInGamer> localGamers;

        internal AvailableNetworkSession(SharedSession session, List<SignedInGamer> localGamers)
        {
            this.session = session;
            this.localGamers = localGamers;
        }

        internal SharedSession Session
        {
            get { return session; }
        }

        /// <summary>
        /// The gamers Find was called for; they are the ones who join.
        /// </summary>
        internal List<SignedInGamer> LocalGamers
        {
            get { return localGamers; }
        }
    }
}
