/*
 * Radix-2 fast Fourier transforms that work in place on arrays. slowFFTsub does the work on
 * separate real and imaginary arrays, and its sign argument chooses the sign of the exponent.
 * slowFFT and slowIFFT wrap it, the inverse also dividing by the length, and fastlog2 gives the
 * number of stages. four1 is a separate in-place transform on one interleaved array.
 */
using System;

namespace LorvaVan
{
    public class Fft
    {
        // 2^n sample FFT functions
        // The size of real[] and imag[] must be same 2^n

        public static int fastlog2(int n)
        {
            // Returns log2(n) for a power of two n ≥ 2, else 0: 8 shifts to 4, 2, 1 and returns 3,
            // while 12 shifts to 6, 3 and returns 0 because 3 > 1.
            if (n < 2 || n % 2 != 0) return 0;
            for (int i = 1; i <= 32; i++)
            {
                n >>= 1;
                if ((n & 1) > 0)
                {
                    if (n > 1) return 0;
                    return i;
                }
            }
            return 0;
        }

        public static int slowFFTsub(double[] real, double[] imag, float f)
        {
            int p, N, m, n, n2;
            int i;
            double c, s, t_1, t_2, c_1, s_1;

            // A length that is not a power of two gives N = 0 and n = 1, so no stage or swap runs
            // and the arrays come back unchanged.
            N = fastlog2(real.Length);
            n = (int)Math.Pow(2, N);

            // Decimation in frequency: stage m combines pairs n2 apart and multiplies their
            // difference by a twiddle factor. c and s start at angle 0 and turn by f·π/n2 per
            // step, so f = -1 gives e^(-2πik/p), as in a forward transform.
            for (m = 1; m <= N; m++)
            {
                p = (int)Math.Pow(2, (N + 1 - m));
                n2 = p / 2;
                c = 1.0;
                s = 0f;
                c_1 = Math.Cos(Math.PI / n2);   // Precomputed values
                s_1 = Math.Sin(Math.PI / n2) * f;
                for (i = 1; i <= n2; i++)
                {
                    for (int j = i; j <= n - n2; j = j + p)
                    {
                        double c_real = real[j - 1] + real[j + n2 - 1];
                        double c_imag = imag[j - 1] + imag[j + n2 - 1];
                        t_1 = (real[j - 1] - real[j + n2 - 1]) * c
                           - (imag[j - 1] - imag[j + n2 - 1]) * s;
                        t_2 = (real[j - 1] - real[j + n2 - 1]) * s
                           + (imag[j - 1] - imag[j + n2 - 1]) * c;
                        real[j + n2 - 1] = t_1;
                        imag[j + n2 - 1] = t_2;
                        real[j - 1] = c_real;
                        imag[j - 1] = c_imag;
                    }
                    t_1 = c * c_1 - s * s_1;
                    t_2 = c * s_1 + s * c_1;
                    c = t_1;
                    s = t_2;
                }
            }

            // The stages leave the results in bit-reversed order; these swaps restore natural
            // order, using 1-based positions.
            int n_half = n / 2;
            int j_reversal = 1;
            int k;
            for (i = 1; i <= n - 1; i++)
            {
                if (i < j_reversal)
                {
                    c = real[j_reversal - 1];
                    s = imag[j_reversal - 1];
                    real[j_reversal - 1] = real[i - 1];
                    imag[j_reversal - 1] = imag[i - 1];
                    real[i - 1] = c;
                    imag[i - 1] = s;
                }
                k = n_half;
                while (k < j_reversal)
                {
                    j_reversal = j_reversal - k;
                    k = k / 2;
                }
                j_reversal = j_reversal + k;
            }
            return 0;
        }

        public static int slowFFT(double[] real, double[] imag)
        {
            return slowFFTsub(real, imag, -1);
        }

        /// <summary>
        /// Uses the +1 sign and divides by n, so for a power-of-two length slowFFT followed by
        /// slowIFFT returns the input.
        /// </summary>
        public static int slowIFFT(double[] real, double[] imag)
        {
            int i;
            int n;

            n = real.Length;
            if (n <= 0)
                return (-1);
            if (slowFFTsub(real, imag, +1) != 0)
                return (-1);
            for (i = 1; i <= n; i++)
            {
                real[i - 1] /= n;
                imag[i - 1] /= n;
            }
            return 0;
        }

        /// <summary>
        /// Transforms nn complex points held interleaved in data[1..2nn] as real, imaginary pairs,
        /// so data needs 2nn + 1 entries and data[0] is not read; nn must be a power of two. isign
        /// chooses the sign of the exponent, and no scaling is applied.
        /// </summary>
        public static void four1(double[] data, ulong nn, int isign)
        {
            ulong n, mmax, m, j, istep, i;
            double wtemp, wr, wpr, wpi, wi, theta;
            double tempr, tempi;

            n = nn << 1;
            j = 1;
            for (i = 1; i < n; i += 2)
            {
                if (j > i)
                {
                    tempr = data[j];
                    data[j] = data[i];
                    data[i] = tempr;
                    tempr = data[j + 1];
                    data[j + 1] = data[i + 1];
                    data[i + 1] = tempr;
                }
                m = nn;
                while (m >= 2 && j > m)
                {
                    j -= m;
                    m >>= 1;
                }
                j += m;
            }
            // Each pass doubles mmax, the span of the sub-transforms being merged. wr and wi
            // advance by a recurrence with wpr = -2sin²(θ/2), which equals cos θ - 1, to keep
            // rounding small.
            mmax = 2;
            while (n > mmax)
            {
                istep = mmax << 1;
                theta = isign * (2 * Math.PI / mmax);
                wtemp = Math.Sin(0.5 * theta);
                wpr = -2.0 * wtemp * wtemp;
                wpi = Math.Sin(theta);
                wr = 1.0;
                wi = 0.0;
                for (m = 1; m < mmax; m += 2)
                {
                    for (i = m; i <= n - mmax - 1; i += istep)
                    {
                        j = i + mmax;
                        tempr = wr * data[j] - wi * data[j + 1];
                        tempi = wr * data[j + 1] + wi * data[j];
                        data[j] = data[i] - tempr;
                        data[j + 1] = data[i + 1] - tempi;
                        data[i] += tempr;
                        data[i + 1] += tempi;
                    }
                    wr = (wtemp = wr) * wpr - wi * wpi + wr;
                    wi = wi * wpr + wtemp * wpi + wi;
                }
                mmax = istep;
            }
        }
    }
}
