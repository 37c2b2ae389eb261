/*
 * Keeps application settings in public fields, fills them from config.xml in the folder of the
 * assembly defining the object's runtime type, and writes them back to that same file. Load and
 * Save use the same element names, so a file written by Save reads back through Load. Both catch
 * every exception, report it to the console and return normally.
 */
using System;
using System.IO;
using System.Xml;

namespace CommonCS
{
    /// <summary>
    /// Config class deals with the loading and parsing of the configuration variables from an external xml file aka config.xml
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Only Load sets these, so until it succeeds they hold zero or null.
        /// </summary>
        public int Deviation;
        public int TraceLevel;
        public double PauseWindow;
        public int SegmentLength;
        public string Locale;
        public string SpellCheckerLocale;
        public string ApplicationType;
        public string ServerURL;
        /// <summary>
        /// These defaults stay in force if Load is never called or fails before reaching the
        /// matching element.
        /// </summary>
        public string ChannelType = "tcp";
        public int Port = 8085;
		public bool DetectSpeakerChange	= false;
	
        /// Loads configuration variables from config.xml beside the assembly, reporting an error on unsuccessful parse
        public void Load()
        {
            try
            {
                //pulled out the hardcoded config.xml to find the relative path beforehand.
                XmlDocument doc = new XmlDocument();

                // This is the runtime type's assembly, so a subclass from another assembly reads
                // the config.xml in its own folder.
                String path = System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location);

                // A missing or malformed file throws here, before any field changes.
                doc.Load(path+@"\config.xml");

                // Fields are set in this order, each from the first element of that name anywhere
                // in the file. A missing element or unconvertible text throws, so earlier fields
                // keep their new values and later ones keep old ones. For example, with no Locale
                // element, Deviation through SegmentLength update while Locale onward do not.
                Deviation = Convert.ToInt32(doc.GetElementsByTagName("Deviation")[0].InnerText);
                TraceLevel = Convert.ToInt32(doc.GetElementsByTagName("TraceLevel")[0].InnerText);
                // This parses with the current culture, as Save's ToString formats, so the value
                // round-trips under the same culture settings.
                PauseWindow = Convert.ToDouble(doc.GetElementsByTagName("PauseWindow")[0].InnerText);
                SegmentLength = Convert.ToInt32(doc.GetElementsByTagName("SegmentLength")[0].InnerText);
                Locale = doc.GetElementsByTagName("Locale")[0].InnerText;
                SpellCheckerLocale = doc.GetElementsByTagName("SpellCheckerLocale")[0].InnerText;
                ApplicationType = doc.GetElementsByTagName("ApplicationType")[0].InnerText;
                ServerURL = doc.GetElementsByTagName("ServerURL")[0].InnerText;
               
                ChannelType = doc.GetElementsByTagName("ChannelType")[0].InnerText;
                Port = Convert.ToInt32(doc.GetElementsByTagName("Port")[0].InnerText);
                // This accepts true or false in any letter case, so the True or False text that
                // Save writes reads back.
                DetectSpeakerChange=Convert.ToBoolean(doc.GetElementsByTagName("DetectSpeakerChange")[0].InnerText);
            }
            catch (Exception)
            {
                Console.WriteLine("Error loading config");
            }
        }

        /// saves the configuration variables back to the configuration file config.xml used primarily by server.
        public void Save()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Children go under one configuration root in Load's order, though Load finds
                // elements by name and does not need that order.
                XmlElement root = doc.CreateElement("configuration");

                XmlElement Item = doc.CreateElement("Deviation");
                Item.InnerText = Deviation.ToString();
                root.AppendChild(Item);

                Item = doc.CreateElement("TraceLevel");
                Item.InnerText = TraceLevel.ToString();
                root.AppendChild(Item);

                Item = doc.CreateElement("PauseWindow");
                Item.InnerText = PauseWindow.ToString();
                root.AppendChild(Item);

                Item = doc.CreateElement("SegmentLength");
                Item.InnerText = SegmentLength.ToString();
                root.AppendChild(Item);

                Item = doc.CreateElement("Locale");
                Item.InnerText = Locale;
                root.AppendChild(Item);

                Item = doc.CreateElement("SpellCheckerLocale");
                Item.InnerText = SpellCheckerLocale;
                root.AppendChild(Item);

                Item = doc.CreateElement("ApplicationType");
                Item.InnerText = ApplicationType;
                root.AppendChild(Item);

                Item = doc.CreateElement("ServerURL");
                Item.InnerText = ServerURL;
                root.AppendChild(Item);

                Item = doc.CreateElement("ChannelType");
                Item.InnerText = ChannelType;
                root.AppendChild(Item);

                Item = doc.CreateElement("Port");
                Item.InnerText = Port.ToString();
                root.AppendChild(Item);

                Item = doc.CreateElement("DetectSpeakerChange");
                Item.InnerText = DetectSpeakerChange.ToString();
                root.AppendChild(Item);

                doc.AppendChild(root);

                //pulled out the hardcoded config.xml, too.
                String path = System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location);

                // This overwrites config.xml in the folder Load reads from, using the platform's
                // default encoding.
                XmlWriter writer = new XmlTextWriter(path + @"\config.xml", System.Text.Encoding.Default);
                doc.WriteTo(writer);
                writer.Flush();
                writer.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("Error Saving Config, exception {0}", e);
            }
        }
    }

}
