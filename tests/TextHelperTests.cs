/*
 * Exercises the word-completion engine and its text-box front end. AutoText learns lowercase
 * words, completes a typed prefix and round-trips through lexicon files. HotstringReplacer reads
 * and writes key|value lines. TextBoxHelper joins an AutoText to a TextBox and a ListBox used as a
 * completion popup, and its test types characters and raises key events, checking focus and
 * visibility after each step.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TextHelper;
using TextHelper.TextEngine;
using Xunit;

namespace Tests
{
    public class TextHelperTests
    {
        [Fact]
        public void AutoTextLearnsWordsCompletesAndForgetsThem()
        {
            AutoText words = new AutoText();
            // Case and punctuation are stripped and duplicates merge, so the two spellings of
            // wonderful give one word of three.
            words.addAndClean("Wonderful things happen, wonderful!");
            Assert.Equal(3, words.Count);
            Assert.Equal("wonderful", words.autoFill("won"));
            Assert.Equal(3, words.getLetterHits());
            Assert.Equal("happen", words.autoFill("Hap"));
            words.Remove("things");
            Assert.Equal(2, words.Count);
            Assert.Equal("", words.autoFill("thi"));

            string file = Path.GetTempFileName();
            Assert.True(words.exportToLexiconFile(file));
            AutoText second = new AutoText();
            Assert.True(second.importFromLexiconFile(file));
            // The import is checked against a re-export rather than a fixed list, so the check
            // holds for whatever order the lexicon file uses.
            Assert.Equal(File.ReadAllLines(file), ExportedLines(second));
            Assert.False(second.importFromLexiconFile(file + ".missing"));
        }

        static string[] ExportedLines(AutoText words)
        {
            string file = Path.GetTempFileName();
            words.exportToLexiconFile(file);
            return File.ReadAllLines(file);
        }

        [Fact]
        public void AutoTextKeepsOnlyLongWordsAndMatchesOnlyLongerOnes()
        {
            AutoText words = new AutoText();
            words.addAndClean("tree (house) ");
            words.addWord("Trees");
            // tree is dropped as too short, addWord lowercases Trees, and the export lists words
            // alphabetically.
            Assert.Equal(new[] { "house", "trees" }, ExportedLines(words));
            // A match must be at least two letters longer than the text typed.
            Assert.Equal("", words.autoFill("hous"));
            // hou has three letters and house five, which meets the two-letter margin.
            Assert.Equal("house", words.autoFill("hou"));
            Assert.Equal("", words.autoFill("hax"));
        }

        [Fact]
        public void GetNextWalksOnToFurtherMatchesThenStartsAgain()
        {
            AutoText words = new AutoText();
            words.addAndClean("wonderful wondered wonder");
            // All three share won, and autoFill picks wonder, first in alphabetical order.
            Assert.Equal("wonder", words.autoFill("won"));
            Assert.Equal("wondered", words.getNext("won"));
            Assert.Equal("wonderful", words.getNext("won"));
            // Trace: getNext gives wondered, then wonderful, then wonderful once more at the end,
            // then wraps to wonder, which getWord then holds.
            Assert.Equal("wonderful", words.getNext("won"));
            Assert.Equal("wonder", words.getNext("won"));
            Assert.Equal("wonder", words.getWord);
        }

        [Fact]
        public void HotstringsLoadAndSaveKeyValueLines()
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "brb|be right back", "asap|as soon as possible|x", "broken line", "afk|away" });
            HotstringReplacer hotstrings = new HotstringReplacer();
            hotstrings.LoadFromFile(file);
            // Only brb and asap are loaded: the line with no separator and the afk line are
            // absent, and asap keeps only its second field.
            Assert.Equal(2, hotstrings.Count);
            Assert.Equal("as soon as possible", hotstrings["asap"]);

            hotstrings["ty"] = "thank you";
            hotstrings.SaveToFile(file);
            // SaveToFile overwrites the file with one key|value line per entry, sorted by key.
            Assert.Equal(new[] { "asap|as soon as possible", "brb|be right back", "ty|thank you" }, File.ReadAllLines(file));
        }

        /// <summary>
        /// Appends one character at a time through SelectedText, so each keystroke changes the text
        /// separately, as real typing would.
        /// </summary>
        static void Type(TextBoxBase box, string text)
        {
            foreach (char c in text)
            {
                box.SelectionStart = box.TextLength;
                box.SelectedText = c.ToString();
            }
        }

        [Fact]
        public void TextBoxHelperListsCompletionsInsertsOnEnterAndHidesOnEscape()
        {
            Form form = new Form();
            TextBox box = new TextBox { Multiline = true, Width = 300 };
            ListBox list = new ListBox { Visible = false };
            form.Controls.Add(box);
            form.Controls.Add(list);
            form.Show();
            AutoText words = new AutoText();
            words.addAndClean("wonderful wondered wonder");
            TextBoxHelper helper = new TextBoxHelper(20);
            helper.connectSimpleText = words;
            helper.connectTextBox = box;
            helper.connectFloater = list;

            Type(box, "it was wo");
            // Two letters do not open the list; the third shows every match and moves the focus
            // into it.
            Assert.False(list.Visible);
            Type(box, "n");
            Assert.True(list.Visible);
            Assert.Equal(new object[] { "wonder", "wondered", "wonderful" }, list.Items.Cast<object>());
            Assert.Equal("won", helper.getWritten);

            // The list has the focus, so Escape reaches its KeyPress, which gives the focus back.
            Assert.True(list.Focused);
            Ui.Raise(list, "OnKeyPress", new KeyPressEventArgs((char)Keys.Escape));
            // DoEvents lets the queued focus change run before the focus is asserted.
            Application.DoEvents();
            Assert.True(box.Focused);
            Assert.False(list.Visible);

            // Tab in the text box inserts nothing from the hidden list.
            Ui.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Tab));
            Assert.Equal("it was won", box.Text);

            Type(box, "d");
            Assert.True(list.Focused);
            list.SelectedIndex = 2;
            // Enter on the third entry replaces the typed wond with wonderful.
            Ui.Raise(list, "OnKeyPress", new KeyPressEventArgs('\r'));
            Assert.Equal("it was wonderful", box.Text);

            box.Text += " and then it rained";
            // addWord learns from the box's text, so rained, typed but never added, becomes
            // completable.
            helper.addWord();
            Assert.Equal("rained", words.autoFill("rai"));
            form.Close();
        }
    }
}
