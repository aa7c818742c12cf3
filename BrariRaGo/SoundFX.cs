namespace BrariRa.Go
{
    /// <summary>
    /// Sound effects the <see cref="SoundManager"/> plays.
    /// </summary>
    public enum SoundFX
    {
        /// <summary>
        /// Every member needs an entry in SoundManager's cue-name table, or playing it throws.
        /// </summary>
        StoneCapture,
        StonePlace,
        MultiStoneKill,
        GenericErrorSound,
        FormationSelection,
        IllegalMove,
        GameOver,
        MenuNavigate,
        MenuSelect,
        Pause,
        IntroReticle,
        IntroWhooshing,
        InvitePlayer
    }
}
