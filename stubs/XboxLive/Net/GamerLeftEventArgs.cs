// Stand-in for XNA's Microsoft.Xna.Framework.Net.GamerLeftEventArgs: in-process, no Xbox Live.
using System;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Arguments of NetworkSession.GamerLeft.
    /// </summary>
    public class GamerLeftEventArgs : EventArgs
    {
        private readonly NetworkGamer gamer;

        public GamerLeftEventArgs(NetworkGamer gamer)
        {
            this.gamer = gamer;
        }

        /// <summary>
        /// The gamer who left, as seen by the session handle raising the event.
        /// </summary>
        public NetworkGamer Gamer
        {
            get { return gamer; }
        }
    }
}
