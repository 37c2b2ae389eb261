/*
 * Produces little-endian 16-bit PCM WAV data in memory or in a uniquely named temp file, plus
 * sine-wave samples to fill it.
 */
using System;
using System.IO;

namespace Tests
{
    /// <summary>Builds 16-bit PCM WAV files for the tests.</summary>
    static class Wav
    {
        public static byte[] Make(short[] interleaved, int channels, int rate)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // The RIFF size counts everything after its own 8 bytes: 36 header bytes plus two
            // bytes per sample.
            w.Write("RIFF".ToCharArray()); w.Write(36 + interleaved.Length * 2); w.Write("WAVEfmt ".ToCharArray());
            // Format tag 1 marks PCM; the byte rate is rate × channels × 2, so 44100 Hz stereo
            // gives 176400.
            w.Write(16); w.Write((short)1); w.Write((short)channels); w.Write(rate); w.Write(rate * channels * 2);
            w.Write((short)(channels * 2)); w.Write((short)16); w.Write("data".ToCharArray()); w.Write(interleaved.Length * 2);
            foreach (short s in interleaved) w.Write(s);
            return ms.ToArray();
        }

        public static string Write(short[] interleaved, int channels, int rate)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            File.WriteAllBytes(path, Make(interleaved, channels, rate));
            return path;
        }

        public static short[] Tone(double frequency, int count, int rate, double amplitude)
        {
            short[] s = new short[count];
            for (int i = 0; i < count; i++)
                s[i] = (short)(amplitude * Math.Sin(2 * Math.PI * frequency * i / rate));
            return s;
        }
    }
}
