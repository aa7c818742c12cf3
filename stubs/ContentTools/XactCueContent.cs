// Stand-in for a cue of an XACT project (the XACT project builder is Windows-only): one cue,
// its sound and its silent wave, as listed in the .xap file.
namespace BrariRa.ContentTools
{
    /// <summary>
    /// A cue of the audio project; each cue gets one sound playing one wave of its own.
    /// </summary>
    public sealed class XactCueContent
    {
        /// <summary>Loop count meaning "loop forever" in XACT.</summary>
        public const int InfiniteLoop = 255;

        /// <summary>Cue name, as passed to SoundBank.GetCue.</summary>
        public string Name { get; set; }

        /// <summary>Category name (one of the project's categories).</summary>
        public string Category { get; set; } = "Default";

        /// <summary>Length of the generated silent wave, in milliseconds.</summary>
        public int DurationMs { get; set; } = 250;

        /// <summary>0 plays once; 1-254 extra plays; <see cref="InfiniteLoop"/> loops until stopped.</summary>
        public int LoopCount { get; set; }
    }
}
