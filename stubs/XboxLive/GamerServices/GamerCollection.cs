// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.GamerCollection<T>: in-process, no Xbox Live.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A read-only list of gamers (Count, index, foreach).
    /// </summary>
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }
}
