/*
 * Keeps key and value strings sorted by key, and loads or saves them as a text file with one
 * key|value pair per line. Both file methods catch every exception and write it to the console
 * instead of passing it on.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace TextHelper
{
    public class HotstringReplacer : SortedDictionary<string, string>
    {

        public void LoadFromFile(string FileName)
        {
            try
            {
                using (StreamReader sr = new StreamReader(FileName))
                {
                    while (!sr.EndOfStream)
                    {
                        String newWord = sr.ReadLine();
                        // A line without '|' throws here and ends the load, keeping the pairs read
                        // so far. Text after a second '|' is dropped, and a repeated key keeps its
                        // last value.
                        string[] hotWord = newWord.Split('|');
                        this[hotWord[0]] = hotWord[1];
                    }
                }

            }
            catch (Exception eError)
            { Console.Out.WriteLine(eError.ToString()); }        
            
        }
        public void SaveToFile(String FileName)
        {
            try
            {

                using (System.IO.StreamWriter sw = new StreamWriter(FileName, false))
                {
                    string val;
                    foreach (KeyValuePair<string, string> item in this)
                    {
                        val = item.Key + "|" + item.Value;

                        sw.WriteLine(val);
                    }
                }
            }
            catch (Exception eError)
            { Console.Out.WriteLine(eError.ToString()); }
        }

    }
}
