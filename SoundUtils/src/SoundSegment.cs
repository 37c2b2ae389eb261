using System;
using System.Collections.Generic;
using System.Text;
using CommonVB;

namespace SoundUtils {
	/// <summary>
	/// A segment of a sound file.
	/// </summary>
	public class SoundSegment {
		public enum StatusEnum {Finished, NotStarted, Started, Problem, Locked};

		private MySound lSound;
		private int lStart;
		private int lEnd;
		private string lRtf;
		private string lPlainText;
		private List<int> lPauseMarks;

		#region public properties

		/// <summary>
		/// Sound represented as byte array
		/// </summary>
		public MySound Sound {
			set { lSound = value; }
			get { return lSound; }
		}

		/// <summary>
		/// Starting position of the segment in a large file in samples
		/// </summary>
		public int Start {
			set { lStart = value; }
			get { return lStart; }
		}

		/// <summary>
		/// Ending position of the segment in a large file in samples
		/// </summary>
		public int End {
			set { lEnd = value; }
			get { return lEnd; }
		}

		/// <summary>
		/// Text associated with the segment and formatted as rich text. 
		/// </summary>
		public string Rtf {
			set { lRtf = value; }
			get { return lRtf; }
		}

		/// <summary>
		/// Text associated with the segment.
		/// </summary>
		public string PlainText {
			get { return lPlainText; }
			set { lPlainText = value; }
		}

		/// <summary>
		/// Some special info about locations useful for transcription or speaker detection
		/// </summary>
		public List<int> PauseMarks {
			set { lPauseMarks = value; }
			get { return lPauseMarks; }
		}
		#endregion


		/// <summary>
		/// Status of the segment being transcribed.
		/// </summary>
		public StatusEnum Status {
			set { lStatus = value; }
			get { return lStatus; }

		}

		/// <summary>
		/// Volume of the segment's sound. 1 is normal. 
		/// </summary>
		public int Volume {
			// Rescaling runs before lVolume changes because it divides by the old volume and
			// multiplies by the new one. A stored 0 makes the next rescale divide by zero.
			set { ResetAndIncrease(value); lVolume = value; }
			get { return lVolume; }
		}
		
		private StatusEnum lStatus = StatusEnum.NotStarted;
		private int lVolume = 1;


        public SoundSegment(MySound snd)
        {
			lSound = snd;
		}


        public SoundSegment(byte[] SndArray)
        {
            MySound newSound = new MySound(SndArray);
            lSound = newSound;
            PauseMarks = new List<int>();
        }


        /// <summary>
        /// Sound stays null until ExtractSegmentSound is called.
        /// </summary>
        public SoundSegment(int begin, int end)
        {
            InitializeSound(begin, end);
        }


        public SoundSegment(int begin, int end, string text, int volume)
        {
            InitializeSound(begin, end);
            lRtf = text;
            lVolume = volume;
        }

        private void InitializeSound(int begin, int end)
        {
			Start = begin;
			End = end;
			PauseMarks = new List<int>();
		}

        public void ExtractSegmentSound(MySound Snd)
        {
			// A 44-byte WAV header plus the segment's samples. For example, 1000 samples at 2
			// bytes each give 2044 bytes.
			byte[] NewSound = new byte[(End - Start) * Snd.NByteSempl + 44];
			int i;
			// Copies the first 40 header bytes, then writes the data chunk size little-endian into
			// bytes 40 to 43.
			for (i = 0; i < 40; i++)
				NewSound[i] = Snd.SoundArray[i];

			byte[] LB = BitConverter.GetBytes((End - Start) * Snd.NByteSempl);
			NewSound[40] = LB[0];
			NewSound[41] = LB[1];
			NewSound[42] = LB[2];
			NewSound[43] = LB[3];
			int NewIndex = 44;
			for (i = Start; i < End; i++)
            {
				for (int j = 0; j < Snd.NByteSempl; j++)
                {
					if (NewIndex + j < NewSound.Length)
						NewSound[NewIndex + j] = Snd.SoundArray[i * Snd.NByteSempl + j + 44];
				}
				NewIndex = NewIndex + Snd.NByteSempl;
			}
			Sound = new MySound(NewSound);
			// Applies the segment's stored volume to the newly extracted samples.
			this.IncreaseVolume();

        }

		//Suppose we deal with a sound piece which fully can be stored in RAM
        public void ExtractSegmentSound(LargeMySound Snd)
        {
			byte[] NewSound = new byte[(End - Start) * Snd.NByteSempl + 44];

			for (int i = 0; i < 40; i++)
				NewSound[i] = Snd.Header[i];


			byte[] LB = BitConverter.GetBytes((End - Start) * Snd.NByteSempl);
			NewSound[40] = LB[0];
			NewSound[41] = LB[1];
			NewSound[42] = LB[2];
			NewSound[43] = LB[3];
			int NewIndex = 44;
			// One int per sample. Each one is cut to its lowest NByteSempl bytes in little-endian
			// order.
			int[] intArray = Snd.GetSegments(Start, End);
			for (int i = Start; i < End; i++)
			{
				byte[] x = BitConverter.GetBytes(intArray[i - Start]);
				for (int j = 0; j < Snd.NByteSempl; j++)
				{
					if (NewIndex + j < NewSound.Length)
						NewSound[NewIndex + j] = x[j];
				}
				NewIndex = NewIndex + Snd.NByteSempl;
			}
			Sound = new MySound(NewSound);
			this.IncreaseVolume();
		}


        public void IncreaseVolume()
        {
			if (Sound != null)
				for (int i = 0; i < Sound.Samples.Length; i +=1)
					Sound.Samples[i] =   Sound.Samples[i]*lVolume;
		}

        public void ResetVolume()
        {
			if (Sound != null)
				for (int i = 0; i < Sound.Samples.Length; i += 1)
					Sound.Samples[i] =   Sound.Samples[i]/lVolume;
		}

        private void ResetAndIncrease(int volume)
        {
			if (Sound != null)
			{
				byte[] NewArray = new byte[Sound.SoundArray.Length];
				for (int i = 0; i < Sound.Samples.Length; i++)
				{
					// Divides by the still-current lVolume before the setter stores the new one.
					Sound.Samples[i] = (Sound.Samples[i] / lVolume) * volume;
					System.Array.Copy(Sound.SoundArray, NewArray, 44);

					byte[] x = BitConverter.GetBytes(Sound.Samples[i]);
					// Only the sample's own bytes, and only for the samples the data holds.
					if (44 + (i + 1) * Sound.NByteSempl <= NewArray.Length)
						System.Array.Copy(x, 0, NewArray, 44 + i*Sound.NByteSempl, Sound.NByteSempl);
				}
				Sound.SoundArray = NewArray;
			}
		}
	}
}
