// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.FriendCollection: in-process, no Xbox Live.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A gamer's friends, as returned by SignedInGamer.GetFriends.
    /// </summary>
    public class FriendCollection : GamerCollection<FriendGamer>
    {
        internal FriendCollection(IList<FriendGamer> friends)
            : base(friends)
        {
        }
    }
}
