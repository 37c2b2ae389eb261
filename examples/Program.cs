/*
 * Runs one demonstration, chosen by the first command-line argument, and passes the later
 * arguments as file names. Each case drives one library directly: the socket client fed from
 * console input, sound file reading and the feature vector, splitting a recording with the saved
 * settings and saving it as a project, publishing a record over .NET Remoting and reading its
 * segments back through a proxy, and three Windows Forms hosts for the graph control, the text
 * editor and the word helper. Split and Remote both get their record from SplitWithConfig, which
 * reads the same Config that the settings dialog saves.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;
using CommonCS;
using CommonVB;
using GraphSound;
using RemotingObjects;
using SoundUtils;
using TextHelper;
using TextHelper.TextEngine;

// One short example a library: Examples.exe NAME args (see the README).
class Examples
{
    /// <summary>
    /// Writes whatever the socket client would display to the console without adding line breaks,
    /// so server replies appear as they arrive.
    /// </summary>
    class PrintingForm : ClientForm
    {
        public override void UpdateUI(string text) { Console.Write(text); }
    }

    /// <summary>
    /// Windows Forms needs a single-threaded apartment for the forms and dialogs opened by several
    /// of the cases.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        switch (args[0])
        {
            case "client": Client(); break;
            case "features": Features(args[1]); break;
            case "wav": WavFile(args[1], args[2], args[3]); break;
            case "split": Split(args[1]); break;
            case "remote": Remote(args[1]); break;
            case "graph": Graph(args[1]); break;
            case "editor": Editor(); break;
            case "autotext": AutoTextBox(args[1]); break;
        }
    }

    // Sends each line typed to ServSocket; an empty line closes.
    static void Client()
    {
        // Load reads Config.xml from the working folder into the static ClientConfig settings, and
        // Connect uses the server address, port and client name from there.
        ClientConfig.Load();
        ClientSocketProcessor processor = new ClientSocketProcessor(new PrintingForm());
        processor.Connect();
        // Receive returns at once and keeps handing replies to PrintingForm.UpdateUI while the
        // loop below waits for typed lines.
        processor.Receive();
        string line;
        // ReadLine returns null at the end of piped input, and IsNullOrEmpty treats that like an
        // empty line, so the loop ends either way.
        while (!string.IsNullOrEmpty(line = Console.ReadLine()))
            processor.Send(line + " <EOF>");
        // Close sends the disconnect message and stops the receiving side, as the socket tests
        // check.
        processor.Close();
        // Ends the process through kernel32's ExitProcess (a stand-in here).
        Utils.ExitProcess(0);
    }

    static void Features(string wav)
    {
        MySound sound = new MySound(wav);
        // Finds the largest power of two not above the sample count. For 1000 samples n goes 1, 2,
        // ..., 512 and stops because 1024 > 1000. With no samples n stays 1 and Take yields an
        // empty array.
        int n = 1;
        while (n * 2 <= sound.Samples.Length) n *= 2;
        // Only the first n samples are used, and the rest of the recording is ignored.
        Console.WriteLine(string.Join(" ", DSP.RecognitionEngine.FeatureVectorMFCCPitch(sound.Samples.Take(n).ToArray())));
    }

    static void WavFile(string wav, string second, string joined)
    {
        MySound sound = new MySound(wav);
        Console.WriteLine("{0} channels, {1} Hz, {2} bytes a sample, {3} samples", sound.NChanels, sound.SamplingRate, sound.NByteSempl, sound.Samples.Length);
        // Concatenate gets the second file's full bytes, header included, appends only their data
        // and updates the size fields, as the sound tests show.
        sound.Concatenate(File.ReadAllBytes(second));
        sound.SaveToWavFile(joined);
        sound.PlaySound();
    }

    static SoundRecord SplitWithConfig(string wav)
    {
        // The four splitting values are copied onto the record before Load, because the caller
        // reads Segments right after Load returns.
        Config cfg = new Config();
        cfg.Load();
        SoundRecord record = new SoundRecord { Deviation = cfg.Deviation, PauseWindow = cfg.PauseWindow, SegmentLength = cfg.SegmentLength, DetectSpeakerChange = cfg.DetectSpeakerChange };
        record.Load(wav, true);
        return record;
    }

    static void Split(string file)
    {
        // Changes to the file's folder so that the decoder, the record and the project file all
        // work with bare names, and the output lands beside the input.
        Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
        string wav = Path.ChangeExtension(Path.GetFileName(file), ".wav");
        // EndsWith here is case-sensitive, so only a lower-case .mp3 is decoded. For a .wav input,
        // wav names that same file.
        if (file.EndsWith(".mp3"))
            Console.WriteLine("MP3Decoder: {0}", MP3Decoder.CbMpegAudioDecoder(Path.GetFileName(file), wav, 1, "", IntPtr.Zero));
        SoundRecord record = SplitWithConfig(wav);
        foreach (SoundSegment segment in record.Segments)
            Console.WriteLine("segment {0}-{1}, speaker changes: {2}", segment.Start, segment.End, string.Join(" ", segment.PauseMarks));

        SoundSegment first = record.Segments[0];
        // The segment is given the whole record's sound before it goes to the player.
        first.ExtractSegmentSound(record.Sound);
        SoundPlayer player = new SoundPlayer(first, new Form(), 0, record.Sound.SamplingRate);
        player.Play();
        Console.WriteLine("playing the first segment: {0}", player.IsPlaying);
        // Play and Stop run back to back, so the only sign that playback started is IsPlaying.
        player.Stop();

        // Saves the project as .xml beside the .wav and reads it back, so the printed count shows
        // the segments survived the round trip.
        new StenographyProject(record, wav).SaveToFile(Path.ChangeExtension(wav, ".xml"));
        StenographyProject loaded = new StenographyProject(Path.ChangeExtension(wav, ".xml"));
        Console.WriteLine("project loaded back: {0} segments", loaded.Record.Segments.Count);
    }

    static void Remote(string wav)
    {
        // This Config supplies only the port and the server URL; SplitWithConfig loads its own.
        Config cfg = new Config();
        cfg.Load();
        SoundRecord record = SplitWithConfig(wav);
        // Registering a TCP channel on the configured port lets this same process both serve the
        // record and call it through the proxy below.
        ChannelServices.RegisterChannel(new TcpChannel(cfg.Port), false);
        RemoteRecord.Instance.Create(record);
        // The handler captures the local record and prints every segment's status each time the
        // shared instance raises RecordChanged.
        RemoteRecord.Instance.RecordChanged += () => Console.WriteLine("RecordChanged: " + string.Join(" ", record.Segments.Select(s => s.Status)));
        // Publishes the singleton under the URI RemoteRecord. ServerURL must name this port and
        // URI for the proxy to reach it.
        RemotingServices.Marshal(RemoteRecord.Instance, "RemoteRecord");

        // GetObject only builds a proxy; the connection opens on the first call made through it.
        RemoteRecord remote = (RemoteRecord)Activator.GetObject(typeof(RemoteRecord), cfg.ServerURL);
        RemoteSegment segment;
        // The loop ends when GetNextSegment returns null, and n only numbers the segments in the
        // output.
        for (int n = 0; (segment = remote.GetNextSegment()) != null; n++)
        {
            segment.Text = "segment " + n;
            segment.Status = SoundSegment.StatusEnum.Finished;
            Console.WriteLine("segment {0}: {1} samples", n, segment.GetMySound().Samples.Length);
        }
    }

    static void Graph(string wav)
    {
        Form form = new Form { Width = 800, Height = 200 };
        GraphControl graph = new GraphControl { Dock = DockStyle.Fill, Sound = new MySound(wav) };
        // Each handler prints the graph's whole mark list after the change. Application.Run blocks
        // until the form closes.
        graph.MarkSet += (s, e) => Console.WriteLine("MarkSet: " + string.Join(" ", graph.Marks));
        graph.MarkRemoved += (s, e) => Console.WriteLine("MarkRemoved: " + string.Join(" ", graph.Marks));
        form.Controls.Add(graph);
        Application.Run(form);
    }

    static void Editor()
    {
        Form form = new Form { Width = 600, Height = 400 };
        RalveTro.RalveTro editor = new RalveTro.RalveTro { Dock = DockStyle.Fill };
        ListBox list = new ListBox { Visible = false };
        MenuStrip menu = new MenuStrip();
        menu.Items.Add("Hotstrings...", null, (s, e) => editor.ShowHotstringsDialog());
        menu.Items.Add("Spell check", null, (s, e) => editor.SpellCheck());
        form.Controls.Add(list);
        form.Controls.Add(editor);
        // The menu is added last, so it is docked first and takes the top strip before the editor
        // fills the rest.
        form.Controls.Add(menu);
        editor.autoTextListBox = list;
        Application.Run(form);
    }

    static void AutoTextBox(string lexicon)
    {
        Form form = new Form { Width = 600, Height = 400 };
        TextBox box = new TextBox { Multiline = true, Dock = DockStyle.Fill };
        ListBox list = new ListBox { Visible = false };
        AutoText words = new AutoText();
        // The words are loaded from the lexicon file before the helper is connected to them, the
        // text box and the hidden list.
        words.importFromLexiconFile(lexicon);
        TextBoxHelper helper = new TextBoxHelper(20);
        helper.connectSimpleText = words;
        helper.connectTextBox = box;
        helper.connectFloater = list;
        form.Controls.Add(list);
        form.Controls.Add(box);
        Application.Run(form);
    }
}
