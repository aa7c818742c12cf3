// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkException: in-process, no Xbox Live.
using System;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Thrown when a session cannot be joined (it is full, in progress, has ended or is gone).
    /// </summary>
    public class NetworkException : Exception
    {
        public NetworkException(string message)
            : base(message)
        {
        }
    }
}
