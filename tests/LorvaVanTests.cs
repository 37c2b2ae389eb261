/*
 * Checks the signal-processing code on generated tones at 44100 Hz. It covers the 21-value feature
 * vector, the per-frame pitch tracker and its autocorrelation, and MFCC from a signal or from a
 * ready spectrum. It also covers the FFT routines, the window shapes and the Euclidean distance.
 * MFCC keeps a static FilterBank across calls, so one test clears it to show that results do not
 * depend on what ran before.
 */
using System;
using System.Linq;
using DSP;
using LorvaVan;
using Xunit;

namespace Tests
{
    public class LorvaVanTests
    {
        /// <summary>
        /// Converts the short samples of the tone helper to the int arrays these APIs take; count
        /// is in samples.
        /// </summary>
        static int[] Tone(double frequency, int count)
        {
            return Wav.Tone(frequency, count, 44100, 10000).Select(s => (int)s).ToArray();
        }

        [Fact]
        public void FeatureVectorIsTheMfccWithTheMeanPitchAndDoesNotDependOnTheSignalsBefore()
        {
            double[] vector = RecognitionEngine.FeatureVectorMFCCPitch(Tone(220, 4096));
            Assert.Equal(21, vector.Length);
            Assert.Equal(220, vector[20], 0);
            // The first 20 values are the cepstral vector of the same signal; the last is the mean
            // pitch.
            Assert.Equal(new MFCC(Tone(220, 4096)).CepstralVector(), vector.Take(20));

            double[] longer = RecognitionEngine.FeatureVectorMFCCPitch(Tone(300, 8192));
            // Clearing the shared filter bank forces a rebuild. The 8192-sample vector, and then
            // the 4096 one, must match the values computed while the bank from the other length
            // was cached.
            MFCC.FilterBank = null;
            Assert.Equal(RecognitionEngine.FeatureVectorMFCCPitch(Tone(300, 8192)), longer);
            Assert.Equal(vector, RecognitionEngine.FeatureVectorMFCCPitch(Tone(220, 4096)));
        }

        [Fact]
        public void PitchFindsTheToneInEveryFrame()
        {
            Pitch pitch = new Pitch(Tone(220, 8192), 8192, 44100, 60, 600);
            Assert.Equal(1, pitch.process());
            Assert.True(pitch.FrequencyF0.Length > 5);
            Assert.All(pitch.FrequencyF0, f => Assert.Equal(220, f, 0));
        }

        [Fact]
        public void PitchMeasuresEachFrameOnItsOwnSamples()
        {
            // 8192 zeros then the tone: the first frame is silent and reports 0, the last lies in
            // the tone.
            int[] data = new int[8192].Concat(Tone(220, 8192)).ToArray();
            Pitch pitch = new Pitch(data, data.Length, 44100, 60, 600);
            Assert.Equal(1, pitch.process());
            Assert.Equal(0, pitch.FrequencyF0[0]);
            Assert.Equal(220, pitch.FrequencyF0[pitch.nFrames - 1], 0);

            // The last frame's autocorrelation, worked out directly from its samples.
            long start = pitch.dtsamp * (pitch.nFrames - 1);
            double mean = data.Skip((int)start).Take((int)(2 * pitch.nsamp_period)).Average();
            double[] x = Enumerable.Range(0, (int)pitch.nsamp_window).Select(j => (data[start + j] - mean) * pitch.HannWindow[j]).ToArray();
            Func<int, double> r = k => Enumerable.Range(0, x.Length - k).Sum(j => x[j] * x[j + k]);
            for (int k = 0; k <= pitch.brent_ixmax; k += 50)
                Assert.Equal(r(k) / (r(0) * pitch.Window[k]), pitch.Autocorrelation[k], 9);
        }

        [Fact]
        public void MfccOfAGivenSpectrumAndOfSilence()
        {
            MFCC fromSignal = new MFCC(Tone(220, 4096));
            // Building MFCC from a signal's spectrum gives the same coefficients as building it
            // from the signal; asking for 24 still returns 20.
            Assert.Equal(fromSignal.CepstralVector(), new MFCC(44100, fromSignal.Spectrum, 20).CepstralVector());
            Assert.Equal(20, new MFCC(44100, fromSignal.Spectrum, 24).CepstralVector().Length);
            Assert.Equal(0, RecognitionEngine.FeatureVectorMFCCPitch(new int[4096])[20]);
        }

        [Fact]
        public void PitchGivesNothingForSilenceOrASoundShorterThanItsWindow()
        {
            Assert.Equal(0, new Pitch(new int[8192], 8192, 44100, 60, 600).process());
            Pitch shortSound = new Pitch(Tone(220, 1000), 1000, 44100, 60, 600);
            Assert.Equal(0, shortSound.process());
            Assert.Null(shortSound.FrequencyF0);
        }

        [Fact]
        public void FftRoundTripsAndFour1AgreesWithIt()
        {
            Random random = new Random(1);
            double[] signal = Enumerable.Range(0, 64).Select(i => random.NextDouble() - 0.5).ToArray();
            double[] re = (double[])signal.Clone(), im = new double[64];
            // four1 takes a 1-based interleaved array, real at 2i+1 and imaginary at 2i+2, so 64
            // points need 129 slots with slot 0 unused; its sign -1 matches slowFFT.
            double[] data = new double[129];
            for (int i = 0; i < 64; i++) data[2 * i + 1] = signal[i];

            Fft.slowFFT(re, im);
            Fft.four1(data, 64, -1);
            for (int i = 0; i < 64; i++)
            {
                Assert.Equal(re[i], data[2 * i + 1], 9);
                Assert.Equal(im[i], data[2 * i + 2], 9);
            }
            // slowIFFT brings back the original signal, so it carries the 1/N scale.
            Fft.slowIFFT(re, im);
            for (int i = 0; i < 64; i++)
                Assert.Equal(signal[i], re[i], 9);

            // fastlog2 is exact for powers of two and gives 0 for 12 and 7.
            Assert.Equal(new[] { 10, 0, 0, 0 }, new[] { Fft.fastlog2(1024), Fft.fastlog2(12), Fft.fastlog2(7), Fft.fastlog2(1) });
        }

        [Fact]
        public void WindowsHaveTheirShapes()
        {
            double[] ones = { 1, 1, 1, 1 };
            // Hamming takes int samples and Hanning a double array or a length. The length-4 array
            // forms peak at index 2 and omit the closing zero, while Hanning(5L) ends at zero on
            // both sides.
            Assert.Equal(new[] { 0.08, 0.54, 1, 0.54 }, Windows.Hamming(new[] { 1, 1, 1, 1 }).Select(v => Math.Round(v, 6)));
            Assert.Equal(new[] { 0, 0.5, 1, 0.5 }, Windows.Hanning(ones).Select(v => Math.Round(v, 6)));
            Assert.Equal(new[] { 0, 0.5, 1, 0.5, 0 }, Windows.Hanning(5L).Select(v => Math.Round(v, 6)));
            Assert.Equal(new[] { 1, 0.166667, 0 }, Windows.Window(3).Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void EuclideanDistance()
        {
            // (0,3,1) to (4,0,1): sqrt(16 + 9 + 0) = 5.
            Assert.Equal(5, Distance.Euclidean(new double[] { 0, 3, 1 }, new double[] { 4, 0, 1 }));
        }
    }
}
