/*
 * Holds a lexicon of words in 65536 lists, one for each first-char code, and finds completions for
 * a typed prefix. Words arrive through addWord, addAndClean or a lexicon file. They are stored
 * only when at least five chars long and not already present, and with a lowercased first letter.
 * Buckets are sorted by length after each bulk add. autoFill finds the first match and getNext
 * steps on from it, while getWord and getLetterHits read the match state both leave behind.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace TextHelper.TextEngine
{
    /// <summary>
    /// Summary description for AutoText.
    /// </summary>
    public class AutoText : IAutoText
    {

        /// <summary>
        /// The top list holds the per-char buckets and also acts as the length comparer used to
        /// sort them.
        /// </summary>
        private class StringList : ArrayList, IComparer
        {
            const int MAX_TREE = 256 * 256;
            
            /// <summary>
            /// Orders strings by length only, so shorter words come first and are offered first.
            /// ArrayList.Sort is not stable, so words of equal length keep no fixed order.
            /// </summary>
            int IComparer.Compare(Object x, Object y)
            {

                if (  (x is String) && (y is String)  )
                {

                    return Comparer.Default.Compare(x.ToString().Length, y.ToString().Length);                
                }
                else
                {
                    return Comparer.Default.Compare(x, y);
                }
            }
            /// <summary>
            /// Only a top list (zeroStart) gets the 65536 child buckets; the children stay empty,
            /// flat lists.
            /// </summary>
            public StringList(bool zeroStart)
            {
                if (zeroStart)
                {
                    for (int item=0;item<MAX_TREE;item++)
                        base.Add(new StringList(false));
                }
            }
            /// <summary>
            /// Sorts each non-empty bucket, passing this list as the comparer.
            /// </summary>
            public void Sort()
            {
                for (int item=0;item<Count;item++)
                    if (((StringList)this[item]).Count > 0)
                    {
                        ((StringList)this[item]).Sort(this);     
                    }
                
            }

            /// <summary>
            /// Routes the word into the bucket for its first char, through the bucket's own
            /// ArrayList operations. An empty string throws here.
            /// </summary>
            public int Add(Object value)
            {
                // The char converts to its code, 0 to 65535, so every first char has a bucket.
                return ((ArrayList)this[value.ToString()[0]]).Add(value);
            }
            /// <summary>
            /// Removes the first equal entry from the word's bucket; a word that is not there
            /// leaves the bucket unchanged.
            /// </summary>
            public new void Remove(Object value)
            {
                ((ArrayList)this[value.ToString()[0]]).Remove(value);
            }

        } 
        
        /// <summary>
        /// Words shorter than this are never stored.
        /// </summary>
        private const int SMALLEST_WORD = 5;
        /// <summary>
        /// A candidate must be at least this many chars longer than the typed text.
        /// </summary>
        private const int BIGGER        = 2;
        private StringList mWords;
        /// <summary>
        /// Length of the matched prefix for the last match, returned by getLetterHits.
        /// </summary>
        private int mRemember;
        /// <summary>
        /// Index of the current match inside bucket mSimilarTree, or -1 when there is none; getWord
        /// reads it.
        /// </summary>
        private int mSimilar;
        /// <summary>
        /// Search cursor. getNext resumes just after it and sets it to -1 when nothing further
        /// matches.
        /// </summary>
        private int mSimilars;
        /// <summary>
        /// Bucket index, a char code, of the current match.
        /// </summary>
        private int mSimilarTree;
        /// <summary>
        /// Chars trimmed from both ends of each piece in addAndClean.
        /// </summary>
        private char[] ridof = {    '.', ',', '\'', '*', '^', '~', '?', '`',//chars
                                    '=', ')', '(', '/', '&', '%', '¤', '#', '"', '!', '@',//chars
                                    'Ј', '$', 'Ђ', '{', '[', ']', '}', '\\',
                                    '+', '-', '`', 'ґ', ';', ':', '-', '_',
                                    '<', '>', '|', '§', 'Ѕ'
                                    };

        /// <summary>
        /// AutoText constructor
        /// </summary>
        public AutoText()
        {
            // Creates all 65536 buckets up front.
            mWords = new StringList(true);    
            mSimilar = mSimilars = mSimilarTree = -1;
        
        }

        /// <summary>
        /// Checks if a word already exist
        /// </summary>
        /// <param name="string_to_check">The word to check</param>
        /// <returns>Returns a bool value...txt</returns>
        private bool checkIfExist(string string_to_check)
        {

            // Short words report true, so callers never add them. Only the bucket for the word's
            // first char, as given, is searched, and lengths are compared before content.
            if (string_to_check.Length >= AutoText.SMALLEST_WORD)
            {
                for (int i = 0; i < ((StringList)mWords[string_to_check[0]]).Count; i++)
                {
                    if (((StringList)mWords[string_to_check[0]])[i].ToString().Length == string_to_check.Length)
                    {
                        if ( ((StringList)mWords[string_to_check[0]])[i].ToString() == string_to_check)
                        {
                            return true;
                        }
                    }
                    
                }
            }
            else return true;
            
            
            return false;
        }
       
        /// <summary>
        /// Returns written_word.Length when every char matches lexicon_word at the same position,
        /// with only the first char compared case-insensitively, and 0 otherwise. "Hel" against
        /// "hello" gives 3, while "hex" fails at its third char and gives 0. lexicon_word must be
        /// at least as long as written_word, which autoText ensures.
        /// </summary>
        private int checkLetters(string written_word, string lexicon_word)
        {
            int hits = 0;
            for (int i = 0; i < written_word.Length; i++)
            {
                if (hits < written_word.Length)
                {                   
                    if (lexicon_word[hits] == written_word[hits] || 
                        (hits == 0 && lexicon_word[hits].ToString().ToLower() == written_word[hits].ToString().ToLower()))
                        hits++;
                    else
                        return 0;
                }
            }

            return hits;
        }
        /// <summary>
        /// Auto fill text
        /// </summary>
        /// <param name="text_to_match"></param>
        public string autoFill(string text_to_match)
        {
            // Resets the match so getWord is empty when nothing is found. The bucket is chosen by
            // the lowercased first char, which is where addWord stores words.
            mSimilar = mSimilars = -1;
            if (text_to_match != string.Empty)
                if (((StringList)mWords[text_to_match.ToLower()[0]]).Count > 0)
                    return autoText(text_to_match, 0);
                else
                    return "";
            return "";
        }
        public string getWord
        {
            get
            {
                if (mSimilar >= 0)
                return ((StringList)mWords[mSimilarTree])[mSimilar].ToString();
                else return "";
            }
        }
        public int Count
        {
            get
            {
                // Sums the word counts of all buckets.
                int Total = 0;
                for (int i = 0; i < mWords.Count; i++) 
                    Total += ((StringList)mWords[i]).Count;

                return Total;
            }
        }
        public int getLetterHits()
        {
            return mRemember;
        }
        /// <summary>
        /// Searches past the last match. If nothing further matches, mSimilars is unchanged and
        /// gets reset to -1, while mSimilar still names the old match, so the same word comes back
        /// again; fillList treats that repeat as the end.
        /// </summary>
        public string getNext(string text_to_match)
        {
            if (((StringList)mWords[text_to_match.ToLower()[0]]).Count > 0)
            {
                int previousSimilars = mSimilars;
                string match = autoText(text_to_match, mSimilars + 1);

                if (previousSimilars == mSimilars)
                    mSimilars = -1;

                return match;
            }
            else return "";
        }
        /// <summary>
        /// Scans the bucket from start for the first word that begins with text and is at least
        /// BIGGER chars longer. checkLetters returns only 0 or text.Length, so only the first match
        /// raises WordHits and later matches never replace it. With "hel" and a bucket sorted as
        /// "hello", "helmet", the scan picks "hello" (5 &gt;= 3 + 2) and sets mRemember to 3.
        /// </summary>
        private string autoText(string text, int start)
        {
            int WordHits = 0;
            for (int i = start; i < ((StringList)mWords[text.ToLower()[0]]).Count; i++)//Start looking
            {             
                int WordLength = ((StringList)mWords[text.ToLower()[0]])[i].ToString().Length;
                string WordItem = ((StringList)mWords[text.ToLower()[0]])[i].ToString();
                int hits = 0;
                if ((text.Length + BIGGER) <= WordLength)
                {
                    hits = checkLetters(text, WordItem);
                    if (WordHits < hits)
                    {
                        WordHits = hits;
                        mSimilar = mSimilars =  i;                        
                        mSimilarTree = text.ToLower()[0];
                        mRemember = WordHits;
                    }
                }
            }
                            
            // When this scan finds nothing, mSimilar still holds the earlier match, unless
            // autoFill has reset it.
            if (mSimilar >= 0)
                return ((StringList)mWords[mSimilarTree])[mSimilar].ToString();
            else 
                return "";
        }
        /// <summary>
        /// Add a new word
        /// </summary>
        /// <param name="word_to_add"></param>
        public void addWord(string word_to_add)
        {
            if (word_to_add.Length >= SMALLEST_WORD)
            {
                // Stored with the first letter lowercased, in the bucket that lookups search.
                word_to_add = word_to_add[0].ToString().ToLower() + word_to_add.Remove(0, 1);
                if (!checkIfExist(word_to_add))
                    mWords.Add(word_to_add);
            }
        }
        /// <summary>
        /// Turns tabs and line breaks into spaces, splits on spaces, trims the ridof chars from
        /// each piece, and adds what is left through addWord. All buckets are then sorted so
        /// autoText sees words in length order.
        /// </summary>
        public void addAndClean(string word_to_add)
        {
            word_to_add = word_to_add.Replace('\t', ' ');
            word_to_add = word_to_add.Replace('\n', ' ');
            word_to_add = word_to_add.Replace('\r', ' ');
            
            // Runs of spaces leave empty pieces, which are skipped below.
            string[] cleanUpArray = word_to_add.Split(' ');
      
            for (int i = 0; i < cleanUpArray.Length; i++)
            {
                cleanUpArray[i] = cleanUpArray[i].TrimEnd(ridof);
                cleanUpArray[i] = cleanUpArray[i].TrimStart(ridof);
                if (cleanUpArray[i] != string.Empty)
                {
                    
                    if (!checkIfExist(cleanUpArray[i]))
                    {
                        cleanUpArray[i] = cleanUpArray[i][0].ToString().ToLower() + cleanUpArray[i].Remove(0, 1);

                        addWord(cleanUpArray[i]);
                    }
                }
            }
            
            mWords.Sort();
            
        }
        /// <summary>
        /// Export to a simple text file
        /// </summary>
        /// <returns></returns>
        public bool exportToLexiconFile(string filename)
        {

            // Writes one word per line, with buckets in char-code order; any exception gives
            // false.
            try
            {
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(filename))
                {
                    for (int i = 0; i < mWords.Count; i++)
                    {
                        for (int ii = 0; ii < ((StringList)mWords[i]).Count; ii++)
                            writer.WriteLine(((StringList)mWords[i])[ii].ToString());
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Import from an lex txt file
        /// </summary>
        /// <returns></returns>
        public bool importFromLexiconFile(string filename)
        {
            // Each line passes through addWord, so short, blank and repeated lines are dropped,
            // and the buckets are sorted once after reading. Any exception gives false, and words
            // added before it stay in the lexicon.
            try
            {
                using (System.IO.StreamReader file = System.IO.File.OpenText(filename))
                {
                    String line = "";
                    while ((line = file.ReadLine()) != null)
                    {
                        addWord(line);
                    }
                    mWords.Sort();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Remove word from dictionary
        /// </summary>
        /// <param name="word"></param>
        public void Remove(String word)
        {
            if (checkIfExist(word))
            {
                mWords.Remove(word);
            }
        }

    }
}
