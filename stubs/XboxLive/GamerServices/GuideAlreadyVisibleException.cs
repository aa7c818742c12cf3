// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.GuideAlreadyVisibleException: in-process, no Xbox Live.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Thrown when the Guide is asked to show something while it is already showing a message box.
    /// </summary>
    public class GuideAlreadyVisibleException : Exception
    {
        public GuideAlreadyVisibleException(string message)
            : base(message)
        {
        }
    }
}
