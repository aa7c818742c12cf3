// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.GamerPrivileges: in-process, no Xbox Live.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// What a signed-in gamer may do. In the stand-in everything is allowed.
    /// </summary>
    public class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool AllowOnlineSessions
        {
            get { return true; }
        }

        /// <summary>
        /// Always Everyone.
        /// </summary>
        public GamerPrivilegeSetting AllowCommunication
        {
            get { return GamerPrivilegeSetting.Everyone; }
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }
}
