// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkSessionProperties: in-process, no Xbox Live.
using System;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Eight optional integers describing a session, used to create sessions and to filter Find.
    /// </summary>
    public class NetworkSessionProperties
    {
        private readonly int?[] values = new int?[8];

        /// <summary>
        /// Gets or sets the value of a slot; null means unset.
        /// </summary>
        public int? this[int index]
        {
            get
            {
                CheckIndex(index);
                return values[index];
            }
            set
            {
                CheckIndex(index);
                values[index] = value;
            }
        }

        private void CheckIndex(int index)
        {
            if (index < 0 || index >= values.Length)
                throw new ArgumentOutOfRangeException("index");
        }

        /// <summary>
        /// A copy, so later changes to the caller's object do not reach the session.
        /// </summary>
        internal NetworkSessionProperties Clone()
        {
            NetworkSessionProperties copy = new NetworkSessionProperties();
            Array.Copy(values, copy.values, values.Length);
            return copy;
        }

        /// <summary>
        /// True when every set slot of the filter has the same value here. A null filter matches all.
        /// </summary>
        internal bool Matches(NetworkSessionProperties filter)
        {
            if (filter == null)
                return true;

            for (int i = 0; i < values.Length; i++)
            {
                if (filter.values[i].HasValue && values[i] != filter.values[i])
                    return false;
            }
            return true;
        }
    }
}
