namespace BrariRa.Go
{
    /// <summary>
    /// How the <see cref="BoardRenderer"/> marks a stone.
    /// </summary>
    public enum MarkType
    {
        /// <summary>
        /// No explicit values are given, so Dead is 0, Cross is 1 and Circle is 2.
        /// </summary>
        Dead,
        Cross,
        Circle
    }
}
