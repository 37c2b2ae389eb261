using System;
using System.Runtime.InteropServices;

namespace CommonCS
{
    /// <summary>
    /// Utils class exports a set of win32 functions that allow programmer to invoke various win32 api calls
    /// </summary>
    public class Utils
    {
        /// win32 api data type being defined here for collecting system time
        private struct SYSTEMTIME 
	    {
            /// <summary>
            /// The field order must match the Win32 SYSTEMTIME layout because the struct is filled
            /// by reference.
            /// </summary>
            public UInt16 wYear;
            public UInt16 wMonth;
            public UInt16 wDayOfWeek;
            public UInt16 wDay;
            public UInt16 wHour;
            public UInt16 wMinute;
            public UInt16 wSecond;
            public UInt16 wMilliseconds;
	    }

        //importing kernel32 library
        [DllImport("kernel32.dll", EntryPoint = "GetSystemTime")]
        private static extern void GetSystemTime(ref SYSTEMTIME lpSystemTime);

        [DllImport("kernel32.dll", EntryPoint = "ExitProcess")]
        public static extern void ExitProcess(UInt32 uExitCode);

        /// returns a formatted string representing the current system time
        public static string GetTime()
        {
            SYSTEMTIME st = new SYSTEMTIME();

            // GetSystemTime returns UTC, not local time.
            GetSystemTime(ref st);
            // Fields are not zero-padded, so 5 past 9 appears as "9:5:7"; the format is
            // day/month/year.
            string curTime = st.wDay + "/" + st.wMonth + "/" + st.wYear + "  " + st.wHour + ":" + st.wMinute + ":" + st.wSecond;
            return curTime;
        }
    }

}
