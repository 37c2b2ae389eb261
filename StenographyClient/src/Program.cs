/*
 * Runs the settings dialog modally as the whole program; closing it ends the process.
 */
using System;
using System.Windows.Forms;

namespace StenographyClient
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            new EditConfigDialog().ShowDialog();
        }
    }
}
