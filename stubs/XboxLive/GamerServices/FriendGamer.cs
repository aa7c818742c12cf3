// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.FriendGamer: in-process, no Xbox Live.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A friend of a signed-in gamer.
    /// </summary>
    public class FriendGamer : Gamer
    {
        private readonly SignedInGamer friend;
        private readonly SignedInGamer owner;

        internal FriendGamer(SignedInGamer friend, SignedInGamer owner)
        {
            this.friend = friend;
            this.owner = owner;
        }

        /// <summary>
        /// True when the owner's last game invite went to this friend.
        /// </summary>
        public bool InviteSentTo
        {
            get { return owner.InvitesSent.Contains(friend); }
        }

        internal override SignedInGamer Identity
        {
            get { return friend; }
        }
    }
}
