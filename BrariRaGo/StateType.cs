namespace BrariRa.Go
{
    /// <summary>
    /// The phase of a game on the board, which decides what the players' buttons do.
    /// </summary>
    public enum StateType
    {
        /// <summary>
        /// SeriouslyPlayingState hands Playing to its base constructor.
        /// </summary>
        Playing,
        Scoring
    }
}
