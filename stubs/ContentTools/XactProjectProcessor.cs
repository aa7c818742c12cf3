// Stand-in for the XACT project builder (Windows-only): writes the global settings (.xgs),
// wave bank (.xwb) and sound bank (.xsb) of an audio project, with short silent PCM waves,
// next to the asset's .xnb, the way SongProcessor writes its side files.
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Content.Pipeline;

namespace BrariRa.ContentTools
{
    /// <summary>
    /// Builds the XACT files of an imported .xap project into the content output directory.
    /// The returned string (the asset's .xnb) lists the files written.
    /// </summary>
    [ContentProcessor(DisplayName = "XACT Project (silent waves) - BrariRa")]
    public class XactProjectProcessor : ContentProcessor<XactProjectContent, string>
    {
        /// <inheritdoc/>
        public override string Process(XactProjectContent input, ContentProcessorContext context)
        {
            string directory = Path.GetDirectoryName(context.OutputFilename);
            Directory.CreateDirectory(directory);

            var names = new List<string>();
            var waves = new List<byte[]>();
            var loops = new List<bool>();
            foreach (XactCueContent cue in input.Cues)
            {
                long samples = (long)input.SampleRate * cue.DurationMs / 1000;
                names.Add(cue.Name);
                waves.Add(new byte[samples * 2]);
                loops.Add(cue.LoopCount == XactCueContent.InfiniteLoop);
            }

            string settingsFile = input.SettingsName + ".xgs";
            string waveBankFile = input.WaveBankName + ".xwb";
            string soundBankFile = input.SoundBankName + ".xsb";

            XgsWriter.Write(Output(context, directory, settingsFile), input.Categories);
            XwbWriter.Write(Output(context, directory, waveBankFile), input.WaveBankName, names, waves, loops, input.SampleRate);
            XsbWriter.Write(Output(context, directory, soundBankFile), input.SoundBankName, input.WaveBankName,
                input.Cues, input.Categories);

            context.Logger.LogMessage("XACT: {0} cues into {1}, {2}, {3}", input.Cues.Count,
                settingsFile, waveBankFile, soundBankFile);
            return string.Join(";", settingsFile, waveBankFile, soundBankFile);
        }

        private static string Output(ContentProcessorContext context, string directory, string file)
        {
            string path = Path.Combine(directory, file);
            context.AddOutputFile(path);
            return path;
        }
    }
}
