// Stand-in for XNA's Microsoft.Xna.Framework.Net.InviteAcceptedEventArgs: in-process, no Xbox Live.
using System;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Arguments of NetworkSession.InviteAccepted.
    /// </summary>
    public class InviteAcceptedEventArgs : EventArgs
    {
        private readonly SignedInGamer gamer;

        public InviteAcceptedEventArgs(SignedInGamer gamer)
        {
            this.gamer = gamer;
        }

        /// <summary>
        /// The gamer of this machine who accepted the invite.
        /// </summary>
        public SignedInGamer Gamer
        {
            get { return gamer; }
        }
    }
}
