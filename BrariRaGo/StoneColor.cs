namespace BrariRa.Go
{
    /// <summary>
    /// The color of a stone or of the player who plays it.
    /// </summary>
    public enum StoneColor
    {
        /// <summary>
        /// By declaration order, Black is 0, White is 1 and None is 2.
        /// </summary>
        Black,
        White,
        None
    }
}
