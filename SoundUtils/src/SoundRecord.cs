/*
 * Loads a large sound and cuts it into segments at quiet stretches. SplitToSegments splits the
 * samples into fixed windows and marks a window as a pause when its standard deviation is below
 * Deviation. It then merges touching pause windows into spans and starts a new segment at the
 * first span that lies at least SegmentLength past the current start. With DetectSpeakerChange on,
 * it also compares audio on both sides of each pause and stores strong peaks as PauseMarks on the
 * segments. A sound must be loaded before splitting, and an optional BackgroundWorker receives
 * progress and can cancel the scan.
 */
using System;
using System.Collections.Generic;
using CommonVB;
using System.ComponentModel;


namespace SoundUtils {
	/// <summary>
	/// A large sound file. 
	/// </summary>
	public class SoundRecord {
		#region public properties

		/// <summary>
		/// The sound itself. 
		/// </summary>
		public LargeMySound Sound {
			get { return lSound; }
			set { lSound = value; }
		}
		private LargeMySound lSound;

		/// <summary>
		/// A list of segments, which were extracted
		/// </summary>
		public List<SoundSegment> Segments {
			get { return lSegments; }
			set { lSegments = value; }
		}
		/// <summary>
		/// Starts empty; each completed SplitToSegments run clears the list and refills it.
		/// </summary>
		private List<SoundSegment> lSegments = new List<SoundSegment>();


		/// <summary>
		/// Maximum standard deviation for a pause 
		/// </summary>
		public int Deviation {
			get { return lDeviation; }
			set { lDeviation = value; }
		}
		/// <summary>
		/// A window counts as a pause only if its deviation is strictly below this value; 0 makes
		/// SplitToSegments compute it with CalculateDeviation first.
		/// </summary>
		private int lDeviation = 1000000;

		/// <summary>
		/// Minimum segment length in milliseconds
		/// </summary>
		public int SegmentLength {
			get { return lSegmentLength; }
			set { lSegmentLength = value; }
		}
		/// <summary>
		/// Converted to samples in SplitToSegments: at 44100 Hz, 5000 ms gives 220500 samples.
		/// </summary>
		private int lSegmentLength = 5000;

		/// <summary>
		/// Window size in milliseconds. Pause exists if all samples fit the window have deviation not greater than Deviation.
		/// </summary>
		public double PauseWindow {
			get { return lPauseWindow; }
			set { lPauseWindow = value; }
		}
		/// <summary>
		/// At 44100 Hz, 100 ms gives (int)(0.1 * 44100) = 4410 samples per window.
		/// </summary>
		private double lPauseWindow = 100;
		#endregion


		/// <summary>
		/// Minumum distance between speaker changes in samples
		/// </summary>
		public double SpChangeDistance = 1000; //Minimal distance between speaker change (1/44100 of sec) 

		/// <summary>
		/// Switch to set speaker change detection on (false by default). May take considerably more time.
		/// Works not very well.
		/// </summary>
		public bool DetectSpeakerChange = false;

		/// <summary>
		/// used to display progress while extracting the segments
		/// </summary>
		public BackgroundWorker bgWorker {
			get { return worker; }
			set { worker = value; }
		}
		/// <summary>
		/// Null means SplitToSegments reports no progress and cannot be cancelled.
		/// </summary>
		private BackgroundWorker worker;

		/// <summary>
		/// Simple constructor
		/// </summary>
		public SoundRecord() { }

		/// <summary>
		/// Constructor which reads the file and splits it
		/// </summary>
		/// <param name="File">Path to a wav file</param>
		public SoundRecord(string File) { Load(File, true); }


		/// <summary>
		/// Loads the wav file into memory as a byte array. Split it if wanted
		/// </summary>
		/// <param name="File">Full path to wav file</param>
		/// <param name="split">if true the sound will determine pauses and split the sound on segments.</param>
		public void Load(string File, bool split) {
			// A failed load is traced at level 1 and not rethrown, so lSound keeps its earlier
			// value.
			try {
				lSound = new LargeMySound(File);
			} catch (Exception e) {
				CommonCS.Logger.Trace(1, e.ToString());
			}
			// The split runs even when the load above failed.
			if (split)
				SplitToSegments();
		}

		/// <summary>
		/// Returns twice the smallest window deviation found in the scanned range, for use as the
		/// pause threshold.
		/// </summary>
		private double CalculateDeviation() {
			// If no full window fits in the range, dev0 keeps this starting value and 20000000 is
			// returned.
			double dev0 = 10000000, dev;
			int start, end;
				// A sound over 40 seconds is scanned only for 20 seconds from its midpoint: 60
				// minutes at 44100 Hz gives start 79380000 and end 80262000.
				if (Sound.Length > Sound.SamplingRate * 40)
				{
					//Operations on huge arrays take to much time
					start = Sound.Length / 2;
					end = start + Sound.SamplingRate * 20;
				}
				else
				{
					start = 0;
					end = Sound.Length;
				}
			
			// Uses the same window size formula as SplitToSegments, so thresholds match the
			// windows they are tested against.
			int PausePieceSize = (int)(1.0 * PauseWindow / 1000 * Sound.SamplingRate);
			
			// Windows do not overlap, and a trailing piece shorter than one window is not
			// measured.
			for (int i = start; i <= end - PausePieceSize; i += PausePieceSize)
			{
				int[] y = Sound.GetSegments(i, i + PausePieceSize);
				dev = CommonCS.Calculations.Deviation(y);
				CommonCS.Logger.Trace(1, "Deviation: " + dev);
				if (dev < dev0)
				{
					dev0 = dev;

				}
			}
			// Doubling gives headroom above the quietest window: a minimum of 1500 becomes a
			// threshold of 3000.
			dev0 = dev0 * 2;
			return dev0;
		}


        /***********************************************************************/
        public void SplitToSegments()
        {

            // Any exception in the pass is traced and shown in a message box, not rethrown.
            try
            {
                CommonCS.Logger.OpenTraceFile();
                List<int> pauses = new List<int>();
                int PausePieceSize = (int)(1.0 * PauseWindow / 1000 * Sound.SamplingRate);
                CommonCS.Logger.Trace(4, "Sound loaded\nSampling rate: " + Sound.SamplingRate + "\nNumber of samples: " + Sound.Length);

                // The computed threshold is written back to Deviation, so later splits reuse it
                // instead of computing it again.
                if (Deviation == 0)
                    Deviation = (int)CalculateDeviation();
                for (int i = 0; i <= Sound.Length - PausePieceSize; i += PausePieceSize)
                {
                    int[] y = Sound.GetSegments(i, i + PausePieceSize);
                    double Dev = 0;

                    // Rates of 22050 Hz and above use ApproxDeviation; lower rates use the full
                    // Deviation.
                    if (Sound.SamplingRate >= 22050)
                        Dev = CommonCS.Calculations.ApproxDeviation(y);
                    else
                        Dev = CommonCS.Calculations.Deviation(y);

                    CommonCS.Logger.Trace(6, Dev.ToString());

                    if (Dev < Deviation)
                    {
                        // pauses holds the start samples of quiet windows in ascending order.
                        pauses.Add(i);
                        CommonCS.Logger.Trace(6, "pause detected at sample " + i);
                    }
                    // Percent from the window start: window 2205000 of 4410000 samples reports 50.
                    int val = (int)(1.0 * i / Sound.Length * 100.0);
                    if (worker != null)
                    {
                        worker.ReportProgress(val);
                        // Returning here skips rebuilding Segments and the CloseStream call.
                        if (worker.CancellationPending)
                            return;
                    }
                }
                // PauseBegins[i] and PauseEnds[i] form one merged pause span, and SegBegins and
                // SegEnds form one segment.
                List<int> PauseBegins = new List<int>();
                List<int> PauseEnds = new List<int>();
                List<int> SegBegins = new List<int>();
                List<int> SegEnds = new List<int>();

                if (pauses.Count > 0)
                {
                    /***********************               Last Pause                *******************/
                    // Checks the stretch after the last quiet window as one extra piece.
                    int[] lastPiece = Sound.GetSegments(pauses[pauses.Count - 1] + PausePieceSize, Sound.Length);
                    // Measures everything after the last quiet window with the full Deviation at
                    // any rate; if it is quiet, a start right after that window is added and
                    // merges into the same span.
                    if (CommonCS.Calculations.Deviation(lastPiece) < Deviation)
                    {
                        pauses.Add(pauses[pauses.Count - 1] + PausePieceSize);
                        CommonCS.Logger.Trace(6, "pause detected at sample " + pauses[pauses.Count - 1]);
                    }
                    /***********************              All Pauses                *******************/
                    PauseBegins.Add(pauses[0]);
                    PauseEnds.Add(pauses[0] + PausePieceSize);

                    // Because windows step by their own size, a window starting at the current
                    // span's end extends the span; a later one opens a new span. With size 4410,
                    // windows 0, 4410, 8820 and 17640 give spans 0–13230 and 17640–22050.
                    for (int i = 1; i < pauses.Count; i++)
                    {
                        if (pauses[i] <= PauseEnds[PauseEnds.Count - 1])
                        {
                            PauseEnds.RemoveAt(PauseEnds.Count - 1);
                            // Span ends are clamped to Sound.Length.
                            if (pauses[i] + PausePieceSize < Sound.Length)
                                PauseEnds.Add(pauses[i] + PausePieceSize);
                            else
                                PauseEnds.Add(Sound.Length);
                        }
                        else
                        {
                            PauseBegins.Add(pauses[i]);
                            if (pauses[i] + PausePieceSize < Sound.Length)
                                PauseEnds.Add(pauses[i] + PausePieceSize);
                            else
                                PauseEnds.Add(Sound.Length);
                        }
                    }
                    /***********************              merging Pauses                *******************/
                    for (int i = 0; i < PauseBegins.Count; i++)
                    {
                        CommonCS.Logger.Trace(6, "Pause begins at: " + PauseBegins[i]);
                        CommonCS.Logger.Trace(6, "Pause ends at: " + PauseEnds[i]);
                    }
                    int TrueStart = 0;
                    // A leading pause is dropped: the first segment starts where that pause ends.
                    if (PauseBegins[0] == 0)
                        TrueStart = PauseEnds[0];
                    int SSize = (int)(1.0 * SegmentLength / 1000 * Sound.SamplingRate);
                    // Each pass closes the segment at the first pause that begins at least SSize
                    // after its start. With SSize 220500 and start 13230, that is the first pause
                    // beginning at or after 233730.
                    while (TrueStart < Sound.Length)
                    {
                        SegBegins.Add(TrueStart);
                        int temp = TrueStart;
                        for (int i = 0; i < PauseBegins.Count; i++)
                        {
                            if (PauseBegins[i] >= TrueStart + SSize)
                            {
                                SegEnds.Add(PauseBegins[i]);
                                // The next segment starts at the same pause, so segments are
                                // contiguous and each later pause sits at the head of a segment.
                                TrueStart = PauseBegins[i];
                                break;
                            }
                        }
                        // No pause is far enough ahead, so the last segment runs to the end of the
                        // sound.
                        if (temp == TrueStart)
                            TrueStart = Sound.Length;
                    }
                    // Closes the last begun segment at Sound.Length.
                    SegEnds.Add(Sound.Length);
                    /***********************          All segments           *******************/
                    for (int i = 0; i < SegBegins.Count; i++)
                    {
                        CommonCS.Logger.Trace(6, "Segment begins at: " + SegBegins[i]);
                        CommonCS.Logger.Trace(6, "Segment ends at: " + SegEnds[i]);
                    }
                }
                else
                { //No Pauses - just 1 segment
                    SegBegins.Add(0);
                    SegEnds.Add(Sound.Length);
                }
                // A new split replaces the segments of an earlier one.
                lSegments.Clear();
                for (int i = 0; i < SegBegins.Count; i++)
                {
                    // Segments get only start and end samples here; no audio is copied into them.
                    SoundSegment seg = new SoundSegment(SegBegins[i], SegEnds[i]);
                    lSegments.Add(seg);
                }

                List<int> speakerChanges = new List<int>();
                // Keyed by pause start, so entries stay in ascending sample order.
                SortedList<int, double> distIndex = new SortedList<int, double>();
                if (DetectSpeakerChange)
                {
                    // 131071 samples before each pause start and after each pause end are
                    // compared.
                    int pieceSize = 131071;
                    for (int i = 0; i < PauseBegins.Count; i++)
                    {
                        // Pauses too close to either end of the sound for a full piece are
                        // skipped.
                        if (PauseBegins[i] - pieceSize > 0 && PauseEnds[i] + pieceSize < Sound.Length)
                        {
                            int[] f1 = Sound.GetSegments(PauseBegins[i] - pieceSize, PauseBegins[i]);
                            int[] f2 = Sound.GetSegments(PauseEnds[i], PauseEnds[i] + pieceSize);
                            LorvaVan.MFCC mfcc1 = new LorvaVan.MFCC(f1);
                            LorvaVan.MFCC mfcc2 = new LorvaVan.MFCC(f2);
                            double[] Ceps1 = mfcc1.CepstralVectorWithPitch();
                            double[] Ceps2 = mfcc2.CepstralVectorWithPitch();
                            for (int j = 0; j < Ceps1.Length; j++)
                                CommonCS.Logger.Trace(6, "Ceps1: " + Ceps1[j] + "    Ceps2: " + Ceps2[j]);
                            // Distance between cepstral vectors from LorvaVan.MFCC for the audio
                            // before and after the pause. Keys are distinct because merged spans
                            // never share a start.
                            distIndex.Add(PauseBegins[i], LorvaVan.Distance.Euclidean(Ceps1, Ceps2));
                            CommonCS.Logger.Trace(6, "Distance at the Pause " + PauseBegins[i] + " point: " + LorvaVan.Distance.Euclidean(Ceps1, Ceps2));
                        }
                    }
                    // A pause is a speaker change only if its distance is a strict local peak and
                    // above 18. Distances 10, 25, 12 select the middle pause. The first and last
                    // entries are never selected.
                    for (int i = 0; i < distIndex.Count; i++)
                    {
                        if (i > 0 && i < distIndex.Count - 1)
                        {
                            if (distIndex.Values[i] > distIndex.Values[i + 1] && distIndex.Values[i] > distIndex.Values[i - 1])
                            {
                                if (distIndex.Values[i] > 18)
                                {
                                    speakerChanges.Add(distIndex.Keys[i]);
                                }
                            }
                        }
                    }
                    for (int i = 0; i < speakerChanges.Count; i++)
                        CommonCS.Logger.Trace(6, "Speaker Change at: " + speakerChanges[i]);
                    for (int i = 0; i < lSegments.Count; i++)
                    {
                        for (int j = 0; j < speakerChanges.Count; j++)
                        {
                            // Both ends are inclusive, and segments end at pause starts, so a
                            // change there is marked in two adjacent segments.
                            if (speakerChanges[j] >= lSegments[i].Start && speakerChanges[j] <= lSegments[i].End)
                            {
                                lSegments[i].PauseMarks.Add(speakerChanges[j]);
                            }
                        }
                    }
                }
                // Reached only after a completed pass, not on cancellation or error.
                Sound.CloseStream();
            }
            catch (Exception e)
            {
                CommonCS.Logger.Trace(1, e.ToString());
                System.Windows.Forms.MessageBox.Show("An error has occured while processing the sound file\n" + e.ToString());
            }
        }
    }
}
