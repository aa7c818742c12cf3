namespace BrariRa.Go
{
    /// <summary>
    /// Background music the <see cref="SoundManager"/> plays.
    /// </summary>
    public enum Bgm
    {
        /// <summary>
        /// Members are numbered by position; adding a track at the end leaves existing values
        /// unchanged.
        /// </summary>
        MenuAndLobby,
        Game
    }
}
