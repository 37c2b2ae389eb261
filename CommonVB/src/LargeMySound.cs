/*
 * Reads a WAV file's header and pulls ranges of samples out of it without loading the whole file.
 * The constructor opens the file and calls ExtractWavHeader, which uses LocateChunk to find the
 * fmt and data chunks. It stores the format values and the data offset, then closes the stream.
 * GetSegments later reopens the file by FileName, seeks to a frame index and returns one int per
 * frame from the first channel. FileName is set only after the header parse succeeds, and
 * GetSegments relies on it and on _DataStart.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace CommonVB
{
    public class LargeMySound
    {
        public string FileName;
        private FileStream WavStrm;
        private BinaryReader WavRdr;
        private int _Length;
        /// <summary>
        /// Buffer of 45 bytes; ExtractWavHeader fills bytes 0–43 in the canonical WAV header
        /// layout.
        /// </summary>
        private byte[] _Header;
        private int[] _SegmentsArray;
        private short _NChanels;
        private short _NByteSempl;
        private int _SamplingRate;
        private int _NByteSec;
        private short _WavFormat;
        /// <summary>
        /// Byte offset of the first sample, just past the data chunk's size field.
        /// </summary>
        private long _DataStart;

        /// <summary>
        /// Standard winmm PlaySound flag values for use with the import below.
        /// </summary>
        private const int SND_ASYNC = 1;
        private const int SND_MEMORY = 4;
        private const int SND_SYNC = 0;
        private const int SND_PURGE = 64;

        [DllImport("winmm.dll", EntryPoint = "PlaySound", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int PlaySound(byte[] data, IntPtr hMod, int hwFlags);

        /// <summary>
        /// A failure is written to the console and not rethrown, so the object still exists with
        /// zero format values and a null FileName.
        /// </summary>
        public LargeMySound(string WavFileName)
        {
            _Header = new byte[44 + 1];
            try
            {
                WavStrm = new FileStream(WavFileName, FileMode.Open, FileAccess.Read);
                WavRdr = new BinaryReader(WavStrm);
                ExtractWavHeader();
                FileName = WavFileName;
                // The stream is closed here; GetSegments opens its own.
                CloseStream();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                if (WavStrm != null) WavStrm.Close();
            }
        }

        public short NChanels
        {
            get
            {
                return _NChanels;
            }
        }

        /// <summary>
        /// Holds the block align value, which is bytes per frame over all channels, e.g. 4 for
        /// 16-bit stereo.
        /// </summary>
        public short NByteSempl
        {
            get
            {
                return _NByteSempl;
            }
        }

        public int SamplingRate
        {
            get
            {
                return _SamplingRate;
            }
        }

        /// <summary>
        /// May refer to a stream already closed by CloseStream or GetSegments.
        /// </summary>
        public FileStream WavStream
        {
            get
            {
                return WavStrm;
            }
        }

        /// <summary>
        /// Number of frames in the data chunk, as computed in ExtractWavHeader.
        /// </summary>
        public int Length
        {
            get
            {
                return _Length;
            }
        }

        /// <summary>
        /// Returns the internal array itself, so a caller's writes change this object's header.
        /// </summary>
        public byte[] Header
        {
            get
            {
                return _Header;
            }
        }

        public int WavFormat
        {
            get
            {
                return _WavFormat;
            }
        }

        private void ExtractWavHeader()
        {
            char[] dataTag;
            long dataSizePosition, fmtSizePosition;
            char[] riffTag;
            byte[] fmt;
            int j, k;
            // The returned position is just after the "fmt " tag, at the chunk size field, which
            // is why the offsets below start at 4 for the format tag.
            fmtSizePosition = LocateChunk("fmt ");
            if (fmtSizePosition == -1L)
                throw new Exception("Invalid Wav file. No fmt section");
            WavRdr.BaseStream.Position = fmtSizePosition;
            fmt = WavRdr.ReadBytes(20);
            // Offsets in fmt count from the fmt size field: 4 format tag, 6 channels, 8 sampling
            // rate, 12 bytes per second, 16 block align.
            _NChanels = BitConverter.ToInt16(fmt, 6);
            _NByteSempl = BitConverter.ToInt16(fmt, 16);
            _SamplingRate = BitConverter.ToInt32(fmt, 8);
            _NByteSec = BitConverter.ToInt32(fmt, 12);
            _WavFormat = BitConverter.ToInt16(fmt, 4);
            dataSizePosition = LocateChunk("data");
            if (dataSizePosition == -1L)
                throw new Exception("Invalid Wav file. No data section");
            WavRdr.BaseStream.Position = dataSizePosition;
            // Dividing the data size in bytes by the block align gives frames: 176400 bytes at
            // block align 4 gives 44100.
            _Length = checked((int)Math.Round((double)WavRdr.ReadInt32() / (double)_NByteSempl));
            // A zero size field falls back to the file length minus a 44-byte header, e.g. a
            // 1000044-byte file with block align 2 gives 500000.
            if (_Length == 0)
                _Length = checked((int)Math.Round((double)(WavRdr.BaseStream.Length - 44L) / (double)_NByteSempl));
            _DataStart = checked(dataSizePosition + 4L);
            // Bytes 0–15 hold the RIFF tag, four spaces where the RIFF size would sit, then
            // WAVEfmt.
            riffTag = "RIFF    WAVEfmt ".ToCharArray();
            j = 0;
            do
            {
                // Takes the first byte of each char's two-byte encoding, which for these ASCII
                // letters on little-endian hardware is the letter's code.
                _Header[j] = BitConverter.GetBytes(riffTag[j])[0];
                j = checked(j + 1);
            }
            while (j <= 15);
            // The 20 fmt bytes, from the size field through block align and bits per sample, fill
            // bytes 16–35.
            Array.Copy(fmt, 0, _Header, 16, fmt.Length);
            // Bytes 36–43 hold the data tag plus four spaces in the data size slot.
            dataTag = "data    ".ToCharArray();
            k = 0;
            do
            {
                _Header[checked(36 + k)] = BitConverter.GetBytes(dataTag[k])[0];
                k = checked(k + 1);
            }
            while (k <= 7);
        }

        /// <summary>
        /// Scans only the first 200 bytes with a sliding window as long as Chunk, comparing
        /// case-sensitively, and returns the stream position just past the match, or -1.
        /// </summary>
        private long LocateChunk(string Chunk)
        {
            string Tmp;
            // Reopens from FileName only when no reader exists yet.
            if (WavRdr == null)
            {
                WavStrm = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                WavRdr = new BinaryReader(WavStrm);
            }

            WavRdr.BaseStream.Position = 0L;
            Tmp = "";
            while (WavRdr.BaseStream.Position < 200L)
            {
                Tmp += Conversions.ToString(Strings.Chr(Conversions.ToInteger(WavRdr.ReadByte())));
                if (Operators.CompareString(Tmp, Chunk, false) == 0)
                    return WavRdr.BaseStream.Position;
                // Dropping the oldest char keeps the window at the tag length so the next byte can
                // complete a match.
                if (Tmp.Length >= Chunk.Length)
                    Tmp = Tmp.Substring(1);
            }

            return -1L;
        }

        /// <summary>
        /// Returns one int per frame for frames PosStart through PosEnd inclusive, taking the first
        /// channel and skipping the others. The sample width is block align divided by channels;
        /// widths other than 1, 2, 4 or 8 bytes leave the array all zeros.
        /// </summary>
        public int[] GetSegments(long PosStart, long PosEnd)
        {
            int[] result;
            int s;
            long i, j;
            int[] arr;
            long l;
            byte p;
            long n;
            byte q;
            long m;
            byte t;
            long u;
            byte v;
            try
            {
                WavStrm = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                WavRdr = new BinaryReader(WavStrm);
                // Frame index times block align gives the byte offset: frame 10 of 16-bit stereo
                // starts 40 bytes past _DataStart.
                WavRdr.BaseStream.Seek(checked(_DataStart + PosStart * _NByteSempl), SeekOrigin.Begin);
                // Entries past the end of the file stay zero because each loop stops on
                // EndOfStreamException.
                arr = new int[checked((int)(PosEnd - PosStart) + 1)];
                // For 16-bit stereo, 4 / 2 = 2, so one ReadInt16 is kept and one is discarded per
                // frame.
                if ((double)_NByteSempl / (double)_NChanels == 2d)
                {
                    i = checked(PosEnd - PosStart);
                    for (l = 0L; l <= i; l = checked(l + 1L))
                    {
                        try
                        {
                            arr[checked((int)l)] = WavRdr.ReadInt16();
                            if (_NChanels > 1)
                            {
                                var loopTo = checked((byte)(_NChanels - 1));
                                for (p = 1; p <= loopTo; p = checked((byte)(p + 1)))
                                    s = WavRdr.ReadInt16();
                            }
                        }
                        catch (EndOfStreamException)
                        {
                            break;
                        }
                    }
                }

                if ((double)_NByteSempl / (double)_NChanels == 4d)
                {
                    j = checked(PosEnd - PosStart);
                    for (n = 0L; n <= j; n = checked(n + 1L))
                    {
                        try
                        {
                            arr[checked((int)n)] = WavRdr.ReadInt32();
                            if (_NChanels > 1)
                            {
                                var loopTo1 = checked((byte)(_NChanels - 1));
                                for (q = 1; q <= loopTo1; q = checked((byte)(q + 1)))
                                    s = WavRdr.ReadInt32();
                            }
                        }
                        catch (EndOfStreamException)
                        {
                            break;
                        }
                    }
                }

                if ((double)_NByteSempl / (double)_NChanels == 1d)
                {
                    j = checked(PosEnd - PosStart);
                    for (m = 0L; m <= j; m = checked(m + 1L))
                    {
                        try
                        {
                            // 8-bit samples are read as unsigned bytes, 0 to 255.
                            arr[checked((int)m)] = WavRdr.ReadByte();
                            if (_NChanels > 1)
                            {
                                var loopTo2 = checked((byte)(_NChanels - 1));
                                for (t = 1; t <= loopTo2; t = checked((byte)(t + 1)))
                                    s = WavRdr.ReadByte();
                            }
                        }
                        catch (EndOfStreamException)
                        {
                            break;
                        }
                    }
                }

                if ((double)_NByteSempl / (double)_NChanels == 8d)
                {
                    j = checked(PosEnd - PosStart);
                    for (u = 0L; u <= j; u = checked(u + 1L))
                    {
                        try
                        {
                            checked
                            {
                                // A 64-bit value outside the int range throws OverflowException
                                // here, which the outer catch turns into a null result.
                                arr[(int)u] = (int)WavRdr.ReadInt64();
                            }

                            if (_NChanels > 1)
                            {
                                var loopTo3 = checked((byte)(_NChanels - 1));
                                for (v = 1; v <= loopTo3; v = checked((byte)(v + 1)))
                                    s = checked((int)WavRdr.ReadInt64());
                            }
                        }
                        catch (EndOfStreamException)
                        {
                            break;
                        }
                    }
                }

                WavRdr.BaseStream.Close();
                result = arr;
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box and the method returns null instead of
                // throwing.
                Interaction.MsgBox("Sound file is not available\\n" + ex.ToString());
                if (WavStrm != null) WavStrm.Close();
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Closes the stream under the reader; WavRdr must already exist.
        /// </summary>
        public void CloseStream()
        {
            WavRdr.BaseStream.Close();
        }
    }
}
