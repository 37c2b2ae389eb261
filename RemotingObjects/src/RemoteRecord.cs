/*
 * Shares one SoundRecord among remoting clients through a lazily created singleton, which hands
 * out the record's unstarted segments one at a time and stores each segment's status and text,
 * raising RecordChanged after every change. The segment methods read the static instance rather
 * than this object, so the record must be set through Instance.
 */
using System;
using System.Runtime.CompilerServices;
using SoundUtils;

namespace RemotingObjects
{
    public class RemoteRecord : MarshalByRefObject
    {
        private SoundRecord lRecord;

        public SoundUtils.SoundRecord Record
        {
            get
            {
                return lRecord;
            }
            set
            {
                lRecord = value;
            }
        }

        private static RemoteRecord instance;

        public static RemoteRecord Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RemoteRecord();
                }
                return instance;
            }
        }

        public delegate void RecordChangedHandler();

        public event RecordChangedHandler RecordChanged;

        public RemoteRecord()
        {
        }


        public void Create(SoundRecord rec)
        {
            Record = rec;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]    // one client at a time takes a segment
        public RemoteSegment GetNextSegment()
        {
            int i = 0;

            if (instance.Record != null)
            {
                foreach (SoundSegment seg in instance.Record.Segments)
                {
                    // The first NotStarted segment in list order wins; i tracks its position so it
                    // can be addressed by index later.
                    if (seg.Status == SoundSegment.StatusEnum.NotStarted)
                    {
                        // Marking it Started before returning makes the next caller skip it.
                        instance.Record.Segments[i].Status = SoundSegment.StatusEnum.Started;
                        if (instance.RecordChanged != null) instance.RecordChanged();
                        return new RemoteSegment(seg, instance, i);
                    }
                    i++;
                }
            }
            // Null means there is no record or no segment is still NotStarted.
            return null;
        }

        public void SetSegmentStatus(int SegmentNum, SoundSegment.StatusEnum Status)
        {
            // Setting the status a segment already has raises no event.
            if (instance.Record.Segments[SegmentNum].Status != Status)
            {
                instance.Record.Segments[SegmentNum].Status = Status;
                if (instance.RecordChanged != null) instance.RecordChanged();
            }
        }

        public void SetSegmentText(int SegmentNum, string Text)
        {
            // Unlike status, text always raises the event, even when unchanged.
            instance.Record.Segments[SegmentNum].Rtf = Text;
            if (instance.RecordChanged != null) instance.RecordChanged();
        }
    }
}
