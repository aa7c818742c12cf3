// Stand-in for XNA's Microsoft.Xna.Framework.Net.AvailableNetworkSessionCollection: in-process, no Xbox Live.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The sessions returned by NetworkSession.Find.
    /// </summary>
    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        private bool isDisposed;

        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }

        /// <summary>
        /// True after Dispose.
        /// </summary>
        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// Releases the search results.
        /// </summary>
        public void Dispose()
        {
            isDisposed = true;
        }
    }
}
