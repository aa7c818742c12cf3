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
        private readonly bool isCurrentSession;

        public InviteAcceptedEventArgs(SignedInGamer gamer, bool isCurrentSession)
        {
            this.gamer = gamer;
            this.isCurrentSession = isCurrentSession;
        }

        /// <summary>
        /// The gamer of this machine who accepted the invite.
        /// </summary>
        public SignedInGamer Gamer
        {
            get { return gamer; }
        }

        /// <summary>
        /// True when this machine is already in the session of the invite.
        /// </summary>
        public bool IsCurrentSession
        {
            get { return isCurrentSession; }
        }
    }
}
