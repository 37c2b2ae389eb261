using CommonVB;
using System.Collections.Generic;
using System.ComponentModel;

namespace SoundUtils
{
    /// <summary>
    /// A large sound file. 
    /// </summary>
    public class LargeSoundRecord
    {
        /// <summary>
        /// Holds a large sound and the segments taken from it. No loading or splitting code is
        /// shown here.
        /// </summary>
        private LargeMySound lSound;
        private List<SoundSegment> lSegments = new List<SoundSegment>();

        /// <summary>
        /// May be null; code reporting progress through it has to check.
        /// </summary>
        private BackgroundWorker worker;

        /// <summary>
        /// The sound itself. 
        /// </summary>
        public LargeMySound Sound
        {
            set { lSound = value; }
            get { return lSound; }
        }

        /// <summary>
        /// A list of segments, which were extracted
        /// </summary>
        public List<SoundSegment> Segments
        {
            set { lSegments = value; }
            get { return lSegments; }
        }

        /// <summary>
        /// used to display progress while extracting the segments
        /// </summary>
        public BackgroundWorker bgWorker
        {
            get { return worker; }
            set { worker = value; }
        }
    }
}
