using System;
using System.IO;
using System.Xml;

namespace CommonCS
{
     /// <summary>
     /// Settings shared process-wide through static fields; they keep their default values until
     /// Load runs.
     /// </summary>
     public class ClientConfig
    {
        public static int TraceLevel;
        public static string ConnectionString;                // for linking to ARKIV
        public static string ServerAddress;                 // for linking to ServSocket.exe
        public static int ServerPort;			        // for linking to ServSocket.exe
        public static string ClientName;                      // for linking to ServSocket.exe
      	public static bool DetectSpeakerChange;
	
	    /// load the default/configuration values from the provided configuration file (Config.xml)
        public static void Load()
	    {
		    try
	        {
		        XmlDocument doc=new XmlDocument();
                // The file is resolved against the current working directory, not the assembly
                // folder.
                doc.Load(Path.GetFullPath("Config.xml"));
		   
		        // Each field is read in order, so a missing or non-numeric element stops the load
		        // there and leaves the remaining fields unset.
		        TraceLevel=Convert.ToInt32(doc.GetElementsByTagName("TraceLevel")[0].InnerText);
                ConnectionString = doc.GetElementsByTagName("ConnectionString")[0].InnerText;
                ServerAddress = doc.GetElementsByTagName("ServerAddress")[0].InnerText;
                ServerPort = Convert.ToInt32(doc.GetElementsByTagName("ServerPort")[0].InnerText);
                ClientName = doc.GetElementsByTagName("ClientName")[0].InnerText;
	        }
	        catch(Exception e)
	        {	
			    Console.WriteLine("Error loading configuration, exception {0}",e);
	        }
	    }
    }
}
