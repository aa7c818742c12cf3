namespace BrariRa.Go
{
    /// <summary>
    /// Handles an action performed by a <see cref="Player"/>.
    /// </summary>
    public delegate void PlayerActionHandler(PlayerAction playerAction);
}
