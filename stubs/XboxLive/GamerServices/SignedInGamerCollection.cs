// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.SignedInGamerCollection: in-process, no Xbox Live.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The gamers signed in on this machine, by position or by PlayerIndex.
    /// </summary>
    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        /// <summary>
        /// The gamer signed in at the index, or null when there is none.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in Items)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }
    }
}
