namespace BrariRa.Go
{
    /// <summary>
    /// The board size the view transformers place the board and stones for; the value is the board size.
    /// </summary>
    public enum TransformerMode
    {
        /// <summary>
        /// Casting to int gives the board size: 9, 13 or 19.
        /// </summary>
        Board9x9 = 9,
        Board13x13 = 13,
        Board19x19 = 19
    }
}
