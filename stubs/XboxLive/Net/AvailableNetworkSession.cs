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
        internal readonly SharedSession Session;

        /// <summary>
        /// The gamers Find was called for; they are the ones who join.
        /// </summary>
        internal readonly List<SignedInGamer> LocalGamers;

        internal AvailableNetworkSession(SharedSession session, List<SignedInGamer> localGamers)
        {
            Session = session;
            LocalGamers = localGamers;
        }
    }
}
