// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkSessionType: in-process, no Xbox Live.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The kind of a network session. Find only returns sessions of the same kind.
    /// </summary>
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked,
    }
}
