/*
 * Exposes one native madlldlib.dll function taking input and output file names, a pad value,
 * status text and a callback pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace SoundUtils
{
    public class MP3Decoder
    {
        [DllImport("madlldlib.dll", EntryPoint = "CbMpegAudioDecoder")]
        public static extern int CbMpegAudioDecoder(string inFN, string outFN, int WavPad, string StatMsg, IntPtr func);
    }
}
