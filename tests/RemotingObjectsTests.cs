/*
 * Serves a SoundRecord over .NET Remoting on a local TCP channel and uses it through a client
 * proxy. Segments are handed out one at a time. Text, status and sound pass through the remote
 * segments back to the record, and each change raises RecordChanged on the server object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using CommonVB;
using RemotingObjects;
using SoundUtils;
using Xunit;

namespace Tests
{
    public class RemotingObjectsTests
    {
        [Fact]
        public void RemoteRecordHandsOutEachSegmentOnceAndTakesBackItsTextAndStatus()
        {
            // Binding to port 0 lets the system pick a free port, which is then released for the
            // channel; the channel is unregistered in finally so a later registration can succeed.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            TcpChannel channel = new TcpChannel(port);
            ChannelServices.RegisterChannel(channel, false);
            try
            {
                short[] ramp = Enumerable.Range(0, 3000).Select(i => (short)i).ToArray();
                SoundRecord record = new SoundRecord();
                record.Load(Wav.Write(ramp, 1, 8000), false);
                record.Segments.Add(new SoundSegment(0, 1000));
                record.Segments.Add(new SoundSegment(1000, 3000));
                RemoteRecord.Instance.Create(record);
                int changes = 0;
                RemoteRecord.RecordChangedHandler count = () => changes++;
                RemoteRecord.Instance.RecordChanged += count;
                // Marshal publishes the shared singleton under the URI the client uses below;
                // Create has already given it the record.
                RemotingServices.Marshal(RemoteRecord.Instance, "RemoteRecord");

                RemoteRecord remote = (RemoteRecord)Activator.GetObject(typeof(RemoteRecord), "tcp://127.0.0.1:" + port + "/RemoteRecord");
                Assert.True(RemotingServices.IsTransparentProxy(remote));
                RemoteSegment first = remote.GetNextSegment();
                RemoteSegment second = remote.GetNextSegment();
                // Each segment is given out once and marked Started, with one change event per
                // handout; a third call finds none left and returns null.
                Assert.Null(remote.GetNextSegment());
                Assert.Equal(new[] { SoundSegment.StatusEnum.Started, SoundSegment.StatusEnum.Started }, record.Segments.Select(s => s.Status).ToArray());
                Assert.Equal(2, changes);

                second.Text = @"{\rtf1 two}";
                Assert.Equal(@"{\rtf1 two}", record.Segments[1].Rtf);
                // Setting Text through the proxy stores it as the record segment's Rtf and counts
                // as one more change.
                Assert.Equal(3, changes);
                second.Status = SoundSegment.StatusEnum.Finished;
                Assert.Equal(SoundSegment.StatusEnum.Finished, record.Segments[1].Status);
                Assert.Equal(4, changes);

                MySound sound = second.GetMySound();
                Assert.Equal(8000, sound.SamplingRate);
                // The second segment's sound starts at sample 1000 of the ramp and keeps the 8000
                // Hz rate.
                Assert.Equal(Enumerable.Range(1000, 1990), sound.Samples.Take(1990));
                Assert.NotNull(first.GetSound());

                // With nobody listening, a segment is still handed out.
                RemoteRecord.Instance.RecordChanged -= count;
                record.Segments.Add(new SoundSegment(2000, 3000));
                Assert.NotNull(remote.GetNextSegment());
            }
            finally { ChannelServices.UnregisterChannel(channel); }
        }
    }
}
