// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.GamerZone: in-process, no Xbox Live.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The play style a gamer chose for the profile.
    /// </summary>
    public enum GamerZone
    {
        Unknown,
        Recreation,
        Pro,
        Family,
        Underground,
    }
}
