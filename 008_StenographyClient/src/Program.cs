using System;
using System.Windows.Forms;

namespace StenographyClient
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new EditConfigDialog());
        }
    }
}
