/*
 * Checks the CommonVB sound classes against WAV data that the Wav helper builds as bytes (Make) or
 * as a file (Write). It covers header fields and samples for mono and stereo, joining with
 * Concatenate versus Append, the point arrays used for drawing, and LargeMySound reading the first
 * channel of a range, including from a file another reader holds open. Ramp gives predictable
 * samples so expected values can be worked out; for example, Ramp(100, 10) holds 0, 10, ..., 990.
 */
using System;
using System.IO;
using System.Linq;
using CommonVB;
using Xunit;

namespace Tests
{
    public class CommonVBTests
    {
        static short[] Ramp(int count, int step) { return Enumerable.Range(0, count).Select(i => (short)(i * step)).ToArray(); }

        [Fact]
        public void MySoundReadsAWavFileAndItsBytes()
        {
            MySound mono = new MySound(Wav.Write(Ramp(100, 10), 1, 8000));
            Assert.Equal(new[] { 1, 2, 8000 }, new[] { mono.NChanels, mono.NByteSempl, mono.SamplingRate });
            Assert.Equal(Ramp(97, 10).Select(s => (int)s), mono.Samples.Take(97));

            // Interleaved stereo: the first channel counts up, the second down.
            short[] stereo = Enumerable.Range(0, 200).Select(i => (short)(i % 2 == 0 ? i : -i)).ToArray();
            MySound fromBytes = new MySound(Wav.Make(stereo, 2, 22050));
            Assert.Equal(new[] { 2, 4, 22050 }, new[] { fromBytes.NChanels, fromBytes.NByteSempl, fromBytes.SamplingRate });
            // Samples holds only the first channel, which is the even indexes 0, 2, 4, ..., so
            // sample i equals 2i.
            Assert.Equal(Enumerable.Range(0, 97).Select(i => 2 * i), fromBytes.Samples.Take(97));
        }

        [Fact]
        public void ConcatenateJoinsTheDataAndMendsTheHeader()
        {
            MySound sound = new MySound(Wav.Make(Ramp(100, 1), 1, 8000));
            sound.Concatenate(Wav.Make(Ramp(50, -1), 1, 8000));
            // The second header is dropped: a 44-byte header plus 200 + 100 data bytes.
            Assert.Equal(44 + 300, sound.SoundArray.Length);
            // The RIFF size at offset 4 is the data length plus the other 36 header bytes.
            Assert.Equal(36 + 300, BitConverter.ToInt32(sound.SoundArray, 4));
            // Offset 40 holds the size of the data chunk.
            Assert.Equal(300, BitConverter.ToInt32(sound.SoundArray, 40));
            MySound joined = new MySound(sound.SoundArray);
            // Index 99 is the last sample of the first ramp. Index 110 is the eleventh sample of
            // the second ramp, 10 × -1 = -10.
            Assert.Equal(99, joined.Samples[99]);
            Assert.Equal(-10, joined.Samples[110]);
        }

        [Fact]
        public void AppendKeepsThePiecesApartAndSaveWritesOnlyTheFirst()
        {
            byte[] first = Wav.Make(Ramp(100, 1), 1, 8000);
            MySound sound = new MySound(first);
            string plain = Path.GetTempFileName();
            sound.SaveToWavFile(plain);
            Assert.Equal(first, File.ReadAllBytes(plain));

            sound.Append(Wav.Make(Ramp(30, 2), 1, 8000));
            sound.Append(Wav.Make(Ramp(20, 3), 1, 8000));
            // Each appended piece is kept whole, header included: 44 + 60 = 104 bytes and 44 + 40
            // = 84 bytes.
            Assert.Equal(first.Length + 104 + 84, sound.SoundArray.Length);
            string saved = Path.GetTempFileName();
            sound.SaveToWavFile(saved);
            Assert.Equal(first, File.ReadAllBytes(saved));

            sound.PlaySound();
            sound.StopPlaySound();
            // StopPlaySound leaves SoundArray null.
            Assert.Null(sound.SoundArray);
        }

        [Fact]
        public void SoundArrayToPointFGivesOnePointASample()
        {
            System.Drawing.PointF[] points = new MySound(Wav.Make(Ramp(100, 7), 1, 8000)).SoundArrayToPointF();
            Assert.Equal(100, points.Length);
            // x is the sample index and y its value: 99 × 7 = 693.
            Assert.Equal(new System.Drawing.PointF(99, 693), points[99]);

            // 16-bit stereo: a point a frame, from the first channel.
            short[] stereo = Enumerable.Range(0, 200).Select(i => (short)(i % 2 == 0 ? i : -i)).ToArray();
            points = new MySound(Wav.Make(stereo, 2, 8000)).SoundArrayToPointF();
            Assert.Equal(100, points.Length);
            // The first channel of frame 99 is 2 × 99 = 198.
            Assert.Equal(new System.Drawing.PointF(99, 198), points[99]);
        }

        [Fact]
        public void LargeMySoundReadsTheFirstChannelOfAStretch()
        {
            LargeMySound mono = new LargeMySound(Wav.Write(Ramp(1000, 3), 1, 8000));
            // Length counts frames.
            Assert.Equal(new[] { 1000, 8000, 1, 2 }, new[] { mono.Length, mono.SamplingRate, mono.NChanels, mono.NByteSempl });
            // Both ends are included: indexes 10 to 20 are 11 samples, 30 to 60.
            Assert.Equal(Enumerable.Range(10, 11).Select(i => 3 * i), mono.GetSegments(10, 20));

            short[] stereo = Enumerable.Range(0, 2000).Select(i => (short)(i % 2 == 0 ? i / 2 : -1)).ToArray();
            LargeMySound two = new LargeMySound(Wav.Write(stereo, 2, 8000));
            Assert.Equal(1000, two.Length);
            // The first channel of frame k holds k, so frames 995 to 999 read back themselves, and
            // frames 1000 and 1001, past the end, read as 0.
            Assert.Equal(Enumerable.Range(995, 5).Concat(new[] { 0, 0 }), two.GetSegments(995, 1001));

            // A file that another reader holds open, letting only readers in, is read too.
            string held = Wav.Write(Ramp(1000, 3), 1, 8000);
            using (new FileStream(held, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                LargeMySound large = new LargeMySound(held);
                Assert.Equal(1000, large.Length);
                // 10 × 3 = 30 and 11 × 3 = 33.
                Assert.Equal(new[] { 30, 33 }, large.GetSegments(10, 11));
            }
        }
    }
}
