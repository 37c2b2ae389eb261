/*
 * Adds word completion to a text box. On each edit, the word before the caret is matched against
 * an IAutoText lexicon, and the matches are shown in a list box placed under the caret. Filling
 * the list moves focus to it. A key typed there is stored and replayed in the text box when it
 * gets focus back. Tab or Enter inserts the rest of the chosen word, and Escape or other control
 * keys hide the list. The text box, list and lexicon are attached through the connect setters
 * before use, and file import and export pass straight to the lexicon.
 */
using System;
using System.Windows.Forms;
using TextHelper.TextEngine;

namespace TextHelper
{
    /// <summary>
    /// Operations a host form uses to attach the controls and the lexicon, edit the lexicon, and
    /// read the word being typed.
    /// </summary>
    public interface ITextBoxHelper
    {
        ListBox fillList(ref ListBox list_to_fill);
        bool exportToFile();
        bool exportToFile(string FileName);
        bool importFromFile();
        bool importFromFile(string FileName);

        void addWord();
        void removeWord(string word);

        TextBoxBase connectTextBox { set;}
        ListBox connectFloater { set;}
        IAutoText connectSimpleText { set;  }

        string getWritten { get; }
    
    
    }
    public class TextBoxHelper : ITextBoxHelper
    {
        /// <summary>
        /// Minimum typed length before completion runs.
        /// </summary>
        private const int   ACTIVE_ON   = 3;
        ListBox mFloater;
        TextBoxBase mTextBox;
        IAutoText mAT;
        /// <summary>
        /// Most items fillList shows in the list.
        /// </summary>
        int         mFloatLines;
        /// <summary>
        /// Set by the list's KeyPress and consumed by the text box's GotFocus handler.
        /// </summary>
        char        mKey;
        /// <summary>
        /// Partial word before the caret, updated on each text change made with no selection.
        /// </summary>
        string      mWritten;

        public TextBoxHelper(int float_lines)
        {
            mFloatLines = float_lines;
        }

        /// <summary>
        /// Hooks up the handlers that drive completion. fillList and insertWord read mTextBox, so
        /// it must be set before the list is used.
        /// </summary>
        public TextBoxBase connectTextBox
        {
           set
            {
                mTextBox = value; 
                mTextBox.TextChanged += new EventHandler(my_box_TextChanged);
                mTextBox.KeyDown += new KeyEventHandler(my_box_KeyDown);
                mTextBox.GotFocus += new EventHandler(my_box_GotFocus);
            }
        }
        private void mFloater_LostFocus(object sender, EventArgs e)
        {
            hideSimilarsList();
        }
        /// <summary>
        /// The list's KeyPress and LostFocus handlers are what hand typing and focus back to the
        /// text box.
        /// </summary>
        public ListBox connectFloater
        {
            set { 
            mFloater = value;
            mFloater.KeyPress +=  new KeyPressEventHandler(my_list_KeyPress);
            mFloater.LostFocus += new EventHandler(mFloater_LostFocus);
            }
        }
         public IAutoText connectSimpleText
        {
             set 
            { 
                // Only the first lexicon assigned is kept, and later assignments are ignored.
                if (mAT == null)
                {                   
                    mAT = value;
                }
            
            }
        }

        private void hideSimilarsList()
        {
            if (mFloater != null)
                if (mFloater.Visible)
                    mFloater.Visible = false;
        }


        private void my_box_TextChanged(object sender, EventArgs e)
        {
            // Runs only when nothing is selected, so an edit that leaves text selected does not
            // start completion.
            if (((TextBoxBase)sender).SelectionLength == 0)
            {
                hideSimilarsList();

                    int end = ((TextBoxBase)sender).SelectionStart;
                    int start = ((TextBoxBase)sender).SelectionStart;

                    // Walks left from the char before the caret and stops after a space, at the
                    // start of the text, or at a char that follows a newline. With the caret at 0
                    // the loop does not run, so mWritten is empty.
                    for (int x = end-1; x >= 0; x--)
                    {
                        if (((TextBoxBase)sender).Text[x] == ' ')
                        {
                            start = x + 1;
                            break;
                        }
                        else if (x == 0)
                        {
                            start = x; 
                            break;
                        
                        }
                        else if (((TextBoxBase)sender).Text[x-1] == '\n')
                        {
                            start = x;     
                            break;
                        }
                    }

                    // With the caret at 7 in "say hello" and the space at 3, start is 4 and mWritten
                    // is "hel".
                    mWritten = ((TextBoxBase)sender).Text.Substring(start,end-start);

                    // autoFill sets the lexicon's match state, which fillList then reads through
                    // getWord and getNext.
                    if (mWritten.Length >= ACTIVE_ON)

                        mAT.autoFill(mWritten);
     
                    // fillList also moves focus to the list, so the next keystroke lands there and
                    // comes back through mKey.
                    if (mFloater != null)
                        if (mWritten.Length >= ACTIVE_ON)
                            fillList(ref mFloater);
            }
        }

        /// <summary>
        /// Asks for a file name with a save dialog. It returns false on cancel or when no lexicon
        /// is attached, and otherwise returns the lexicon's result.
        /// </summary>
        public bool exportToFile()
        {
            FileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = "c:\\";
            saveFileDialog.Filter = "txt files (*.txt)|*.txt";
            saveFileDialog.RestoreDirectory = true;


            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (mAT != null)

                if (saveFileDialog.FileName !=string.Empty || saveFileDialog.FileName !=null)
                    return mAT.exportToLexiconFile(saveFileDialog.FileName);
            }
            return false;
        }
        public bool exportToFile(string FileName)
        {
            if (mAT != null)
                if (FileName != string.Empty || FileName != null)
                    return mAT.exportToLexiconFile(FileName);
            return false;
        }

        /// <summary>
        /// Same flow as exportToFile, with an open dialog, reading words into the lexicon.
        /// </summary>
        public bool importFromFile()
        {
            FileDialog importFileDialog = new OpenFileDialog();
            importFileDialog.InitialDirectory = "c:\\";
            importFileDialog.Filter = "txt files (*.txt)|*.txt";
            importFileDialog.RestoreDirectory = true;


            if (importFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (mAT != null)
                    if (importFileDialog.FileName != string.Empty || importFileDialog.FileName != null)
                        return mAT.importFromLexiconFile(importFileDialog.FileName);
            }
            return false;
        }
        public bool importFromFile(string FileName)
        {
            if (mAT != null)
                if (FileName != string.Empty || FileName != null)
                    return mAT.importFromLexiconFile(FileName);
            return false;
        }

        /// <summary>
        /// Shows the first match from autoFill, then asks getNext for more until it returns the
        /// previous word again or mFloatLines items are listed. The lexicon marks the end of
        /// matches by repeating its last word.
        /// </summary>
        public ListBox fillList(ref ListBox list_to_fill)
        {
            list_to_fill.Items.Clear();
            string word1;
            word1 = mAT.getWord;
            
            // Add returns the new index, which is 0 on the cleared list, so f is 0 only when a
            // first match exists; 1 marks that there is none.
            int f = (mAT.getWord != string.Empty) ? list_to_fill.Items.Add(mAT.getWord) : 1;
            
            if (f == 0)
            {
                while (true)
                {

                    // The left side is read before the assignment, so this compares the previous
                    // word with the one just returned.
                    if (word1 == (word1 = mAT.getNext(mWritten)))
                    {
                        break;
                    }
                    if (list_to_fill.Items.Count < mFloatLines)
                        list_to_fill.Items.Add(word1);
                    else
                        break;
                }
            }
            if (list_to_fill.Items.Count > 0)
            {
                mFloater.Visible = true;
                list_to_fill.SelectedIndex = 0;
                // Puts the list 5 pixels right of the caret and one pixel below its line, in the
                // text box's parent coordinates.
                list_to_fill.Left = mTextBox.Left + mTextBox.GetPositionFromCharIndex(mTextBox.SelectionStart).X + 5;
                list_to_fill.Top = mTextBox.Top + mTextBox.GetPositionFromCharIndex(mTextBox.SelectionStart).Y  +mTextBox.Font.Height+1 ;
                
                // Allows one spare row and caps the height at 140. With an ItemHeight of 13, 4
                // items give 65, while 12 items give 169, which is cut to 140.
                mFloater.Height = ((mFloater.ItemHeight * (mFloater.Items.Count+1)) < 140)? mFloater.ItemHeight * (mFloater.Items.Count + 1) :140;
                list_to_fill.Focus();
            }
            
            return list_to_fill;
        }

        public void addWord()
        {
            // Passes the whole text box content to the lexicon, which splits it and cleans it into
            // words.
            mAT.addAndClean(mTextBox.Text);            
        }
        public void removeWord(string word)
        {
            mAT.Remove(word);
            
        }

        public string getWritten
        {
            get { return mWritten; }
        }


        //mTextBox.GotFocus
        private void my_box_GotFocus(object sender, EventArgs e)
        {
            // Replays the key typed while the list had focus. Backspace deletes the char
            // before the caret; any other key is inserted. A null char means none is pending.
            if (mKey == (char)Keys.Back)
            {
                mTextBox.Select(mTextBox.SelectionStart - 1, 1);
                mTextBox.SelectedText = "";


            }
            else if (mKey != '\0')
            {
                mTextBox.Select(mTextBox.SelectionStart, 0);
                mTextBox.SelectedText = mKey.ToString();

            }
            mKey = '\0';
        }


        //mTextBox.KeyDown
        private void my_box_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.KeyCode == Keys.Escape) hideSimilarsList();

            // Only a completion that the shown list offers is inserted.
            if (e.KeyCode == Keys.Tab)
                if (mFloater.Visible && mFloater.Items.Count > 0)
                {
                    insertWord();
                }


        }

        //My list...
        private void my_list_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Any char from space upward counts as typing, as does backspace. It is stored for the
            // GotFocus handler to replay.
            if (e.KeyChar >= ' ' && e.KeyChar <= char.MaxValue || e.KeyChar == (char)Keys.Back)
            {
                
                mKey = e.KeyChar;
                mTextBox.Focus();
            }
            else if (e.KeyChar == (char)Keys.Enter && mFloater.Items.Count > 0)
            {
                    // Enter accepts the selected item.
                    insertWord();
            }
            else
            {
                // Other control keys close the list and return focus without typing anything.
                hideSimilarsList();
                mTextBox.Focus();
            }
        }

        /// <summary>
        /// Inserts only the part of the selected word past the matched prefix and moves the caret
        /// to its end. With "hel" typed and "hello" selected, getLetterHits is 3, so "lo" is
        /// inserted at the caret and the caret moves 2 to the right.
        /// </summary>
        private void insertWord()
        {
            int caret = mTextBox.SelectionStart;
            int word_hits = mAT.getLetterHits();
            int newCaret = caret + mFloater.SelectedItem.ToString().Remove(0, word_hits).Length;

            // Assigning Text resets the caret, which is why newCaret is computed beforehand and
            // restored next.
            mTextBox.Text = mTextBox.Text.Insert(caret, mFloater.SelectedItem.ToString().Remove(0, word_hits));
            mTextBox.SelectionStart = newCaret;
            mTextBox.ScrollToCaret();
            mTextBox.Focus();
        }
    }

}
