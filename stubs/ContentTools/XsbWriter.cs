// Stand-in for the XACT builder's sound bank output (Windows-only): writes an .xsb file in the
// layout read by MonoGame 3.8.3's SoundBank (simple cues, one sound and one wave each).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BrariRa.ContentTools
{
    /// <summary>
    /// Writes a sound bank with one simple cue per <see cref="XactCueContent"/>; cue i plays
    /// wave i of the single wave bank. Non-looping cues get a simple sound, looping ones a
    /// complex sound with one clip holding one Play Wave event with the loop count.
    /// </summary>
    public static class XsbWriter
    {
        private const int HeaderSize = 74;
        private const int NameSize = 64;
        private const int SimpleCueSize = 5;
        private const int SimpleSoundSize = 12;
        private const int ComplexSoundSize = 10 + 9;    // sound header and clip count, one clip entry
        private const int ClipEventsSize = 1 + 16;      // event count, one Play Wave event
        private const byte ZeroDecibels = 0xB4;

        /// <summary>Writes the bank; <paramref name="categories"/> resolves cue categories to indices.</summary>
        public static void Write(string path, string bankName, string waveBankName,
            IList<XactCueContent> cues, IList<string> categories)
        {
            int cuesOffset = HeaderSize + NameSize;
            int cueNamesOffset = cuesOffset + cues.Count * SimpleCueSize;
            int cueNamesLength = 0;
            foreach (XactCueContent cue in cues)
            {
                cueNamesLength += Encoding.ASCII.GetByteCount(cue.Name) + 1;
            }

            int waveBankNamesOffset = cueNamesOffset + cueNamesLength;
            int soundsOffset = waveBankNamesOffset + NameSize;
            var soundOffsets = new int[cues.Count];
            int next = soundsOffset;
            for (int i = 0; i < cues.Count; i++)
            {
                soundOffsets[i] = next;
                next += cues[i].LoopCount == 0 ? SimpleSoundSize : ComplexSoundSize + ClipEventsSize;
            }

            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("SDBK"));
                w.Write((ushort)46);            // content version
                w.Write((ushort)43);            // format version checked by MonoGame
                w.Write((ushort)0);             // crc (not checked)
                w.Write(0u);                    // last modified (FILETIME)
                w.Write(0u);
                w.Write((byte)1);               // platform
                w.Write((ushort)cues.Count);     // simple cues
                w.Write((ushort)0);              // complex cues
                w.Write((ushort)0);
                w.Write((ushort)cues.Count);     // total cues
                w.Write((byte)1);                // wave banks
                w.Write((ushort)cues.Count);     // sounds
                w.Write((ushort)cueNamesLength);
                w.Write((ushort)0);
                w.Write(cuesOffset);
                w.Write(-1);                     // complex cues
                w.Write(cueNamesOffset);
                w.Write(-1);
                w.Write(-1);                     // variation tables
                w.Write(-1);
                w.Write(waveBankNamesOffset);
                w.Write(-1);                     // cue name hash table
                w.Write(-1);                     // cue name hash values
                w.Write(soundsOffset);
                WriteFixed(w, bankName);

                for (int i = 0; i < cues.Count; i++)
                {
                    w.Write((byte)0);            // cue flags
                    w.Write(soundOffsets[i]);
                }

                foreach (XactCueContent cue in cues)
                {
                    w.Write(Encoding.ASCII.GetBytes(cue.Name));
                    w.Write((byte)0);
                }

                WriteFixed(w, waveBankName);

                for (int i = 0; i < cues.Count; i++)
                {
                    bool complex = cues[i].LoopCount != 0;
                    w.Write((byte)(complex ? 0x01 : 0x00));
                    w.Write((ushort)categories.IndexOf(cues[i].Category));
                    w.Write(ZeroDecibels);       // volume
                    w.Write((short)0);           // pitch
                    w.Write((byte)0);            // priority
                    w.Write((ushort)0);          // filter
                    if (!complex)
                    {
                        w.Write((ushort)i);      // track (wave index)
                        w.Write((byte)0);        // wave bank index
                        continue;
                    }

                    w.Write((byte)1);            // clips
                    w.Write(ZeroDecibels);       // clip volume
                    w.Write(soundOffsets[i] + ComplexSoundSize);
                    w.Write((ushort)0);          // filter Q and flags
                    w.Write((ushort)0);          // filter frequency

                    w.Write((byte)1);            // events
                    w.Write(1u);                 // event id 1 (Play Wave), time stamp 0
                    w.Write((ushort)0);          // random offset
                    w.Write((byte)0);
                    w.Write((byte)0);            // event flags
                    w.Write((ushort)i);          // track (wave index)
                    w.Write((byte)0);            // wave bank index
                    w.Write((byte)cues[i].LoopCount);
                    w.Write((ushort)0);          // pan angle
                    w.Write((ushort)0);          // pan arc
                }
            }
        }

        private static void WriteFixed(BinaryWriter w, string text)
        {
            var bytes = new byte[NameSize];
            Encoding.ASCII.GetBytes(text, 0, System.Math.Min(text.Length, NameSize - 1), bytes, 0);
            w.Write(bytes);
        }
    }
}
