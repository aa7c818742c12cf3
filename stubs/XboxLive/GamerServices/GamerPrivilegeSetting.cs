// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.GamerPrivilegeSetting: in-process, no Xbox Live.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Who a gamer may do something with.
    /// </summary>
    public enum GamerPrivilegeSetting
    {
        Blocked,
        Everyone,
        FriendsOnly,
    }
}
