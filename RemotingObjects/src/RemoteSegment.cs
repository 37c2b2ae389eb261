#region using
using System;

using System.Runtime.Serialization.Formatters;

using SoundUtils;
using CommonVB;


#endregion using

namespace RemotingObjects
{
	/// <summary>
	/// Handed to remote clients by reference, so property and method calls run on the host and act
	/// on the host's segment object.
	/// </summary>
	public class RemoteSegment:System.MarshalByRefObject
	{
		
		private SoundSegment segment;
		private RemoteRecord Record;
		private int SegmentNumber;
		
		public SoundSegment.StatusEnum Status
		{
			get
			{
				return segment.Status ;
			}
			set
			{
				// The owning record is told first, while the status still differs, so it reports the
				// change; the local segment, the same object in a local host, then holds it too.
				Record.SetSegmentStatus(SegmentNumber , value) ;
				segment.Status =value ;
				}
			}

		  public string Text
		{
			get
			{
				return segment.Rtf ;
			}
			set
			{
				segment.Rtf= value;
				Record.SetSegmentText(SegmentNumber , value) ;

				
			}
		}
		  public RemoteSegment(SoundSegment seg, RemoteRecord Rec , int SegmentNum )
		{
			segment = seg ;
			Record = Rec ;
			SegmentNumber = SegmentNum ;
			}
			public RemoteSound GetSound()
		  {
			  return new  RemoteSound(segment.Sound) ;
			  }
			  public MySound GetMySound()
			{
				// The segment's audio is cut from the full recording on each call, so the returned
				// sound reflects the recording as it is now.
				segment.ExtractSegmentSound(Record.Record.Sound) ;
				return segment.Sound ;
				}
		}

	public class RemoteSound:MarshalByRefObject
	{
		MySound Sound ;
		public RemoteSound(MySound Snd)
		{
			Sound=Snd ;
			}
		}

	public class Class1
	{
	
		public Class1()
		{
		}
	}
}
