// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.MessageBoxIcon: in-process, no Xbox Live.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The icon of a Guide message box (printed with it).
    /// </summary>
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert,
    }
}
