namespace BrariRa.Go
{
    /// <summary>
    /// Text sizes, as parts of the screen height, that the <see cref="FontManager"/> scales fonts to.
    /// </summary>
    public enum FontScales
    {
        /// <summary>
        /// Passed to FontManager.GetScale and TextBlock layout.
        /// </summary>
        Small,
        Regular,
        Large,
        Smaller,
        HUD
    }
}
