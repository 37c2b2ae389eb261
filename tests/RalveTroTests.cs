/*
 * Exercises the RalveTro rich text editor on a shown form. Typing goes one character at a time
 * with key-up events, driving spell-check underlining, hotstring replacement and word completion
 * through a hidden list box. Right-click suggestions and saving the learnt words and hotstrings to
 * Resources are checked too. xUnit builds a new instance for each test, so the constructor gives
 * every test a fresh form and editor. Dispose closes the form and writes back the two resource
 * files read at construction, because several tests change them. The hotstrings dialog is driven
 * through a small helper that finds its controls by name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TextHelper;
using Xunit;

namespace Tests
{
    public class RalveTroTests : IDisposable
    {
        /// <summary>
        /// Resources lies beside the editor's assembly, where the word list and the hotstrings are
        /// read and saved.
        /// </summary>
        static readonly string Resources = Path.Combine(Path.GetDirectoryName(typeof(RalveTro.RalveTro).Assembly.Location), "Resources");
        readonly string savedWords = File.ReadAllText(Path.Combine(Resources, "TextHelper.txt"));
        readonly string savedHotstrings = File.ReadAllText(Path.Combine(Resources, "Hotstrings.txt"));
        readonly Form form = new Form();
        readonly ListBox list = new ListBox { Visible = false };
        readonly RalveTro.RalveTro editor = new RalveTro.RalveTro { Width = 400, Height = 200 };

        public RalveTroTests()
        {
            form.Controls.Add(editor);
            form.Controls.Add(list);
            editor.autoTextListBox = list;
            form.Show();
        }

        /// <summary>
        /// Closing comes first because disposing the editor saves the files; restoring afterwards
        /// keeps that save from overwriting the restored contents.
        /// </summary>
        public void Dispose()
        {
            form.Close();
            File.WriteAllText(Path.Combine(Resources, "TextHelper.txt"), savedWords);
            File.WriteAllText(Path.Combine(Resources, "Hotstrings.txt"), savedHotstrings);
        }

        // Types at the end of the text as a user does: a key up follows each char.
        void Type(string text)
        {
            foreach (char c in text)
            {
                editor.Select(editor.TextLength, 0);
                editor.SelectedText = c.ToString();
                // Only letters and space get a correct key code: a letter maps to Keys.A plus its
                // offset from 'A' once upper-cased, a space to Keys.Space.
                Ui.Raise(editor, "OnKeyUp", new KeyEventArgs(c == ' ' ? Keys.Space : Keys.A + char.ToUpper(c) - 'A'));
            }
        }

        bool Underlined(string word)
        {
            // Selects the first whole-word match, which moves the selection, and reports whether
            // that word's font is underlined.
            editor.Select(Regex.Match(editor.Text, "\\b" + word + "\\b").Index, word.Length);
            return editor.SelectionFont.Underline;
        }

        [Fact]
        public void TypingUnderlinesTheMisspelledWordsOnly()
        {
            Type("Thiss is a tesst ");
            Assert.Equal("Thiss is a tesst ", editor.Text);
            Assert.Equal(new[] { true, false, false, true }, new[] { "Thiss", "is", "a", "tesst" }.Select(Underlined));

            editor.Text = "This is a test";
            // Replacing the text leaves no underline on correctly spelled words.
            Assert.False(Underlined("This") || Underlined("test"));
        }

        [Fact]
        public void RightClickOffersSuggestionsAndAClickPutsOneIn()
        {
            Type("a sentense here");
            var menu = (ContextMenuStrip)typeof(RalveTro.RalveTro).GetField("textBoxMenuStrip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            // Index 4 lies inside sentense (characters 2 to 9); the click is nudged one pixel
            // right and two down so it falls within that character.
            var at = editor.GetPositionFromCharIndex(4);
            Ui.Raise(editor, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, at.X + 1, at.Y + 2, 0));
            ToolStripItem suggestion = menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "sentence");
            Ui.Raise(menu, "OnItemClicked", new ToolStripItemClickedEventArgs(suggestion));
            menu.Close();
            // The chosen suggestion replaced the whole misspelled word.
            Assert.Equal("a sentence here", editor.Text);
            // The misspelling learnt on typing is dropped from the completions.
            Type(" sen");
            Assert.Equal(new object[] { "sentence" }, list.Items.Cast<object>());
        }

        [Fact]
        public void SpellCheckMendsTheWholeTextThroughItsEvents()
        {
            editor.Text = "I recieve the wrold xqzxqzxqz today";
            editor.SpellCheck();
            // Each misspelling becomes its suggestion; the word with none is replaced by nothing,
            // leaving two spaces.
            Assert.Equal("I receive the world  today", editor.Text);
        }

        [Fact]
        public void AHotstringKeyIsReplacedByItsValue()
        {
            Type("see you brb ");
            // The space typed after brb triggers the replacement.
            Assert.Equal("see you be right back ", editor.Text);
        }

        [Fact]
        public void AWordOnceTypedIsCompletedFromItsFirstLetters()
        {
            Type("Marvelous day ");
            Type("mar");
            Assert.True(list.Visible);
            // Words are offered in lower case, whatever case they were typed in.
            Assert.Equal("marvelous", list.Items[0]);
            // Tab takes the first completion and puts it in place of the typed letters mar.
            Ui.Raise(editor, "OnKeyDown", new KeyEventArgs(Keys.Tab));
            Assert.Equal("Marvelous day marvelous", editor.Text);
        }

        [Fact]
        public void HotstringsDialogAddsAndDeletes()
        {
            HotstringReplacer hotstrings = new HotstringReplacer();
            hotstrings["brb"] = "be right back";
            EditHotstringsDialogDriver dialog = new EditHotstringsDialogDriver(hotstrings);
            dialog.Set("keyTextBox", "ty");
            dialog.Set("valueTextBox", "thank you");
            dialog.Click("addHotstringButton");
            Assert.Equal("thank you", hotstrings["ty"]);
            // Rows are shown as key|value.
            Assert.Equal(new object[] { "brb|be right back", "ty|thank you" }, dialog.List.Items.Cast<object>());

            dialog.List.SelectedIndex = 0;
            // Selecting a row fills the key and value boxes from that entry.
            Assert.Equal("be right back", dialog.Form.Controls["valueTextBox"].Text);
            dialog.Click("deleteHotstringButton");
            Assert.False(hotstrings.ContainsKey("brb"));
            Assert.Equal(new object[] { "ty|thank you" }, dialog.List.Items.Cast<object>());

            // A key may hold the '|' that the rows put between key and value.
            dialog.Set("keyTextBox", "a|b");
            dialog.Set("valueTextBox", "c");
            dialog.Click("addHotstringButton");
            dialog.List.SelectedIndex = 0;
            // The first row is now the a|b entry, and selecting it puts a|b and c back in the two
            // boxes.
            Assert.Equal(new[] { "a|b", "c" }, new[] { dialog.Form.Controls["keyTextBox"].Text, dialog.Form.Controls["valueTextBox"].Text });
            dialog.Click("deleteHotstringButton");
            // Deleting that row removes the key a|b itself, leaving only ty.
            Assert.Equal(new[] { "ty" }, hotstrings.Keys);
        }

        class EditHotstringsDialogDriver
        {
            public readonly RalveTro.EditHotstringsDialog Form;
            public EditHotstringsDialogDriver(HotstringReplacer hotstrings) { Form = new RalveTro.EditHotstringsDialog(hotstrings); Form.Show(); }
            /// <summary>
            /// Controls are looked up by Name among the form's direct children, so each must sit
            /// directly on the form.
            /// </summary>
            public ListBox List { get { return (ListBox)Form.Controls["hotstringsListbox"]; } }
            public void Set(string name, string text) { Form.Controls[name].Text = text; }
            public void Click(string name) { ((Button)Form.Controls[name]).PerformClick(); }
        }

        [Fact]
        public void SaveSettingsWritesTheWordsAndHotstringsBack()
        {
            Type("Splendid ");
            editor.SaveSettings();
            // Learnt words are saved in lower case, one per line, and hotstrings as key|value
            // lines.
            Assert.Contains("splendid", File.ReadAllLines(Path.Combine(Resources, "TextHelper.txt")));
            Assert.Contains("brb|be right back", File.ReadAllLines(Path.Combine(Resources, "Hotstrings.txt")));

            // Closing the form disposes the control, which saves them too.
            Type("Wonderful ");
            form.Close();
            Assert.Contains("wonderful", File.ReadAllLines(Path.Combine(Resources, "TextHelper.txt")));

            // So does one made for a designer's container.
            Container container = new Container();
            new RalveTro.RalveTro(container);
            // Emptying the hotstrings file first shows that the container's Dispose wrote it
            // again.
            File.WriteAllText(Path.Combine(Resources, "Hotstrings.txt"), "");
            container.Dispose();
            Assert.Contains("brb|be right back", File.ReadAllLines(Path.Combine(Resources, "Hotstrings.txt")));
        }

        [Fact]
        public void SetSpellcheckerDictionaryPicksAnotherFile()
        {
            string dic = Path.Combine(Resources, "dic");
            // A two-word dictionary in the Hunspell layout, a count line then the words, with a
            // minimal affix file.
            File.WriteAllText(Path.Combine(dic, "tiny.aff"), "SET UTF-8\n");
            File.WriteAllText(Path.Combine(dic, "tiny.dic"), "2\nThiss\ntesst\n");
            editor.SetSpellcheckerDictionary("tiny.dic");
            editor.Text = "Thiss tesst is";
            // Under the new dictionary the odd spellings pass and the common word is underlined.
            Assert.Equal(new[] { false, false, true }, new[] { "Thiss", "tesst", "is" }.Select(Underlined));
        }

        [Fact]
        public void WordHelpersFindTheWordAtAPositionAndBeforeTheCaret()
        {
            editor.Text = "ab cd ef";
            Assert.Equal("cd", editor.WordFromPosition(4));
            // Position 2 is the space between words, which yields an empty word.
            Assert.Equal("", editor.WordFromPosition(2));
            editor.SelectWordFromPosition(7);
            Assert.Equal("ef", editor.SelectedText);
            editor.Select(6, 0);
            // With the caret at 6, just after the space, SelectWord picks cd, the word before the
            // caret.
            editor.SelectWord();
            Assert.Equal("cd", editor.SelectedText);
        }
    }
}
