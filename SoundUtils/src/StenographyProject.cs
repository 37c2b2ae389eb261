/*
 * Holds one transcription project: its SoundRecord, wav path, optional video and save state.
 * LoadFromFile reads an XML project, resolves media names against the project file's folder and
 * rebuilds segments with text, RTF, status and volume. SaveToFile writes the same layout, storing
 * only media file names. It then copies flagged media into the project folder, so the names
 * resolve on the next load.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace SoundUtils
{
    /// <summary>
    /// Holds info about the project being played
    /// </summary>
    public class StenographyProject
    {
        private SoundRecord lRecord;
        private string lPathToWavFile;
        private string lFileName;

        /// <summary>
        /// Starts true, and SaveToFile sets it true again; nothing in this class sets it false.
        /// </summary>
        private bool lSaved = true;
        /// <summary>
        /// Null means no video; SaveToFile writes a Video element only when this is set.
        /// </summary>
        private string lVideoFile = null;
        /// <summary>
        /// When set, the next SaveToFile copies the wav into the project folder and then clears the
        /// flag.
        /// </summary>
        private bool lneedToCopySound = false;
        private bool lneedToCopyVideo = false;
        /// <summary>
        /// Set by LoadFromFile when the referenced wav is missing; this class never resets it.
        /// </summary>
        private bool lProblem = false;

        public SoundRecord Record
        {
            set { lRecord = value; }
            get { return lRecord; }
        }

        public string PathToWavFile
        {
            set { lPathToWavFile = value; }
            get { return lPathToWavFile; }
        }

        public string FileName
        {
            set { lFileName = value; }
            get { return lFileName; }
        }

        public  bool Saved
        {
            get { return lSaved; }
            set { lSaved = value; }
        }

        public string VideoFile
        {
            get { return lVideoFile; }
            set { lVideoFile = value; }
        }

        public bool needToCopySound
        {
            get { return lneedToCopySound; }
            set { lneedToCopySound = value; }
        }

        public bool needToCopyVideo
        {
            get { return lneedToCopyVideo; }
            set { lneedToCopyVideo = value; }
        }

        public bool Problem
        {
            get { return lProblem; }
        }

        public StenographyProject(SoundRecord Rec, string PathToFile)
        {
            Record = Rec;
            PathToWavFile = PathToFile;
        }
        
        public StenographyProject(SoundRecord Rec)
        {
            Record = Rec;
        }

        /// <summary>
        /// Loads at once; load errors are swallowed, so the object may be partly filled.
        /// </summary>
        public StenographyProject(string pFileName)
        {
            FileName = pFileName;
            LoadFromFile(pFileName);
        }

        public StenographyProject()
        {
            Saved = true;
        }

        public void LoadFromFile(string FileName)
        {
            try
            {
                XmlDocument XMLDoc = new XmlDocument();
                // With no resolver, Load fetches no external resources such as DTDs.
                XMLDoc.XmlResolver = null;

                XMLDoc.Load(FileName);
                // SaveToFile stores only the file name, so a bare name is found in the project
                // file's folder. If there is no Wave element, indexing gives null and the load fails
                // into the catch.
                string Folder = Path.GetDirectoryName(Path.GetFullPath(FileName));
                // Path.Combine returns a rooted Wave entry unchanged, so absolute paths are kept
                // as written.
                PathToWavFile = Path.GetFullPath(Path.Combine(Folder, XMLDoc.GetElementsByTagName("Wave")[0].InnerText));
                // A missing wav only sets Problem; loading continues, and Record.Load traces its
                // own failure.
                if (!System.IO.File.Exists(PathToWavFile))
                {
                    lProblem = true;
                }
                if (XMLDoc.GetElementsByTagName("Video").Count > 0)
                {
                    // A missing video is dropped to null rather than flagged.
                    VideoFile = Path.GetFullPath(Path.Combine(Folder, XMLDoc.GetElementsByTagName("Video")[0].InnerText));

                    if (!System.IO.File.Exists(VideoFile))
                    {
                        VideoFile = null;
                    }
                }
                Record = new SoundRecord();
                // Not split: segments come from the project file instead of pause detection.
                Record.Load(PathToWavFile, false);
                Record.Segments = new List<SoundSegment>();
                
                foreach (XmlNode SegmentNode in XMLDoc.GetElementsByTagName("Segment"))
                {
                    // begin, end and text are required; a missing element or non-numeric value
                    // ends the load in the catch, keeping segments added so far.
                    int begin = Convert.ToInt32(SegmentNode["begin"].InnerText);
                    int end = Convert.ToInt32(SegmentNode["end"].InnerText);
                    string plaintext = SegmentNode["text"].InnerText;
                    string rtftext = "";
                    if (SegmentNode["rtf"] != null)
                    {
                        rtftext = SegmentNode["rtf"].InnerText;
                    }
                   
                    
                    int segmentVolume = 1;
                    if (SegmentNode["volume"] != null)
                    {
                        segmentVolume = Convert.ToInt32(SegmentNode["volume"].InnerText);
                    }
                    // This constructor leaves the segment's Sound null, so the Volume setter below
                    // only stores the value.
                    SoundSegment segment = new SoundSegment(begin, end);
                    segment.PlainText = plaintext;
                    // With no rtf stored, the plain text is inserted as is into a minimal RTF
                    // wrapper.
                    if (string.IsNullOrEmpty(rtftext))
                        segment.Rtf = @"{\rtf1\ansi\ansicpg1251\deff0{\fonttbl{\f0\fnil\fcharset204 Microsoft Sans Serif;}}" + plaintext + "}";
                    else
                        segment.Rtf = rtftext;
                    segment.Volume = segmentVolume;
                    
                    if (SegmentNode["status"] != null)
                    {
                        // A missing status keeps the constructor default NotStarted; Locked and
                        // unknown strings also map to NotStarted, so a saved Locked status reads
                        // back as NotStarted.
                        switch (SegmentNode["status"].InnerText)
                        {
                            case "Finished": segment.Status = SoundSegment.StatusEnum.Finished; break;
                            case "NotStarted": segment.Status = SoundSegment.StatusEnum.NotStarted; break;
                            case "Problem": segment.Status = SoundSegment.StatusEnum.Problem; break;
                            case "Started": segment.Status = SoundSegment.StatusEnum.Started; break;
                            default: segment.Status = SoundSegment.StatusEnum.NotStarted; break;
                        }
                    }
                    Record.Segments.Add(segment);
                }
            }
            catch (Exception e)
            {
                // Errors are printed and traced, not rethrown, leaving whatever was loaded so far.
                Console.WriteLine("Problem Loading Project");
                CommonCS.Logger.Trace(1, e.ToString());
            }
            
        }

        public void SaveToFile(string FileName)
        {
            try
            {
                XmlDocument XMLDoc = new XmlDocument();

                XmlElement root = XMLDoc.CreateElement("Project");
                XmlElement Wave = XMLDoc.CreateElement("Wave");
                // The name comes from Record.Sound, not PathToWavFile; LoadFromFile resolves it
                // against the project folder.
                Wave.InnerText = Path.GetFileName(Record.Sound.FileName);
                root.AppendChild(Wave);
                if (VideoFile != null)
                {
                    XmlElement Video = XMLDoc.CreateElement("Video");
                    Video.InnerText = Path.GetFileName(VideoFile);
                    root.AppendChild(Video);
                }
                // Every segment gets all six children, including rtf and volume, which
                // LoadFromFile treats as optional.
                foreach (SoundSegment item in Record.Segments)
                {
                    XmlElement Segment = XMLDoc.CreateElement("Segment");
                    XmlElement begin = XMLDoc.CreateElement("begin");
                    begin.InnerText = item.Start.ToString();
                    XmlElement end = XMLDoc.CreateElement("end");
                    end.InnerText = item.End.ToString();
                    XmlElement text = XMLDoc.CreateElement("text");
                    text.InnerText = item.PlainText;
                    XmlElement rtf = XMLDoc.CreateElement("rtf");
                    rtf.InnerText = item.Rtf;
                    XmlElement status = XMLDoc.CreateElement("status");
                    status.InnerText = item.Status.ToString();
                    
                    XmlElement volume = XMLDoc.CreateElement("volume");
                    volume.InnerText = item.Volume.ToString();
                    
                    Segment.AppendChild(begin);
                    Segment.AppendChild(end);
                    Segment.AppendChild(text);
                    Segment.AppendChild(rtf);
                    Segment.AppendChild(status);
                    Segment.AppendChild(volume);
                    root.AppendChild(Segment);
                }
                XMLDoc.AppendChild(root);
                // Creates the file or overwrites an existing one at FileName.
                XmlTextWriter XTW = new XmlTextWriter(FileName, null);
                XMLDoc.WriteTo(XTW);
                XTW.Flush();
                XTW.Close();
                // Set before media is copied, so a failed copy ends in the catch with Saved
                // already true.
                Saved = true;

                
                CopySoundAndVideo(FileName);
            }
            catch (Exception e)
            {
                MessageBox.Show("Error saving the project");
                CommonCS.Logger.Trace(1, e.ToString());
            }
        }

        /// <summary>
        /// Copies flagged media into the folder of the project file and clears each flag.
        /// </summary>
        void CopySoundAndVideo(string FileName)
        {
            string Where = Path.GetDirectoryName(FileName) + @"\";
            // Media already in the project's folder is the file itself, so it is neither deleted
            // nor copied.
            string Folder = Path.GetDirectoryName(Path.GetFullPath(FileName));
            if (lneedToCopySound)
            {
                string FName = Path.GetFileName(lPathToWavFile);
                if (!string.Equals(Path.GetDirectoryName(Path.GetFullPath(lPathToWavFile)), Folder, StringComparison.OrdinalIgnoreCase))
                {
                    // An existing file of the same name in the project folder is replaced.
                    if (File.Exists(Where + FName))
                        File.Delete(Where + FName);
                    File.Copy(lPathToWavFile, Where + FName);
                }
                // Cleared even when the wav was already in the folder and nothing was copied.
                lneedToCopySound = false;
            }
            if (lneedToCopyVideo)
            {
                string FName = Path.GetFileName(lVideoFile);
                if (!string.Equals(Path.GetDirectoryName(Path.GetFullPath(lVideoFile)), Folder, StringComparison.OrdinalIgnoreCase))
                {
                    if (File.Exists(Where + FName))
                        File.Delete(Where + FName);
                    File.Copy(lVideoFile, Where + FName);
                }
                // Only VideoFile is repointed to the project folder; PathToWavFile keeps its
                // original path.
                VideoFile = Where + FName;
                lneedToCopyVideo = false;
            }
            
        }
    }
}
