// Stand-in for Managed DirectX's Microsoft.DirectX.DirectSound, which drives a sound device: only
// the members SoundPlayer uses. It plays nothing and keeps the buffer's state: playing or not,
// position, volume and frequency.
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
    public enum CooperativeLevel { Normal }

    public enum BufferPlayFlags { Default }

    public class Device
    {
        public void SetCooperativeLevel(Control owner, CooperativeLevel level)
        {
        }
    }

    public class BufferDescription
    {
        public bool ControlPositionNotify;
        public bool ControlVolume;
        public bool ControlPan;
        public bool ControlFrequency;
    }

    public struct BufferStatus
    {
        public bool Playing;
    }

    public class Notify
    {
    }

    public class SecondaryBuffer
    {
        private BufferStatus status;
        private int position;

        public int Frequency;
        public int Volume;

        public SecondaryBuffer(Stream source, BufferDescription desc, Device parent)
        {
        }

        public BufferStatus Status
        {
            get { return status; }
        }

        public int PlayPosition
        {
            get { return position; }
        }

        public void SetCurrentPosition(int newPosition)
        {
            position = newPosition;
        }

        public void Play(int priority, BufferPlayFlags flags)
        {
            status.Playing = true;
        }

        public void Stop()
        {
            status.Playing = false;
        }
    }
}
