namespace BrariRa.Go
{
    /// <summary>
    /// The uses of the fonts the <see cref="FontManager"/> holds.
    /// </summary>
    public enum FontType
    {
        /// <summary>
        /// Passed to FontManager.GetFont to pick a font.
        /// </summary>
        Title,
        Menu,
        HUD,
        Text,
        Copyright,
        TutorialBody
    }
}
