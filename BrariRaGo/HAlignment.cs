namespace BrariRa.Go
{
    /// <summary>
    /// Horizontal alignment of the lines of a <see cref="TextBlock"/>.
    /// </summary>
    public enum HAlignment
    {
        /// <summary>
        /// Left is the zero value, so an unset HAlignment left-aligns.
        /// </summary>
        Left,
        Center,
        Right
    }
}
