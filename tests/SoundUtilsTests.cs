/*
 * Covers the sound record and project code: splitting a recording at pauses, and progress and
 * cancellation through a BackgroundWorker. It also covers saving and loading projects in the
 * current and older XML forms, extracting and scaling segment sound, the DirectSound player and
 * the MP3 decoder. Most tests share a generated 44000-sample recording at 8000 Hz whose two quiet
 * stretches are the only places to cut.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonVB;
using SoundUtils;
using Xunit;

namespace Tests
{
    public class SoundUtilsTests
    {
        // 8000 Hz: a tone, quiet noise, a tone, quiet noise, a tone; 44000 samples.
        static string Speech()
        {
            Random random = new Random(5);
            short[] tone = Wav.Tone(300, 12000, 8000, 10000);
            // Quiet stretches are 4000 samples of random values from -20 to 20; the fixed seed
            // makes every call give the same noise.
            Func<short[]> quiet = () => Enumerable.Range(0, 4000).Select(i => (short)random.Next(-20, 21)).ToArray();
            // 12000 + 4000 + 12000 + 4000 + 12000 = 44000 samples, so the tones run 0-12000,
            // 16000-28000 and 32000-44000; the file is written and its path returned.
            return Wav.Write(tone.Concat(quiet()).Concat(tone).Concat(quiet()).Concat(tone).ToArray(), 1, 8000);
        }

        static string Bounds(SoundRecord record) { return string.Join(" ", record.Segments.Select(s => s.Start + "-" + s.End)); }

        [Fact]
        public void SplitCutsAtPausesKeepingTheSegmentLength()
        {
            string file = Speech();
            SoundRecord record = new SoundRecord { SegmentLength = 1000, PauseWindow = 100 };
            record.Load(file, true);
            // With SegmentLength 1000 each pause ends a segment, and the cut falls where the quiet
            // stretch starts, at 12000 and 28000.
            Assert.Equal("0-12000 12000-28000 28000-44000", Bounds(record));

            record = new SoundRecord { SegmentLength = 3000, PauseWindow = 100 };
            record.Load(file, true);
            // With 3000 the first tone alone is too short to close a segment, so the cut at 12000
            // is skipped and only 28000 remains.
            Assert.Equal("0-28000 28000-44000", Bounds(record));

            record = new SoundRecord { SegmentLength = 1000, PauseWindow = 100, Deviation = 0 };
            record.Load(file, true);
            // A Deviation of 0 is replaced during loading by a value worked out from the sound,
            // and the cuts come out as before.
            Assert.InRange(record.Deviation, 100, 1000);
            Assert.Equal("0-12000 12000-28000 28000-44000", Bounds(record));
        }

        [Fact]
        public void SplitReportsProgressAndStopsWhenCancelled()
        {
            string file = Speech();
            foreach (bool cancel in new[] { false, true })
            {
                SoundRecord record = new SoundRecord { SegmentLength = 1000, PauseWindow = 100 };
                // Loading with false leaves the splitting to SplitToSegments on the worker below.
                record.Load(file, false);
                BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                List<int> progress = new List<int>();
                ManualResetEvent done = new ManualResetEvent(false);
                worker.ProgressChanged += (s, e) => { lock (progress) progress.Add(e.ProgressPercentage); };
                // When cancel is set the request is made before the split begins, so the split
                // stops after its first window and makes no segment.
                worker.DoWork += (s, e) => { if (cancel) worker.CancelAsync(); record.SplitToSegments(); };
                worker.RunWorkerCompleted += (s, e) => done.Set();
                record.bgWorker = worker;
                worker.RunWorkerAsync();
                Assert.True(done.WaitOne(20000));
                // ProgressChanged may arrive on another thread after completion is signalled,
                // hence the short wait, the lock and the sort.
                Thread.Sleep(200);
                lock (progress)
                {
                    Assert.Equal(cancel ? 0 : 3, record.Segments.Count);
                    // A percentage for each 100 ms window scanned, from its start sample.
                    Assert.Equal(Enumerable.Range(0, cancel ? 1 : 55).Select(k => (int)(1.0 * k * 800 / 44000 * 100)), progress.OrderBy(p => p));
                }
            }
        }

        [Fact]
        public void ProjectSavedAndLoadedGivesBackItsSegmentsAndMedia()
        {
            SoundRecord record = new SoundRecord { SegmentLength = 1000, PauseWindow = 100 };
            string wav = Speech();
            record.Load(wav, true);
            SoundSegment.StatusEnum[] statuses = { SoundSegment.StatusEnum.Finished, SoundSegment.StatusEnum.Started, SoundSegment.StatusEnum.Problem };
            for (int i = 0; i < 3; i++)
            {
                record.Segments[i].PlainText = "words " + i;
                record.Segments[i].Rtf = @"{\rtf1\ansi words \b " + i + "}";
                record.Segments[i].Status = statuses[i];
                record.Segments[i].Volume = i + 1;
            }
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // needToCopySound makes SaveToFile copy the wave into the project's folder.
            StenographyProject project = new StenographyProject(record, wav) { needToCopySound = true };
            project.SaveToFile(Path.Combine(dir, "talk.xml"));
            Assert.True(File.Exists(Path.Combine(dir, Path.GetFileName(wav))));

            // The wave is found beside the project, whatever the working folder.
            StenographyProject loaded = new StenographyProject(Path.Combine(dir, "talk.xml"));
            Assert.False(loaded.Problem);
            Func<SoundSegment, string> describe = s => string.Join("|", s.Start, s.End, s.Rtf, s.PlainText, s.Status, s.Volume);
            Assert.Equal(record.Segments.Select(describe), loaded.Record.Segments.Select(describe));
            // The loaded record holds all 44000 samples of the copied wave.
            Assert.Equal(44000, loaded.Record.Sound.Length);

            // Saved again with the copy flag into the wave's own folder, the wave stays.
            byte[] wave = File.ReadAllBytes(wav);
            // Here the copy's source and target are the same file, and its bytes must come through
            // unchanged.
            new StenographyProject(record, wav) { needToCopySound = true }.SaveToFile(Path.ChangeExtension(wav, ".xml"));
            Assert.Equal(wave, File.ReadAllBytes(wav));
        }

        [Fact]
        public void ProjectInTheOlderFormWrapsItsTextAndFlagsAMissingWave()
        {
            string file = Path.GetTempFileName();
            // The older form names the wave and gives begin, end and plain text for each segment;
            // gone.wav does not exist.
            File.WriteAllText(file, "<Project><Wave>gone.wav</Wave><Segment><begin>5</begin><end>9</end><text>hello</text></Segment></Project>");
            StenographyProject project = new StenographyProject(file);
            // A wave that cannot be found sets Problem, and the segments still load.
            Assert.True(project.Problem);
            SoundSegment segment = project.Record.Segments.Single();
            Assert.Equal("hello", segment.PlainText);
            // The plain text is wrapped into RTF, and status and volume take the defaults
            // NotStarted and 1.
            Assert.StartsWith(@"{\rtf1", segment.Rtf);
            Assert.EndsWith("hello}", segment.Rtf);
            Assert.Equal(SoundSegment.StatusEnum.NotStarted, segment.Status);
            Assert.Equal(1, segment.Volume);
        }

        [Fact]
        public void ExtractedSegmentsHoldTheirSamplesUpToTheLast()
        {
            short[] ramp = Enumerable.Range(0, 1000).Select(i => (short)(i * 7)).ToArray();
            string file = Wav.Write(ramp, 1, 8000);
            // The canonical WAV header is 44 bytes, so the comparison covers sample data only:
            // samples 100 to 299.
            byte[] expected = Wav.Make(ramp.Skip(100).Take(200).ToArray(), 1, 8000).Skip(44).ToArray();

            SoundSegment fromMySound = new SoundSegment(100, 300);
            fromMySound.ExtractSegmentSound(new MySound(file));
            Assert.Equal(expected, fromMySound.Sound.SoundArray.Skip(44));
            // Bytes 40 to 43 hold the data chunk size: 200 samples of 2 bytes give 400.
            Assert.Equal(400, BitConverter.ToInt32(fromMySound.Sound.SoundArray, 40));

            SoundSegment fromLarge = new SoundSegment(100, 300);
            // LargeMySound yields the same bytes and keeps the 8000 Hz rate.
            fromLarge.ExtractSegmentSound(new LargeMySound(file));
            Assert.Equal(expected, fromLarge.Sound.SoundArray.Skip(44));
            Assert.Equal(8000, fromLarge.Sound.SamplingRate);
        }

        [Fact]
        public void VolumeScalesTheSegmentsSamples()
        {
            short[] ramp = Enumerable.Range(0, 100).Select(i => (short)(i * 5)).ToArray();
            SoundSegment segment = new SoundSegment(0, 100);
            segment.ExtractSegmentSound(new MySound(Wav.Make(ramp, 1, 8000)));
            segment.Volume = 3;
            // Sample 10 of the ramp is 50, tripled to 150 both in Samples and in the rewritten
            // byte array, whose length stays 44 + 100 samples * 2 bytes.
            Assert.Equal(150, segment.Sound.Samples[10]);
            Assert.Equal(150, new MySound(segment.Sound.SoundArray).Samples[10]);
            Assert.Equal(44 + 200, segment.Sound.SoundArray.Length);
            segment.ResetVolume();
            Assert.Equal(50, segment.Sound.Samples[10]);
            // After ResetVolume, IncreaseVolume brings the samples back to three times the
            // original.
            segment.IncreaseVolume();
            Assert.Equal(150, segment.Sound.Samples[10]);
        }

        static Microsoft.DirectX.DirectSound.SecondaryBuffer Buffer(SoundPlayer player)
        {
            // The player's DirectSound secondary buffer is private, so its volume and frequency
            // are read through reflection.
            return (Microsoft.DirectX.DirectSound.SecondaryBuffer)typeof(SoundPlayer).GetField("lBuffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);
        }

        [Fact]
        public void SoundPlayerPlaysPausesStopsWithTheVolumeAndFrequencyGiven()
        {
            Form form = new Form();
            // A player built with only a form has no sound and is not playing.
            Assert.False(new SoundPlayer(form).IsPlaying);
            MySound sound = new MySound(Wav.Make(Wav.Tone(440, 8000, 8000, 5000), 1, 8000));
            SoundSegment segment = new SoundSegment(sound);
            // The same sequence runs for a player of a whole sound and one of a segment, both
            // asked for volume -500 and frequency 22050.
            foreach (SoundPlayer player in new[] { new SoundPlayer(sound, form, -500, 22050), new SoundPlayer(segment, form, -500, 22050) })
            {
                Assert.Equal(new[] { -500, 22050 }, new[] { Buffer(player).Volume, Buffer(player).Frequency });
                player.Play();
                Assert.True(player.IsPlaying);
                player.Position = 1000;
                player.Pause();
                Assert.False(player.IsPlaying);
                // Pause keeps the position; Play with an argument starts there, and Stop rewinds
                // to 0.
                Assert.Equal(1000, player.Position);
                player.Play(2000);
                Assert.Equal(2000, player.Position);
                player.Stop();
                Assert.False(player.IsPlaying);
                Assert.Equal(0, player.Position);

                player.Sound = new MySound(Wav.Make(Wav.Tone(220, 800, 8000, 5000), 1, 8000));
                // A new Sound keeps the volume and frequency set at construction.
                Assert.Equal(new[] { -500, 22050 }, new[] { Buffer(player).Volume, Buffer(player).Frequency });
            }
        }

        [Fact]
        public void Mp3DecoderWritesTheToneAsAWav()
        {
            string mp3 = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "data", "tone.mp3");
            string wav = Path.GetTempFileName();
            // The decoder returns 0 on success and writes 22050 Hz mono with 2 bytes per sample.
            Assert.Equal(0, MP3Decoder.CbMpegAudioDecoder(mp3, wav, 1, "", IntPtr.Zero));
            MySound sound = new MySound(wav);
            Assert.Equal(new[] { 22050, 1, 2 }, new[] { sound.SamplingRate, sound.NChanels, sound.NByteSempl });
            // 440 Hz: 880 sign changes a second.
            int[] middle = sound.Samples.Skip(2000).Take(4410).ToArray();
            int crossings = middle.Zip(middle.Skip(1), (a, b) => a < 0 != b < 0 ? 1 : 0).Sum();
            Assert.InRange(crossings, 170, 182);
            Assert.InRange(middle.Max(), 8000, 16000);

            // A missing input file gives a nonzero result.
            Assert.NotEqual(0, MP3Decoder.CbMpegAudioDecoder(mp3 + ".missing", wav, 1, "", IntPtr.Zero));
        }
    }
}
