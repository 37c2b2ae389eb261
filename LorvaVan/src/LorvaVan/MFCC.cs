/*
 * Turns a block of integer samples into a mel-frequency cepstral feature vector, with an optional
 * mean pitch value appended. The MFCC constructor that takes samples applies a Hann window from
 * Windows and takes the FFT magnitude. It then builds the mel band edges (CalculateF) before the
 * triangular filter bank (CalculateH), because the bank reads those edges. CepstralVector takes
 * the log energy of each filter through S and applies a cosine transform. CepstralVectorWithPitch
 * also runs Pitch on the kept samples.
 */
using System;

namespace LorvaVan
{
    public class Windows
    {
        /// <summary>
        /// Scales each sample by 1 - alpha - alpha·cos(2πi/N), where N is the signal length, so
        /// alpha 0.5 gives a Hann shape and 0.46 a Hamming shape; at i = 0 the weight is 1 -
        /// 2·alpha, which is 0 or 0.08.
        /// </summary>
        public static double[] G_Hamming(double[] signal, float alpha)
        {
            double[] y = new double[signal.Length];
            for (int i = 0; i < signal.Length; i++)
            {
                y[i] = (1 - alpha - alpha * Math.Cos(2 * Math.PI * i / signal.Length)) * signal[i];
            }
            return y;
        }

        public static double[] G_Hamming(int[] signal, float alpha)
        {
            double[] y = new double[signal.Length];
            for (int i = 0; i < signal.Length; i++)
            {
                y[i] = (1 - alpha - alpha * Math.Cos(2 * Math.PI * i / signal.Length)) * signal[i];
            }
            return y;
        }

        public static double[] Hanning(double[] signal)
        {
            return Windows.G_Hamming(signal, 0.5F);
        }

        public static double[] Hanning(int[] signal)
        {
            return G_Hamming(signal, 0.5F);
        }

        public static double[] Hamming(double[] signal)
        {
            return G_Hamming(signal, 0.46F);
        }

        public static double[] Hamming(int[] signal)
        {
            return G_Hamming(signal, 0.46F);
        }

        /// <summary>
        /// Closed form of the Hann window's normalized autocorrelation at lag τ = i/(length-1):
        /// (1-τ)(2/3 + cos(2πτ)/3) + sin(2πτ)/(2π). It equals 1 at i = 0, and Pitch divides each
        /// frame's autocorrelation by it to undo the window's own taper.
        /// </summary>
        public static double[] Window(long length)
        {
            double[] window = new double[length];
            for (int i = 0; i < length; i++)
            {
                window[i] =
                (1.0 - ((double)i) / (length - 1)) * (2.0 / 3.0 + (Math.Cos(2 * Math.PI * i / (length - 1)) / 3.0))
                + Math.Sin(2 * Math.PI * i / (length - 1)) / (2.0 * Math.PI);
            }
            return window;
        }
        /// <summary>
        /// Symmetric Hann window that divides by length-1 so both ends are 0; length 5 gives 0,
        /// 0.5, 1, 0.5, 0.
        /// </summary>
        public static double[] Hanning(long length)
        {
            double[] window = new double[length];
            double argument_factor = 2 * Math.PI / (length - 1);
            for (int i = 0; i < length; i++)
            {
                window[i] = 0.5 - 0.5 * Math.Cos(i * argument_factor);
            }
            return window;
        }
    }

    public class MFCC
    {
        public int FFT_Length;
        public int MFCC_Length = 20;
        public int CepstrumOrder;
        public double[] Spectrum;
        public int LowFrequency = 100;
        public int f_high = 4000;
        public int SamplingRate = 44100;
        int SpectrumSize = 1000;
        public static double[] freq;
        public static double[,] FilterBank;
        public int[] Signal;

        /// <summary>
        /// Uses a spectrum the caller has already computed; CalculateF must run before CalculateH
        /// because the bank reads freq.
        /// </summary>
        public MFCC(int SR, double[] fft, int M)
        {
            SamplingRate = SR;
            FFT_Length = fft.Length;
            CepstrumOrder = M;
            Spectrum = fft;
            CalculateF();
            CalculateH();
        }

        public MFCC(int[] signal)
        {
            // Periodic Hann window (alpha 0.5) before the transform; the imaginary part starts at
            // zero because the input is real.
            double[] windowed = Windows.Hanning(signal);
            int length = windowed.Length;
            double[] ai = new double[length];
            // Forward 
            Spectrum = new double[length];
            for (int i = 0; i < windowed.Length; i++)
            {
                Spectrum[i] = windowed[i];
                ai[i] = 0;
            }
            Fft.slowFFT(Spectrum, ai);
            for (int i = 0; i < Spectrum.Length; i++)
            {
                // Magnitude
                Spectrum[i] = Math.Sqrt(Spectrum[i] * Spectrum[i] + ai[i] * ai[i]);
            }
            // FFT_Length is the whole signal length, so the band edges in CalculateF are scaled to
            // it.
            FFT_Length = Spectrum.Length;
            CepstrumOrder = 20;
            CalculateF();
            CalculateH();
            Signal = signal; 

        }

        /// <summary>
        /// Cosine transform of the log filter energies, where M is CepstrumOrder: mfcc[i] = Σ
        /// S(k)·cos(πi(k-0.5)/M) for k from 1 to M-1. For coefficient 0 every cosine is 1, so it is
        /// the plain sum of the log energies.
        /// </summary>
        public double[] CepstralVector()
        {
            double[] mfcc = new double[MFCC_Length];
            for (int i = 0; i < MFCC_Length; i++)
            {
                mfcc[i] = 0;
                for (int k = 1; k < CepstrumOrder; k++)
                {
                    mfcc[i] += S(k) * Math.Cos(Math.PI * i * (k - 0.5) / CepstrumOrder);
                }
            }
            return mfcc;
        }

        public double[] CepstralVectorWithPitch()
        {
            double[] vector=CepstralVector();
            double[] vectorwith=new double[vector.Length+1];
            int minimumPitch=60;
            int maximumPitch=600;
                // Frames that Pitch leaves at 0 (silent, or with no candidate) fall outside 60–600
                // Hz below and are not averaged; the result has MFCC_Length + 1 entries, 21 by
                // default.
                Pitch pitch = new Pitch(Signal, Signal.Length, 44100, minimumPitch, maximumPitch);
                pitch.process();
                Array.Copy(vector,vectorwith,vector.Length);
                double F0;
                double sum=0;
                int count=0;
                for(int i=0; pitch.FrequencyF0 != null && i<pitch.FrequencyF0.Length;i++){
                    if((pitch.FrequencyF0[i]>= minimumPitch) && (pitch.FrequencyF0[i]<=maximumPitch)){
                        sum+=pitch.FrequencyF0[i];
                        count++;
                    }
                }
                // When no frame falls in 60–600 Hz, or process returns 0 before frames are built
                // (FrequencyF0 is null), F0 is 0, as for an unvoiced frame.
                F0=count>0 ? sum/count : 0;
                vectorwith[vector.Length]=F0;
            return vectorwith;
        }
        /// <summary>
        /// Log energy of filter m: the squared magnitude of each bin weighted by row m of
        /// FilterBank. An empty band gives a sum of 0, and 0 is returned instead of Log(0).
        /// </summary>
        private double S(int m)
        {
            double sum = 0;
            for (int k = 0; k < FFT_Length; k++)
            {
                sum += Math.Abs((Spectrum[k]) * Spectrum[k]) * FilterBank[m,k];
            }
            if (sum != 0.0)
                return Math.Log(sum);
            else
                return 0;
        }

        /// <summary>
        /// Places CepstrumOrder + 2 band edges evenly on the mel scale between LowFrequency and
        /// f_high, then converts them to FFT bin positions. For FFT_Length 1024 at 44100 Hz,
        /// freq[0] = 100·1024/44100 ≈ 2.3 and the last edge is 4000·1024/44100 ≈ 92.9.
        /// </summary>
        private void CalculateF()
        {
            // freq and FilterBank are static, shared by all instances, and built again whenever an
            // instance has another cepstrum order or FFT length than the one they were built for.
            if (FilterBank != null && FilterBank.GetLength(0) == CepstrumOrder && FilterBank.GetLength(1) == FFT_Length) return;

            freq = new double[CepstrumOrder + 2];

            for (int i = 0; i < CepstrumOrder + 2; i++)
            {
                freq[i] = B_inv(B(LowFrequency) + i * (B(f_high) - B(LowFrequency)) / (CepstrumOrder + 1)) * ((double)FFT_Length) / SamplingRate;
            }

        }

        /// <summary>
        /// Triangular filter m (1 to CepstrumOrder - 1) rises from freq[m-1] to a peak of
        /// 2/(freq[m+1] - freq[m-1]) at freq[m] and falls to 0 at freq[m+1], so each filter has
        /// unit area. Row 0 stays all zero, and S is only called from 1. The nonzero product tests
        /// skip coinciding edges, which would divide by zero.
        /// </summary>
        private void CalculateH()
        {
            if (FilterBank != null && FilterBank.GetLength(0) == CepstrumOrder && FilterBank.GetLength(1) == FFT_Length) return;


            FilterBank = new double[CepstrumOrder, FFT_Length];

            for (int m = 1; m < CepstrumOrder; m++)
            {
                for (int k = 0; k < FFT_Length; k++)
                {
                    if (k < freq[m - 1])
                        FilterBank[m, k] = 0;
                    if (freq[m - 1] <= k && k <= freq[m] && (freq[m + 1] - freq[m - 1]) * (freq[m] - freq[m - 1]) != 0)
                        FilterBank[m, k] = 2 * (k - freq[m - 1]) / ((freq[m + 1] - freq[m - 1]) * (freq[m] - freq[m - 1]));
                    if (freq[m] <= k && k <= freq[m + 1] && (freq[m + 1] - freq[m - 1]) * (freq[m] - freq[m - 1]) != 0)
                        FilterBank[m, k] = 2 * (freq[m + 1] - k) / ((freq[m + 1] - freq[m - 1]) * (freq[m + 1] - freq[m]));
                    if (k > freq[m + 1])
                        FilterBank[m, k] = 0;
                }


            }
        }

        /// <summary>
        /// Hertz to mel, 1125·ln(1 + f/700): B(100) ≈ 150 and B(4000) ≈ 2142. B_inv undoes it.
        /// </summary>
        private double B(double f)
        {
            return 1125 * Math.Log(1 + f / 700);
        }
        private double B_inv(double f)
        {
            return 700 * (Math.Exp(f / 1125) - 1);
        }
    }
}
