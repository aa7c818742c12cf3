// Stand-in for the XACT builder's wave bank output (Windows-only): writes an in-memory
// .xwb (version 46) of 16-bit mono PCM waves, in the layout read by MonoGame 3.8.3's WaveBank.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BrariRa.ContentTools
{
    /// <summary>
    /// Writes a wave bank whose entries are 16-bit mono PCM sample buffers.
    /// </summary>
    public static class XwbWriter
    {
        private const int HeaderSize = 52;      // signature, versions, 5 segments
        private const int BankDataSize = 96;
        private const int EntrySize = 24;
        private const int NameSize = 64;
        private const int Alignment = 4;
        private const int EntryNamesFlag = 0x00010000;

        /// <summary>
        /// Writes the bank; <paramref name="loops"/>[i] sets a whole-wave loop region on entry i.
        /// </summary>
        public static void Write(string path, string bankName, IList<string> names, IList<byte[]> waves,
            IList<bool> loops, int sampleRate)
        {
            int count = waves.Count;
            int entriesOffset = HeaderSize + BankDataSize;
            int namesOffset = entriesOffset + count * EntrySize;
            int dataOffset = Align(namesOffset + count * NameSize);
            var offsets = new int[count];
            int dataLength = 0;
            for (int i = 0; i < count; i++)
            {
                offsets[i] = dataLength;
                dataLength = Align(dataLength + waves[i].Length);
            }

            const int channels = 1;
            const int blockAlign = 2 * channels;
            uint format = (uint)(0 | (channels << 2) | (sampleRate << 5) | (blockAlign << 23)) | 0x80000000u;

            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("WBND"));
                w.Write(46);                    // content version
                w.Write(44);                    // header version
                WriteSegment(w, HeaderSize, BankDataSize);
                WriteSegment(w, entriesOffset, count * EntrySize);
                WriteSegment(w, 0, 0);          // seek tables
                WriteSegment(w, namesOffset, count * NameSize);
                WriteSegment(w, dataOffset, dataLength);

                w.Write(EntryNamesFlag);        // in-memory bank with entry names
                w.Write(count);
                WriteFixed(w, bankName);
                w.Write(EntrySize);
                w.Write(NameSize);
                w.Write(Alignment);
                w.Write(0);                     // compact format (unused)
                w.Write(0L);                    // build time

                for (int i = 0; i < count; i++)
                {
                    int samples = waves[i].Length / blockAlign;
                    w.Write(samples << 4);      // duration in samples, flags 0
                    w.Write(format);
                    w.Write(offsets[i]);
                    w.Write(waves[i].Length);
                    w.Write(0);                 // loop start (samples)
                    w.Write(loops[i] ? samples : 0);
                }

                for (int i = 0; i < count; i++)
                {
                    WriteFixed(w, names[i]);
                }

                for (int i = 0; i < count; i++)
                {
                    Pad(w, dataOffset + offsets[i]);
                    w.Write(waves[i]);
                }

                Pad(w, dataOffset + dataLength);
            }
        }

        private static int Align(int value)
        {
            return (value + Alignment - 1) / Alignment * Alignment;
        }

        private static void WriteSegment(BinaryWriter w, int offset, int length)
        {
            w.Write(offset);
            w.Write(length);
        }

        private static void WriteFixed(BinaryWriter w, string text)
        {
            var bytes = new byte[NameSize];
            Encoding.ASCII.GetBytes(text, 0, System.Math.Min(text.Length, NameSize - 1), bytes, 0);
            w.Write(bytes);
        }

        private static void Pad(BinaryWriter w, long position)
        {
            while (w.BaseStream.Position < position)
            {
                w.Write((byte)0);
            }
        }
    }
}
