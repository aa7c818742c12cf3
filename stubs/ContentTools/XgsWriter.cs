// Stand-in for the XACT builder's global settings output (Windows-only): writes an .xgs
// file in the layout read by MonoGame 3.8.3's AudioEngine(string) constructor.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BrariRa.ContentTools
{
    /// <summary>
    /// Writes XACT global settings: categories and the standard XACT variables; no RPC curves
    /// or DSP presets.
    /// </summary>
    public static class XgsWriter
    {
        private const int HeaderSize = 77;
        private const int CategorySize = 10;
        private const int VariableSize = 13;

        // The standard XACT variables. Flags: 1 public, 2 read-only, 4 per cue instance, 8 reserved.
        private static readonly (string Name, byte Flags, float Initial, float Min, float Max)[] Variables =
        {
            ("SpeedOfSound", 0x09, 343.5f, 0f, 1000000f),
            ("ReleaseTime", 0x0F, 0f, 0f, 15000f),
            ("AttackTime", 0x0F, 0f, 0f, 15000f),
            ("NumCueInstances", 0x0F, 0f, 0f, 1024f),
            ("Distance", 0x0D, 0f, 0f, 1000000f),
            ("DopplerPitchScalar", 0x0D, 1f, 0f, 4f),
            ("OrientationAngle", 0x0D, 0f, -180f, 180f),
        };

        /// <summary>Writes the file; a category named "Music" is flagged as background music.</summary>
        public static void Write(string path, IList<string> categories)
        {
            uint categoriesOffset = HeaderSize;
            uint variablesOffset = categoriesOffset + (uint)(categories.Count * CategorySize);
            uint categoryNamesOffset = variablesOffset + (uint)(Variables.Length * VariableSize);
            uint variableNamesOffset = categoryNamesOffset;
            foreach (string c in categories)
            {
                variableNamesOffset += (uint)Encoding.ASCII.GetByteCount(c) + 1;
            }

            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("XGSF"));
                w.Write((ushort)46);            // content version
                w.Write((ushort)42);            // format version checked by MonoGame
                w.Write((ushort)0);             // crc (not checked)
                w.Write(0u);                    // last modified (FILETIME)
                w.Write(0u);
                w.Write((byte)1);               // platform
                w.Write((ushort)categories.Count);
                w.Write((ushort)Variables.Length);
                w.Write((ushort)0);
                w.Write((ushort)0);
                w.Write((ushort)0);             // RPC curves
                w.Write((ushort)0);             // DSP presets
                w.Write((ushort)0);             // DSP parameters
                w.Write(categoriesOffset);
                w.Write(variablesOffset);
                w.Write(uint.MaxValue);         // unused tables
                w.Write(uint.MaxValue);
                w.Write(uint.MaxValue);
                w.Write(uint.MaxValue);
                w.Write(categoryNamesOffset);
                w.Write(variableNamesOffset);
                w.Write(uint.MaxValue);         // RPC curves
                w.Write(uint.MaxValue);         // DSP presets
                w.Write(uint.MaxValue);         // DSP parameters

                for (int i = 0; i < categories.Count; i++)
                {
                    w.Write((byte)0xFF);        // no instance limit
                    w.Write((ushort)0);         // fade in (ms)
                    w.Write((ushort)0);         // fade out (ms)
                    w.Write((byte)0);           // crossfade / instance behaviour
                    w.Write((ushort)(i == 0 ? 0xFFFF : 0)); // parent category
                    w.Write((byte)0xB4);        // volume 0 dB
                    w.Write((byte)(0x02 | (categories[i] == "Music" ? 0x01 : 0)));
                }

                foreach (var v in Variables)
                {
                    w.Write(v.Flags);
                    w.Write(v.Initial);
                    w.Write(v.Min);
                    w.Write(v.Max);
                }

                foreach (string c in categories)
                {
                    WriteName(w, c);
                }

                foreach (var v in Variables)
                {
                    WriteName(w, v.Name);
                }
            }
        }

        private static void WriteName(BinaryWriter w, string name)
        {
            w.Write(Encoding.ASCII.GetBytes(name));
            w.Write((byte)0);
        }
    }
}
