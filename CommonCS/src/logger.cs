/*
 * Appends timestamped trace lines to trace.log in the executing assembly's folder, opening and
 * closing the file on every call.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CommonCS
{
	/// <summary>
	/// Writes trace lines to trace.log beside the assembly.
	/// </summary>
	public class Logger
	{
        public static string PathToLog;

        public static System.IO.StreamWriter file;

		/// <summary>
		/// Creating the writer creates or truncates trace.log, so this clears earlier lines.
		/// </summary>
		public static void OpenTraceFile() 
		{

		   string codebase= System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
		    file=new System.IO.StreamWriter(System.IO.Path.GetFullPath(codebase+@"\trace.log"));
			file.Close();
		}
	
		[MethodImpl(MethodImplOptions.Synchronized)]	// one line at a time from any thread
		public static void Trace(int level, string TraceLine) 
		{

		  try
		  {		  
		    string codebase=System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
		    using(file=System.IO.File.AppendText( System.IO.Path.GetFullPath( codebase+@"\trace.log")))
 		    {
			// The line is time, tab, level, tab, text, and level is written without filtering.
			file.WriteLine(Utils.GetTime()+"\t"+level+"\t"+TraceLine);

		    }
		    file.Close();
		  }
		  catch(Exception e)
		  {
		  
		     // A failed write is reported to the console and the caller carries on.
		     Console.WriteLine("Failed to write to log, {0}",e);
		  }
		}
	}
}
