/*
 * Checks that the settings dialog opens showing the values in the config.xml beside the Config
 * assembly, and that clicking button1 writes the edited values back so a fresh Config reads them.
 * The test rewrites that shared file and switches the UI culture, so the finally block restores
 * both the file's text and the caller's culture.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CommonCS;
using StenographyClient;
using Xunit;

namespace Tests
{
    public class StenographyClientTests
    {
        [Fact]
        public void SettingsDialogShowsTheConfigAndOkSavesTheChanges()
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(Config).Assembly.Location), "config.xml");
            string before = File.ReadAllText(file);
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                EditConfigDialog dialog = new EditConfigDialog();
                dialog.Show();
                NumericUpDown deviation = (NumericUpDown)dialog.Controls["DeviationSelector"];
                NumericUpDown pause = (NumericUpDown)dialog.Controls["PauseWindowSelector"];
                NumericUpDown segment = (NumericUpDown)dialog.Controls["SegmentWindowSelector"];
                ComboBox locale = (ComboBox)dialog.Controls["LocaleSelector"];
                // NumericUpDown values are decimal, so the expected array is decimal too; these
                // are the values config.xml holds before the test.
                Assert.Equal(new decimal[] { 500000, 100, 5000 }, new[] { deviation.Value, pause.Value, segment.Value });
                Assert.Equal(0, locale.SelectedIndex);
                Assert.Equal("Pause deviation", dialog.Controls["label1"].Text);

                deviation.Value = 700000;
                pause.Value = 250;
                segment.Value = 9000;
                locale.SelectedIndex = 2;
                ((Button)dialog.Controls["button1"]).PerformClick();

                Config saved = new Config();
                saved.Load();
                // Assert.Equal compares the boxed elements with Equals, so types matter:
                // PauseWindow must load as a double and the others as int, while Port, never
                // edited, stays 8085.
                Assert.Equal(new object[] { 700000, 250.0, 9000, "uk-UA", 8085 }, new object[] { saved.Deviation, saved.PauseWindow, saved.SegmentLength, saved.Locale, saved.Port });

                EditConfigDialog again = new EditConfigDialog();
                // A dialog built after saving shows its labels in the saved uk-UA locale.
                Assert.Equal("Мова", again.Controls["label4"].Text);
                again.Dispose();
            }
            finally
            {
                File.WriteAllText(file, before);
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
