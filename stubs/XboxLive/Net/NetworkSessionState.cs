// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkSessionState: in-process, no Xbox Live.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The state of a network session.
    /// </summary>
    public enum NetworkSessionState
    {
        Lobby,
        Playing,
        Ended,
    }
}
