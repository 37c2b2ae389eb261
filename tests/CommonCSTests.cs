/*
 * Checks the CommonCS pieces against real files and sockets: the settings round trip, reading the
 * client settings file, the trace log format, the statistics helpers, and both socket clients
 * against a local echo server. The settings and trace tests use config.xml and trace.log beside
 * the Config assembly; the settings test restores its file afterwards. ClientConfig is static, so
 * the address, port and name that one test sets stay in place for the next test that reads them.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommonCS;
using Xunit;

namespace Tests
{
    public class CommonCSTests
    {
        /// <summary>
        /// The tests expect config.xml and trace.log in the folder that holds the Config assembly.
        /// </summary>
        static string OutDir { get { return Path.GetDirectoryName(typeof(Config).Assembly.Location); } }

        [Fact]
        public void ConfigSaveWritesEveryFieldThatLoadReadsBack()
        {
            string file = Path.Combine(OutDir, "config.xml");
            // The current file is kept and written back in finally, so a run leaves the settings
            // as it found them. The file must already exist or ReadAllText throws.
            string before = File.ReadAllText(file);
            try
            {
                Config cfg = new Config { Deviation = 1234, TraceLevel = 3, PauseWindow = 150, SegmentLength = 7000, Locale = "ru-RU",
                    SpellCheckerLocale = "en-US", ApplicationType = "client", ServerURL = "tcp://127.0.0.1:9000/R", ChannelType = "tcp",
                    Port = 9000, DetectSpeakerChange = true };
                cfg.Save();
                Config read = new Config();
                read.Load();
                // Boxed values also compare by type, so PauseWindow has to come back as the double
                // 150.0, not as an int.
                Assert.Equal(new object[] { 1234, 3, 150.0, 7000, "ru-RU", "en-US", "client", "tcp://127.0.0.1:9000/R", "tcp", 9000, true },
                    new object[] { read.Deviation, read.TraceLevel, read.PauseWindow, read.SegmentLength, read.Locale, read.SpellCheckerLocale,
                        read.ApplicationType, read.ServerURL, read.ChannelType, read.Port, read.DetectSpeakerChange });
            }
            finally { File.WriteAllText(file, before); }
        }

        [Fact]
        public void ClientConfigLoadsFromTheWorkingFolderAndStopsAtAMissingElement()
        {
            // Each run gets a fresh folder under the temp path, because ClientConfig.Load reads
            // Config.xml from the current directory.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string cwd = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = dir;
                File.WriteAllText("Config.xml", "<c><TraceLevel>2</TraceLevel><ConnectionString>db</ConnectionString><ServerAddress>127.0.0.1</ServerAddress><ServerPort>8099</ServerPort><ClientName>anna</ClientName></c>");
                ClientConfig.Load();
                Assert.Equal("127.0.0.1:8099 anna", ClientConfig.ServerAddress + ":" + ClientConfig.ServerPort + " " + ClientConfig.ClientName);

                // This file leaves out ServerAddress. TraceLevel, read before the gap, becomes 5,
                // but ClientName, which comes after it, keeps its earlier value, which shows that
                // Load stops at the first missing element.
                File.WriteAllText("Config.xml", "<c><TraceLevel>5</TraceLevel><ConnectionString>x</ConnectionString><ServerPort>1</ServerPort><ClientName>bob</ClientName></c>");
                ClientConfig.Load();
                Assert.Equal(5, ClientConfig.TraceLevel);
                Assert.Equal("anna", ClientConfig.ClientName);
            }
            finally { Environment.CurrentDirectory = cwd; }
        }

        [Fact]
        public void LoggerEmptiesTheTraceAndAppendsLinesWithTheUtcTime()
        {
            string log = Path.Combine(OutDir, "trace.log");
            File.WriteAllText(log, "old\n");
            Logger.OpenTraceFile();
            Assert.Equal("", File.ReadAllText(log));

            DateTime now = DateTime.UtcNow;
            Logger.Trace(4, "segment found");
            string[] lines = File.ReadAllLines(log);
            Assert.Single(lines);
            string[] parts = lines[0].Split('\t');
            // The stamp starts with the UTC day, month and year without leading zeros, then two
            // spaces and the hour. Only that prefix is compared, so minutes and seconds can
            // differ.
            Assert.StartsWith(now.Day + "/" + now.Month + "/" + now.Year + "  " + now.Hour + ":", parts[0]);
            // Fields are separated by tabs: time, trace level, message.
            Assert.Equal(new[] { "4", "segment found" }, new[] { parts[1], parts[2] });
        }

        [Fact]
        public void CalculationsGiveAveragesAndVariances()
        {
            // (1 + 2 + 3 + 4) / 4 = 2.5.
            Assert.Equal(2.5, Calculations.Average(new[] { 1, 2, 3, 4 }));
            Assert.Equal(0.5, Calculations.Average(new[] { 0.25, 0.75 }));
            // (1 + 4 + 9) / 3 = 14/3, compared to 10 decimal places because the division does not
            // come out exact.
            Assert.Equal(14.0 / 3, Calculations.AverageSquared(new[] { 1, 2, 3 }), 10);
            // The mean is 5 and the squared deviations 9, 1, 1, 1, 0, 0, 4, 16 sum to 32, so 32 /
            // 8 = 4 is the variance, not its root. For the approximate value below, 2, 4, 5, 7
            // have mean 4.5 and squares 6.25, 0.25, 0.25, 6.25, which gives 13 / 4 = 3.25.
            Assert.Equal(4.0, Calculations.Deviation(new[] { 2, 4, 4, 4, 5, 5, 7, 9 }));
            // Every other value: 2, 4, 5, 7.
            Assert.Equal(3.25, Calculations.ApproxDeviation(new[] { 2, 4, 4, 4, 5, 5, 7, 9 }));

            // Sums and squares past the range of int.
            Assert.Equal(2e9, Calculations.Average(new[] { 2000000000, 2000000000 }));
            // 50000 squared is 2.5e9, which is above int.MaxValue.
            Assert.Equal(2.5e9, Calculations.AverageSquared(new[] { 50000 }));
            // The mean is 50000, and each value is 10000 away from it, so the result is 1e8.
            Assert.Equal(1e8, Calculations.Deviation(new[] { 40000, 60000 }));
            // Taking every other value leaves 40000 and 60000, which gives the same 1e8.
            Assert.Equal(1e8, Calculations.ApproxDeviation(new[] { 40000, 0, 60000 }));
        }

        /// <summary>
        /// Collects each text the client would display, so the test thread can wait for replies
        /// that arrive on the receiving thread.
        /// </summary>
        class RecordingForm : ClientForm
        {
            public BlockingCollection<string> Lines = new BlockingCollection<string>();
            public override void UpdateUI(string text) { Lines.Add(text); }

            public string WaitFor(string part)
            {
                string line;
                // Each TryTake waits up to 10 seconds. Lines without the part are discarded, and
                // null means a wait timed out before a match arrived.
                while (Lines.TryTake(out line, 10000))
                    if (line.Contains(part)) return line;
                return null;
            }
        }

        [Fact]
        public void SocketClientConnectsSendsWhileReceivingAndCloses()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            BlockingCollection<string> received = new BlockingCollection<string>();
            int accepted = 0;
            // Records each chunk it reads and echoes it with <EOL> appended, using one background
            // thread per accepted socket. listener.Stop in finally makes AcceptSocket throw a
            // SocketException, which ends the loop.
            Thread server = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Socket s = listener.AcceptSocket();
                        Interlocked.Increment(ref accepted);
                        new Thread(() =>
                        {
                            byte[] buf = new byte[256];
                            int n;
                            try
                            {
                                // Receive returns 0 once the client has closed its side.
                                while ((n = s.Receive(buf)) > 0)
                                {
                                    string text = Encoding.ASCII.GetString(buf, 0, n);
                                    received.Add(text);
                                    s.Send(Encoding.ASCII.GetBytes(text + "<EOL>"));
                                }
                            }
                            catch (SocketException) { }
                        }) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true };
            server.Start();
            try
            {
                // ClientConfig is static, so these values reach the processor and also stay set
                // afterwards.
                ClientConfig.ServerAddress = "127.0.0.1";
                ClientConfig.ServerPort = ((IPEndPoint)listener.LocalEndpoint).Port;
                ClientConfig.ClientName = "tester";
                RecordingForm form = new RecordingForm();
                ClientSocketProcessor processor = new ClientSocketProcessor(form);

                processor.Connect();
                // Connect alone sends the connect message, tagged with the client name.
                Assert.Equal("CLIENT_CONNECT tester <EOF>", received.Take(new CancellationTokenSource(10000).Token));
                processor.Receive();
                // The echo reaches the form through UpdateUI, called from the receiving side that
                // Receive started.
                Assert.NotNull(form.WaitFor("CLIENT_CONNECT tester <EOF><EOL>"));

                processor.Send("hello server <EOF>");
                Assert.Equal("hello server <EOF>", received.Take(new CancellationTokenSource(10000).Token));
                Assert.NotNull(form.WaitFor("hello server <EOF><EOL>"));

                processor.Close();
                string last;
                // Other messages may still be queued, so they are skipped until the disconnect
                // message arrives.
                do last = received.Take(new CancellationTokenSource(10000).Token); while (!last.StartsWith("CLIENT_DISCONNECT"));
                Assert.Equal("CLIENT_DISCONNECT tester <EOF>", last);
                // Connect, the send while receiving and Close each made one connection.
                Assert.Equal(3, accepted);
                // After Close, no receiving thread remains.
                Assert.Null(processor.ReceivingThread);

                // AsynchronousClient reads the same static settings. StartClient connects, and
                // after EndClient the socket is no longer connected.
                AsynchronousClient other = new AsynchronousClient(form);
                other.StartClient();
                other.EndClient();
                Assert.False(other.client.Connected);
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void SocketClientThrowsWhenTheServerDoesNotAnswer()
        {
            // Takes a free port and releases it again, so nothing listens there and the connect is
            // refused.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ClientConfig.ServerAddress = "127.0.0.1";
            ClientConfig.ServerPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Assert.Throws<SocketException>(() => new AsynchronousClient(new ClientForm()).StartClient());
        }
    }
}
