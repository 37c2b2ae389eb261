/*
 * A rich text box that marks words the spell checker rejects with a red wave, offers spelling
 * suggestions on right-click, expands hotstrings when Space is pressed and passes typed words to
 * an auto-complete helper. Spelling goes through a NetSpell Spelling instance. The word list and
 * hotstrings are loaded in the constructor from the Resources folder beside the assembly and
 * written back there when the control is disposed. Both the underline pass and hotstring expansion
 * move the selection and restore it afterwards, and the parsing flag stops OnPaint from drawing
 * during the underline pass. A right-click records the clicked word's span, which the menu's click
 * handler then replaces.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using NetSpell.SpellChecker;

namespace RalveTro
{
    public class RalveTro : ExtendedRichTextBox
    {
        /// <summary>
        /// Matches runs of Latin letters, digits, underscore, apostrophe and the Cyrillic range
        /// А-я. It is also tested against single characters when finding the bounds of a word.
        /// </summary>
        private Regex wordEx = new Regex("\\b[A-Za-z0-9_'А-я]+\\b", RegexOptions.Compiled);
        private MatchCollection words;
        private Spelling SpellChecker = new Spelling();
        /// <summary>
        /// True only while SpellCheckAndUnderline runs; OnPaint skips drawing while it is set.
        /// </summary>
        private bool parsing = false;
        ContextMenuStrip textBoxMenuStrip = new ContextMenuStrip();
        /// <summary>
        /// Span of the word under the last right-click. WordFromPosition sets it, and the menu's
        /// click handler uses it when a suggestion is clicked.
        /// </summary>
        int replacementStart = 0, replacementLength = 0;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Only the setter is overridden, so every assignment to Text reruns the underline pass
        /// over the new content.
        /// </summary>
        public override string Text
        {
            set
            {
                base.Text = value;
                SpellCheckAndUnderline();
            }
        }

        private TextHelper.ITextBoxHelper textHelper;
        private TextHelper.TextEngine.IAutoText autoText;

        private System.Windows.Forms.ListBox lautoTextListBox = null;
        public System.Windows.Forms.ListBox autoTextListBox
        {
            // Stores the list box and, when textHelper exists, hands it to textHelper as its
            // floater. textHelper is created in the constructor.
            set
            {
                
                this.lautoTextListBox = value;
                if (textHelper != null)
                {
                    textHelper.connectFloater = value;
                    
                }
            }

            get
            {
                return this.lautoTextListBox;
            }
        }
        private EditHotstringsDialog HotstringsDialog;
        private TextHelper.HotstringReplacer Hotstrings;


        /// <summary>
        /// Order matters here. InitializeComponent builds the container that owns the context menu,
        /// and textHelper and autoText are connected before the word list is imported. All resource
        /// paths are built from the folder of the assembly file, which is where SaveSettings writes
        /// later.
        /// </summary>
        public RalveTro() : base()
        {
            InitializeComponent();
            this.AcceptsTab = true;

            textHelper = new TextHelper.TextBoxHelper(20);
            autoText = new TextHelper.TextEngine.AutoText();

            textHelper.connectSimpleText = autoText;
            textHelper.connectTextBox = this;

            string path = System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location);
            textHelper.importFromFile(path + "\\Resources\\TextHelper.txt");


            SpellChecker.Dictionary.DictionaryFolder = path + "\\Resources\\dic\\";

            SpellChecker.ReplacedWord += new NetSpell.SpellChecker.Spelling.ReplacedWordEventHandler(this.SpellChecker_ReplacedWord);
            SpellChecker.DeletedWord += new NetSpell.SpellChecker.Spelling.DeletedWordEventHandler(this.SpellChecker_DeletedWord);
            this.KeyUp += new KeyEventHandler(RalveTro_KeyUp);
            this.MouseUp+=new MouseEventHandler(RalveTro_MouseUp);
            textBoxMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(textBoxMenuStrip_ItemClicked);

            Hotstrings = new TextHelper.HotstringReplacer();
            Hotstrings.LoadFromFile(path + "\\Resources\\Hotstrings.txt");
        }

        void textBoxMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Reselects the span recorded at right-click time, not the current selection, so the
            // suggestion lands on the word that was clicked. Its red underline is cleared first.
            Select(replacementStart, replacementLength);
            this.SelectionUnderlineStyle = UnderlineStyle.None;

            // The old word is dropped from the auto-complete list before the suggestion replaces
            // it; the text is learnt again once the suggestion is in.
            this.textHelper.removeWord(this.SelectedText);                        

            this.SelectedText = e.ClickedItem.Text;
            this.textHelper.addWord();
        }
        void RalveTro_MouseUp(object sender, MouseEventArgs e)
        {
            // On a right-click over a word, this rebuilds the menu from NetSpell's suggestions for
            // that word and shows it at the cursor. When there are no suggestions, the menu gets
            // one disabled placeholder item instead. A click on blank space gives an empty word
            // and no menu.
            if (e.Button == MouseButtons.Right)
            {
                string sWord = WordFromPosition(this.GetCharIndexFromPosition(e.Location));                
                if (!string.IsNullOrEmpty(sWord))
                {                    
                    textBoxMenuStrip.Items.Clear();

                    this.SpellChecker.Suggest(sWord);
                    if (this.SpellChecker.Suggestions.Count > 0)
                    {
                        foreach (string word in SpellChecker.Suggestions)
                        {
                            textBoxMenuStrip.Items.Add(word);
                        }
                    }
                    else
                    {
                        textBoxMenuStrip.Items.Add("(No spelling suggestions)");
                        textBoxMenuStrip.Items[0].Enabled = false;
                    }
                    
                    textBoxMenuStrip.Show(this.PointToScreen(e.Location));
                }
            }

        }

        void RalveTro_KeyUp(object sender, KeyEventArgs e)
        {
            // Space first expands a hotstring for the word just finished, then lets textHelper
            // take in the text.
            if (e.KeyCode == Keys.Space)
            {
                ReplaceWithHotstring();
                textHelper.addWord();
            }
                


            // Skips the underline pass for letters, digits, the , - . / keys, Delete and
            // Backspace. It therefore runs on keys such as Space, Enter or the arrows rather than
            // on every keystroke inside a word.
            if (!(((e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z)
                || (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
                || (e.KeyCode >= Keys.Oemcomma && e.KeyCode <= Keys.OemQuestion)   // , - . /                
                || e.KeyCode == Keys.Delete)
                || e.KeyCode == Keys.Back))
            {                
                
                SpellCheckAndUnderline();
                this.Focus();
            }
            
        }

        /// <summary>
        /// Raised by NetSpell during SpellCheck. TextIndex is an offset into the copy of Text that
        /// SpellCheck handed over.
        /// </summary>
        private void SpellChecker_DeletedWord(object sender, SpellingEventArgs e)
        {
            Select(e.TextIndex, e.Word.Length);
            this.SelectedText = "";
            CursorToEnd();
        }

        private void RalveTro_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
            {
                ReplaceWithHotstring();
                textHelper.addWord();
            }
            SpellCheckAndUnderline();

        }

        /// <summary>
        /// Works like the delete case, but the old word is removed from textHelper and the
        /// replacement is added, as with a menu suggestion.
        /// </summary>
        private void SpellChecker_ReplacedWord(object sender, ReplaceWordEventArgs e)
        {
            base.Select(e.TextIndex, e.Word.Length);
            this.textHelper.removeWord(this.SelectedText);
            SelectedText = e.ReplacementWord;
            this.textHelper.addWord();
            CursorToEnd();
        }

        /// <summary>
        /// Clamps the current selection into the text rather than moving the caret. With Text
        /// length 10, start 12 and length 3 become start 10 and length 0.
        /// </summary>
        private void CursorToEnd()
        {
            int selectionStart = this.SelectionStart;
            int selectionLength = this.SelectionLength;

            if (selectionStart > this.Text.Length) selectionStart = this.Text.Length;
            if (selectionStart + selectionLength > this.Text.Length) selectionLength = 0;

            this.Select(selectionStart, selectionLength);
        }

        public RalveTro(System.ComponentModel.IContainer container) : this()
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
        }


        /// <summary>
        /// Clears all underlining, then marks each regex match that TestWord rejects with a red
        /// wave, so words already corrected lose their mark. The caller's selection is saved first
        /// because each Select moves it.
        /// </summary>
        public void SpellCheckAndUnderline()
        {
            parsing = true;
            LockWindowUpdate(this.Handle); 

            words = wordEx.Matches(this.Text);
            int selectionStart = this.SelectionStart;
            int selectionLength = this.SelectionLength;
            this.Select(0, Text.Length);
            SelectionUnderlineStyle = UnderlineStyle.None;

            foreach (Match m in words)
            {
                if (SpellChecker.TestWord(m.ToString()) == false)
                {
                    Select(m.Index, m.Length);
                    SelectionUnderlineStyle = UnderlineStyle.Wave;
                    SelectionUnderlineColor = UnderlineColor.Red;

                }
                else
                {
                    Select(m.Index, m.Length);
                    SelectionUnderlineStyle = UnderlineStyle.None;
                }

            }
            // Restores the saved selection and resets the underline style there; with an empty
            // selection that is the caret position.
            Select(selectionStart, selectionLength);
            SelectionUnderlineStyle = UnderlineStyle.None;
            parsing = false;

            LockWindowUpdate(IntPtr.Zero); 
            
        }

        public void SetSpellcheckerDictionary(string filename)
        {
            // filename is taken relative to the DictionaryFolder set in the constructor.
            this.SpellChecker.Dictionary.DictionaryFile = System.IO.Path.Combine(SpellChecker.Dictionary.DictionaryFolder, filename);
        }


        public void SpellCheck()
        {
            // NetSpell checks a copy of the text. Its ReplacedWord and DeletedWord events are
            // applied back to this control by the handlers above.
            SpellChecker.Text = this.Text;
            SpellChecker.SpellCheck();
        }

        //Disable OnPaint while doing spellchecking to stop scrolling
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!this.parsing) 
                base.OnPaint(e);
        }

        
        /// <summary>
        /// Calls base Undo while the next step is named "Unknown", then once more. One call
        /// therefore goes back through those steps up to the next named edit.
        /// </summary>
        public new void Undo()
        {
            
            while (this.UndoActionName == "Unknown")
            {
                base.Undo();
            }
            base.Undo();
            
        }

        /// <summary>
        /// Writes the same two Resources files the constructor read; Dispose(bool) calls this.
        /// </summary>
        public void SaveSettings()
        {
            string path = System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location);
            textHelper.exportToFile(path + "\\Resources\\TextHelper.txt");


            Hotstrings.SaveToFile(path + "\\Resources\\Hotstrings.txt");
           
        }

        /// <summary>
        /// Releases the control; Dispose(bool) saves the word list and hotstrings back to the
        /// Resources files first, also when a parent form disposes its controls.
        /// </summary>
        public void Dispose()
        {
            base.Dispose();
        }

        public void ShowHotstringsDialog()
        {
            // The dialog is modal and gets the current replacer. Whatever it holds as Hotstrings
            // when it closes becomes the replacer used for expansion.
            this.HotstringsDialog = new EditHotstringsDialog(Hotstrings);
            this.HotstringsDialog.ShowDialog();
            this.Hotstrings = HotstringsDialog.Hotstrings;
            this.HotstringsDialog.Dispose();
        }


        // prende la parola che precede il cursore e ci si mette sopra
        public void SelectWord()
        {
            // Scans back from two characters before the caret, leaving out the character just
            // typed, until it reaches a space, the start of the text or a character after a
            // newline. For example, with text "ab cd " and the caret at 6, the scan stops at the
            // space at index 2 and selects "cd" from index 3.
            int selectionStart = SelectionStart-1;
            int wordStart = SelectionStart - 1;

            int tempSelectionStart = selectionStart - 1;
            

            while (tempSelectionStart >= 0)
            {
                
                if (Text[tempSelectionStart] == ' ')
                {
                    wordStart = tempSelectionStart+1;
                    break;
                }
                else if (tempSelectionStart == 0)
                {
                    wordStart = tempSelectionStart;
                    break;
                }
                else if (Text[tempSelectionStart-1] == '\n')
                {
                    wordStart = tempSelectionStart;
                    break;
                }
                    
                    
                tempSelectionStart -= 1;
            }

            // The length ends one before the caret, so the trailing space stays outside the
            // selection.
            Select(wordStart, selectionStart - wordStart);
        }


        // prende inizio e lunghezza della parola che contiene la posizione specificata

        private void getWordStartAndLengthFromPosition(int position, out int beginning, out int length)
        {                                    
            // cerca l'inizio della parola (o del testo)
            int i=0;
            // Walks left while each single character matches wordEx, and stops at a non-word
            // character, at the text start or when position is outside the text. For "hi there" at
            // position 4, indices 4 and 3 match and 2 is a space, so beginning = 4 - 2 + 1 = 3.
            while (position - i >= 0 && position - i < this.Text.Length && this.wordEx.IsMatch(this.Text[position-i].ToString())) 
            {
                i++;
                
            }
            
            beginning = position - i + 1;
            
            // Walks right to the first non-word character or the text end. In the example, indices
            // 4 to 7 match, giving length 4 + 4 - 3 = 5, which is "there".
            i = 0;
            // cerca la fine della parola (o del testo)
            while (position + i < this.Text.Length && this.wordEx.IsMatch(this.Text[position + i].ToString()) )
            {
                i++;

            }
            length = position+i - beginning;
            // When position is on a non-word character or past the text end, both scans stop at
            // once, leaving beginning = position + 1 and length -1. This clamps that to an empty
            // span at position, limited to 0 and the text length.
            if (length < 0) { beginning = Math.Max(0, Math.Min(position, this.Text.Length)); length = 0; }

        }

        //restituisce il testo in corrispondenza della posizione specificata
        public string WordFromPosition(int position)
        {
            // Besides returning the word, this stores its span in replacementStart and
            // replacementLength for the menu's click handler. It returns an empty string when
            // position is not on a word.
            replacementStart = 0;
            replacementLength = 0;

            getWordStartAndLengthFromPosition(position, out replacementStart, out replacementLength);            
            
            return this.Text.Substring(replacementStart, replacementLength);
        }

        public void SelectWordFromPosition(int position)
        {
            int selectionStart=0, selectionLength=0;
            getWordStartAndLengthFromPosition(position, out selectionStart, out selectionLength);
            // Leaves the selection unchanged when position is not on a word.
            if (selectionLength > 0)
            {
                this.Select(selectionStart, selectionLength);
            }
        }


        public void ReplaceWithHotstring()
        {
            // Selects the word before the caret and replaces it with its hotstring if one exists;
            // otherwise the selection collapses to its end. Either way, the caret then steps one
            // character right past the space that triggered the call.
            LockWindowUpdate(this.Handle); 

            SelectWord();

            string hotStringReplacement=null;
            if (Hotstrings.TryGetValue(this.SelectedText, out hotStringReplacement))
            {
                this.SelectedText = hotStringReplacement;
                CursorToEnd();
            }
            else
            {
                SelectionStart = SelectionStart + SelectionLength;
                SelectionLength = 0;                
            }

            SelectionStart = SelectionStart + 1;

            LockWindowUpdate(IntPtr.Zero); 

        }

        /// <summary>
        /// When disposing, settings are saved before the components container and the base are
        /// released. Disposing a form that holds this control therefore saves them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                SaveSettings();
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// components owns the context menu, so Dispose(bool) releases it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            components.Add(textBoxMenuStrip);
        }

    }
    /// <summary>
    /// Sixteen colour names with values 0 to 15 in declared order.
    /// </summary>
    public enum RtfColor
    {
        Black, Maroon, Green, Olive, Navy, Purple, Teal, Gray,
        Silver, Red, Lime, Yellow, Blue, Fuchsia, Aqua, White
    }

    /// <summary>
    /// Values run 0 to 13 in declared order; this class sets only None and Wave.
    /// </summary>
    public enum UnderlineStyle
    {
        None, Normal, Word, Double, Dotted, Dash, DashDot, DashDotDot, Wave,
        Thick, HairLine, DoubleWave, HeavyWave, LongDash
    }

    /// <summary>
    /// Black and None share 0. Every other colour is its index shifted left four bits, for example
    /// Red = 5 &lt;&lt; 4 = 80, which leaves the low four bits at zero.
    /// </summary>
    public enum UnderlineColor
    {
        Black, None = 0, Blue = 1 << 4, Cyan = 2 << 4, LimeGreen = 3 << 4,
        Magenta = 4 << 4, Red = 5 << 4, Yellow = 6 << 4, White = 7 << 4,
        DarkBlue = 8 << 4, DarkCyan = 9 << 4, Green = 10 << 4,
        DarkMagenta = 11 << 4, Brown = 12 << 4, OliveGreen = 13 << 4,
        DarkGray = 14 << 4, Gray = 15 << 4
    }
}
