// Stand-in for XNA's Microsoft.Xna.Framework.Net.GamerJoinedEventArgs: in-process, no Xbox Live.
using System;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Arguments of NetworkSession.GamerJoined.
    /// </summary>
    public class GamerJoinedEventArgs : EventArgs
    {
        private readonly NetworkGamer gamer;

        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            this.gamer = gamer;
        }

        /// <summary>
        /// The gamer who joined, as seen by the session handle raising the event.
        /// </summary>
        public NetworkGamer Gamer
        {
            get { return gamer; }
        }
    }
}
