// Stand-in for an imported XACT project (the XACT project builder is Windows-only): the
// global settings, wave bank and sound bank described by a .xap file.
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content.Pipeline;

namespace BrariRa.ContentTools
{
    /// <summary>
    /// An audio project: names of the three XACT files to build and the cues they hold.
    /// </summary>
    public sealed class XactProjectContent : ContentItem
    {
        /// <summary>Base name of the global settings file (.xgs).</summary>
        public string SettingsName { get; set; }

        /// <summary>Wave bank name; also the base name of its .xwb file.</summary>
        public string WaveBankName { get; set; } = "Wave Bank";

        /// <summary>Sound bank name; also the base name of its .xsb file.</summary>
        public string SoundBankName { get; set; } = "Sound Bank";

        /// <summary>Sample rate of the generated 16-bit mono PCM waves.</summary>
        public int SampleRate { get; set; } = 22050;

        /// <summary>Category names; the first is the parent of the others.</summary>
        public List<string> Categories { get; } = new List<string>();

        /// <summary>Cues in sound bank order.</summary>
        public List<XactCueContent> Cues { get; } = new List<XactCueContent>();
    }
}
