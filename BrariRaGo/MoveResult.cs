namespace BrariRa.Go
{
    /// <summary>
    /// The outcome of placing a stone on a <see cref="Goban"/>.
    /// </summary>
    public enum MoveResult
    {
        /// <summary>
        /// LegalMove is listed first, so it is the enum's default value, zero.
        /// </summary>
        LegalMove,
        SpaceOccupied,
        SpaceNotOnBoard,
        Suicide,
        OutOfOrderTurn,
        SpaceInKo
    }
}
