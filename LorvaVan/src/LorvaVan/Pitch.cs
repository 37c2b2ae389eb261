/*
 * Estimates the fundamental frequency of each short frame of integer samples by autocorrelation.
 * The constructor derives window, step and FFT sizes from the sample rate and pitch range and
 * precomputes the windows. For each frame, process removes the local mean, applies a Hann window
 * and gets the autocorrelation through a forward and a backward FFT. It then normalizes the
 * autocorrelation and keeps up to maxnCandidates interpolated peaks in a PitchInfo. FrequencyF0
 * holds each frame's strongest kept peak, or 0.
 */
using System;

namespace LorvaVan
{
    public class Pitch
    {
        public double periodsPerWindow = 3;
        public int maxnCandidates = 15;
        public int[] Data;
        public int datalen;
        public double silenceThreshold = 0.03;
        public double voicingThreshold = 0.45;
        public double octaveCost = 0.01;
        public double octaveJumpCost = 0.35;
        public double voicedUnvoicedCost = 0.14;
        public double TimeStep;
        public int dtsamp;
        public double minimumPitch;
        public double maximumPitch;
        public int samplerate;
        public int nFrames;
        public double SampleInterval;
        public double[] Window;
        public double[] HannWindow;
        public double[] Autocorrelation = null;
        public double[] FWindow;
        public int nsampFFT;
        public double dt_window;
        public long nsamp_window;
        public long halfnsamp_window;
        public long nsamp_period;
        public long halfnsamp_period;
        public long brent_ixmax;
        public long brent_depth = 3;
        double interpolation_depth = 0.5;
        PitchInfo PInfo { get; set; }
        PitchInfo[] FramePitches;
        public int maxCandidates;
        public double[] FrequencyF0 = null;

        /// <summary>
        /// With 44100 Hz and a 60 Hz floor: TimeStep is 0.0125 s, dtsamp 552, nsamp_period 735 and
        /// halfnsamp_period 368. The 0.05 s window of 2205 samples is trimmed to the even 2202
        /// (halfnsamp_window 1101), and brent_ixmax is 1101.
        /// </summary>
        public Pitch(int[] Data,int datalen,int SampleRate,double minimumPitch,double maximumPitch)
        {
            samplerate = SampleRate;
            this.datalen = datalen;
            SampleInterval = 1.0 / samplerate;
            TimeStep = periodsPerWindow / minimumPitch / 4;
            dtsamp=(int)Math.Floor(TimeStep*samplerate)+1;
            this.minimumPitch = minimumPitch;
            this.maximumPitch = maximumPitch;
            nsamp_period = (long)Math.Floor(samplerate / minimumPitch);
            halfnsamp_period = nsamp_period/2 +1;
            dt_window = periodsPerWindow / minimumPitch;
            nsamp_window = (long)Math.Floor(dt_window * samplerate);
            halfnsamp_window = nsamp_window / 2 - 1;
            nsamp_window = halfnsamp_window * 2;
            brent_ixmax = (long)Math.Floor(nsamp_window * interpolation_depth);
            Autocorrelation = new double[nsamp_window];
            Window = Windows.Window(nsamp_window);
            HannWindow = Windows.Hanning(nsamp_window);
            nsampFFT = 1;
            while (nsampFFT < nsamp_window * (1 + interpolation_depth)) nsampFFT *= 2;
            FWindow = new double[nsampFFT];
            this.Data = Data;

            maxCandidates=-1;
            nFrames = -1;
            FramePitches = null;
            FrequencyF0 = null;
        }
        /// <summary>
        /// Returns 1 when every frame is analysed and 0 on any early exit.
        /// </summary>
        public int process()
        {
            if (halfnsamp_window < 2) // low: shorter than two periods -> should not be possible
            {
                return 0;
            }
            /* If the user wants a pitch floor above Nyquist/periodsPerWindow,
               this means that no analysis window will fit into the sound.
            */
            double duration = 1.0 / samplerate * datalen;
            // A window of periodsPerWindow periods at the floor must fit in the sound: a 60 Hz
            // floor needs at least 0.05 s, 2205 samples at 44100 Hz.
            if (minimumPitch < periodsPerWindow / duration)
            {
                Console.Write("For this Sound, the parameter 'minimum pitch'\n may not be less than " + (periodsPerWindow / duration) + " Hz.");
                return 0;
            }
            double ceiling = maximumPitch;
            /*
               Get ceiling value to Nyquist if higher.
            */
            if (ceiling > 0.5 / SampleInterval)
                ceiling = 0.5 / SampleInterval;
            /*
               Preprocessing.
            */
            long brent_ixmin = (long)Math.Floor(1 / SampleInterval / ceiling);
            if (brent_ixmin < 2)
                brent_ixmin = 2;
            // Longest lag searched is a third of the window plus 2, which is 736 for 2202 samples,
            // so lags reach 735, i.e. 44100/735 = 60 Hz.
            long nsampPeriod = (long)Math.Floor(nsamp_window / periodsPerWindow) + 2;
            if (nsampPeriod > nsamp_window) /* Safety. */
                nsampPeriod = nsamp_window;
            // peak is the largest deviation from the whole signal's mean, so a constant signal
            // counts as silence.
            double mean = 0.0;
            double peak = 0;
            for (long i = 0; i < datalen; i++)
                mean = mean + Data[i];
            mean = mean / datalen;
            for (long i = 0; i < datalen; i++)
            {
                double value = Data[i] - mean;
                if (Math.Abs(value) > peak)
                    peak = Math.Abs(value);
            }
            /*
               Silence?
            */
            if (peak == 0.0) return 0;
            // Frames start every dtsamp samples and each needs a full window: 4410 samples give
            // floor((4410-2202)/552)+1 = 5 frames.
            nFrames = (int)Math.Floor((double)(datalen - nsamp_window) / (double)dtsamp) + 1;
            FramePitches = new PitchInfo[nFrames];
            FrequencyF0 = new double[nFrames];
            for (int iframe = 0; iframe < nFrames; iframe++)
            {
                PInfo = FramePitches[iframe] = new PitchInfo(maxnCandidates);
                double t = iframe * SampleInterval;
                long startSample = dtsamp * iframe;
                // The local mean over two floor periods (1470 samples) is subtracted before
                // windowing so that a DC offset does not dominate the autocorrelation.
                mean=0;
                long start = startSample;
                long end = startSample + 2 * nsamp_period - 1;
                if (start < 0) return 0;
                if (end >= datalen) return 0;
                for (long i = start; i <= end; i++)
                    mean += Data[i];
                mean /= 2 * nsamp_period;

                /*
                    Copy a window to the array FWindow, padded with zeroes if necessary,
                    and multiply by the analysis window.
                */
                start = startSample;
                end = startSample + nsamp_window - 1;
                if (start < 0) return 0;
                if (end >= datalen) return 0;
                int j = 0;
                // FWindow is reused from frame to frame, so it is cleared first: only the first
                // nsamp_window entries are written here, and the padding must be zero.
                Array.Clear(FWindow, 0, FWindow.Length);
                for (long i = start; j < nsamp_window; i++)
                {
                    FWindow[j] = (Data[i] - mean) * HannWindow[j];
                    j++;
                }
                double localPeak = 0;
                // The intensity check covers only the middle of the window, half a floor period
                // either side of its centre: samples 734 to 1469 with the default sizes.
                start = halfnsamp_window + 1 - halfnsamp_period;
                if (start < 1) start = 0;
                end = halfnsamp_window + halfnsamp_period;
                if (end > nsamp_window) end = nsamp_window - 1;
                // start and end lie in the window, which begins at startSample in the data.
                for (long i = start; i <= end; i++)
                {
                    if (Math.Abs(Data[startSample + i]) > localPeak)
                    {
                        localPeak = Math.Abs(Data[startSample + i]);
                    }
                }

                // Intensity is the local peak relative to the global peak, capped at 1; a frame
                // whose middle is all zero is skipped and its FrequencyF0 stays 0.
                PInfo.intensity = localPeak > peak ? 1.0 : localPeak / peak;
                if (localPeak == 0) continue;
                double[] imag = new double[FWindow.Length];
                for (int i = 0; i < FWindow.Length;i++ ) imag[i] = 0.0;
                Fft.slowFFTsub(FWindow, imag, 1);
                /*
                    Compute the autocorrelation.
                */
                for (long i = 0; i < FWindow.Length; i++)
                    FWindow[i] = FWindow[i] * FWindow[i] +
                            imag[i] * imag[i];
                Array.Clear(imag, 0, imag.Length);  /* The power spectrum is real. */
                Fft.slowFFTsub(FWindow, imag, -1); /* Backward transform. */
                // Dividing by FWindow[0], the lag-0 energy, cancels the transform's scale and the
                // frame's loudness. Dividing by Window[i] removes the Hann taper, so
                // Autocorrelation[0] is 1 and a periodic frame peaks near 1 at its period.
                for (long i = 0; i <= brent_ixmax; i++)
                {
                    Autocorrelation[i] = FWindow[i] / (FWindow[0] * Window[i]);
                }

                PInfo.imax[0] = 0;
                double strengthMax = -1E+7;

                // Candidates are local maxima above voicingThreshold; because i < brent_ixmax, i +
                // 1 never passes the last lag filled above.
                for (long i = 1; i < nsampPeriod && i < brent_ixmax; i++)
                {
                    if (Autocorrelation[i] > voicingThreshold && Autocorrelation[i] > Autocorrelation[i - 1] && Autocorrelation[i] >= Autocorrelation[i + 1])
                    {
                        int place = 0;
                        /*
                            Use parabolic interpolation to optimize frequency and strength.
                        */
                        double dr = 0.5 * (Autocorrelation[i + 1] - Autocorrelation[i - 1]);
                        double d2r = 2 * Autocorrelation[i] - Autocorrelation[i - 1] - Autocorrelation[i + 1];
                        double frequency = samplerate /
                                     (i + dr / d2r);
                        if(frequency>ceiling || frequency<minimumPitch) continue;
                        long offset = -brent_ixmax - 1;
                        double strength = Autocorrelation[i] + 0.5 * dr * dr / d2r;
                        // An interpolated strength above 1 is folded back below 1 by taking its
                        // reciprocal.
                        if (strength > 1.0) strength = 1.0 / strength;
                        double localStrength, maximumStrength = 0.0;
                        // Slot 0 is the unvoiced candidate, so new peaks fill slots from 1. When
                        // every slot is taken, the stored peak with the lowest score, strength -
                        // octaveCost·ln(minimumPitch/frequency)·e, is found; the score favours
                        // higher frequencies. The new peak replaces it only if its own score is
                        // higher; otherwise place stays 0 and the peak is dropped.
                        if (PInfo.nCandidates < PInfo.maxnCandidates)
                            place = PInfo.nCandidates++;
                        else
                        {
                            maximumStrength = 1.0;
                            for (int iPeak = 1; iPeak < PInfo.maxnCandidates; iPeak++)
                            {
                                localStrength = PInfo.strength[iPeak] - octaveCost
                                                * Math.Log(minimumPitch / PInfo.frequency[iPeak]) *
                                                Math.E;
                                if (localStrength < maximumStrength)
                                {
                                    maximumStrength = localStrength;
                                    place = iPeak;
                                }
                            }

                            localStrength = strength - octaveCost * Math.Log(minimumPitch / frequency) * Math.E;
                            if (localStrength <= maximumStrength)
                                place = 0;
                        }
                        if (place > 0)
                        {
                            PInfo.frequency[place] = frequency;
                            PInfo.strength[place] = strength;
                            PInfo.imax[place] = (int)i;
                            // FrequencyF0 follows the strongest peak stored so far in this frame.
                            if (strengthMax < strength)
                            {
                                strengthMax = strength;
                                FrequencyF0[iframe] = frequency;
                            }
                        }

                    }
                }
                // maxCandidates ends as the largest candidate count of any frame, slot 0 included.
                if (maxCandidates < PInfo.nCandidates) maxCandidates = PInfo.nCandidates;
            }
            return 1;
        }
        /// <summary>
        /// Computes how many windows of windowDuration fit at timeStep spacing, and the time of the
        /// first, placing the frames symmetrically about the middle of the sound. Returns 0 for a
        /// non-positive duration or step, or a window longer than the sound, else 1. For 0.1 s, a
        /// 0.05 s window and a 0.0125 s step, 5 frames result.
        /// </summary>
        private int Sampled_shortTermAnalysis(double windowDuration, double timeStep, long numberOfFrames, double firstTime)
        {
            if (windowDuration <= 0.0) return 0;
            if (timeStep <= 0.0) return 0;
            double myDuration = 1.0 / samplerate * datalen;
            if (windowDuration > myDuration) return 0;
            numberOfFrames = (long)Math.Floor((myDuration - windowDuration) / timeStep) + 1;
            if (numberOfFrames < 1) return 0;
            double ourMiddleTime = -0.5 * SampleInterval + 0.5 * myDuration;
            double thyDuration = numberOfFrames * timeStep;
            firstTime = ourMiddleTime - 0.5 * thyDuration + 0.5 * timeStep;
            return 1;
        }
    }
    public class Distance
    {
        /// <summary>
        /// Square root of the summed squared differences over vector1's length, so vector2 must be
        /// at least as long; (0,0) to (3,4) gives 5.
        /// </summary>
        public static double Euclidean(double[] vector1, double[] vector2)
        {
            double dist=0;
            for (int i = 0; i < vector1.Length; i++)
            {
                dist += (vector1[i] - vector2[i]) * (vector1[i] - vector2[i]);
            }
            return Math.Sqrt(dist);
        }
    }
}
