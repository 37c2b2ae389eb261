using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RalveTro
{
    /// <summary>
    /// RichTextBox with an underline style and colour for the selection. The underline is the
    /// selection's own font style and the colour its text colour, so it works where the control
    /// takes no Win32 messages; UnderlineStyle.None takes both away again.
    /// </summary>
    public class ExtendedRichTextBox : RichTextBox
    {
        // Indexed by UnderlineColor >> 4.
        private static readonly Color[] underlineColors = {
            Color.Black, Color.Blue, Color.Cyan, Color.LimeGreen, Color.Magenta, Color.Red, Color.Yellow, Color.White,
            Color.DarkBlue, Color.DarkCyan, Color.Green, Color.DarkMagenta, Color.Brown, Color.Olive, Color.DarkGray, Color.Gray };

        [DllImport("user32.dll")]
        protected static extern bool LockWindowUpdate(IntPtr hWndLock);

        public UnderlineStyle SelectionUnderlineStyle
        {
            set
            {
                Font font = SelectionFont ?? Font;
                if (value == UnderlineStyle.None)
                {
                    SelectionFont = new Font(font, font.Style & ~FontStyle.Underline);
                    SelectionColor = ForeColor;
                }
                else
                    SelectionFont = new Font(font, font.Style | FontStyle.Underline);
            }
        }

        public UnderlineColor SelectionUnderlineColor
        {
            set { SelectionColor = underlineColors[(int)value >> 4]; }
        }
    }
}
