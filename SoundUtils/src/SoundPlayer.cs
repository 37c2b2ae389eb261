using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;
using CommonVB;

namespace SoundUtils {
	/// <summary>
	/// Wrapper for DirectX sound classes.
	/// </summary>
	public class SoundPlayer {
		#region public properties
		/// <summary>
		/// The sound that is being played by the player.
		/// </summary>
		public MySound Sound {
			// Each assignment builds a new device and buffer and applies the stored frequency and
			// volume.
			set { lSound = value; InitializePlayer(); }
			get { return lSound; }
		}

		/// <summary>
		/// The sound playing position in samples.
		/// </summary>
		public int Position {
			// DirectSound reports and sets buffer positions as byte offsets.
			get {if (lBuffer != null) return lBuffer.PlayPosition; return 0; }
			set { try { if (lBuffer != null) lBuffer.SetCurrentPosition(value); } catch (Exception) { } }
		}
		/// <summary>
		/// Check if the sound is playing.
		/// </summary>
		public bool IsPlaying {
			// False while there is no buffer: the parentForm-only constructor makes none until Sound is set.
			get {if (lBuffer != null && lBuffer.Status.Playing) return true; else return false;}
		}

		/// <summary>
		/// Playing frequency of the sound in Hz.
		/// </summary>
		public int Frequency {
			get { return lFrequency; }
			set { lFrequency = value; if (lBuffer != null) lBuffer.Frequency = value; }
		}

		/// <summary>
		/// Playing volume of the sound.
		/// </summary>
		public int Volume {
			get { return lVolume; }
			set { lVolume = value; if (lBuffer != null) lBuffer.Volume = value; }
		}
		#endregion


		private int lFrequency = 0;
		private int lVolume = 0;


		public SoundPlayer(MySound Snd, Form parentForm, int Volume, int Frequency) {
			lSound = Snd;
			parent = parentForm;
			// Stored before the buffer is made, so it starts with the values passed.
			lVolume = Volume;
			lFrequency = Frequency;
			InitializePlayer();
		}
		public SoundPlayer(SoundSegment Sgmt, Form parentForm, int Volume, int Frequency) {
			lSound = Sgmt.Sound;
			parent = parentForm;
			lVolume = Volume;
			lFrequency = Frequency;
			InitializePlayer();
		}

		/// <summary>
		/// No buffer exists until Sound is assigned.
		/// </summary>
		public SoundPlayer(Form parentForm) {
			parent = parentForm;
		}

		private void InitializePlayer() {
			lSoundDevice = new Device();
			// The cooperative level needs a window, so parent must not be null.
			lSoundDevice.SetCooperativeLevel(parent, CooperativeLevel.Normal);
			// SoundArray must be a complete WAV image with its header, because SecondaryBuffer
			// parses the format from the stream.
			lSoundStream = new MemoryStream(Sound.SoundArray);
			bufDesc = new BufferDescription();
			bufDesc.ControlPositionNotify = true;
			bufDesc.ControlVolume = true;
			bufDesc.ControlPan = true;
			bufDesc.ControlFrequency = true;
			lBuffer = new SecondaryBuffer(lSoundStream, bufDesc, lSoundDevice);
			lBuffer.Frequency = lFrequency;
			lBuffer.Volume = lVolume;
		}

		public void Play() {
			lBuffer.Play(0, BufferPlayFlags.Default);
		}
		public void Play(int Position) {
			lBuffer.SetCurrentPosition(Position);
			Play();
		}

		public void Pause() {
			lBuffer.Stop();
		}

		/// <summary>
		/// Unlike Pause, rewinds to the start.
		/// </summary>
		public void Stop() {
			lBuffer.Stop();
			lBuffer.SetCurrentPosition(0);
		}

		private MySound lSound;
		private Stream lSoundStream;
		private SecondaryBuffer lBuffer;
		private Notify lNotify;
		private Device lSoundDevice;
		private BufferDescription bufDesc;

		private Form parent;
	}
}
