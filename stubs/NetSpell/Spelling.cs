// Stand-in for NetSpell.SpellChecker (served by no registry): only the members RalveTro uses.
// The checking and the suggestions are WeCantSpell.Hunspell's; SpellCheck() has no dialog here and
// takes the first suggestion for each misspelled word, or deletes the word where there is none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using WeCantSpell.Hunspell;

namespace NetSpell.SpellChecker
{
    public class WordDictionary
    {
        public string DictionaryFolder = "";
        public string DictionaryFile = "en-US.dic";

        private string loadedPath;
        private WordList words;

        // A bare file name is looked for in DictionaryFolder; the .aff lies beside the .dic.
        internal WordList Words
        {
            get
            {
                string path = Path.IsPathRooted(DictionaryFile) ? DictionaryFile : Path.Combine(DictionaryFolder, DictionaryFile);
                if (words == null || path != loadedPath)
                {
                    words = WordList.CreateFromFiles(path);
                    loadedPath = path;
                }
                return words;
            }
        }
    }

    public class SpellingEventArgs : EventArgs
    {
        public int TextIndex;
        public string Word;

        public SpellingEventArgs(string word, int textIndex)
        {
            Word = word;
            TextIndex = textIndex;
        }
    }

    public class ReplaceWordEventArgs : SpellingEventArgs
    {
        public string ReplacementWord;

        public ReplaceWordEventArgs(string replacementWord, string word, int textIndex) : base(word, textIndex)
        {
            ReplacementWord = replacementWord;
        }
    }

    public class Spelling
    {
        public delegate void ReplacedWordEventHandler(object sender, ReplaceWordEventArgs e);
        public delegate void DeletedWordEventHandler(object sender, SpellingEventArgs e);

        public event ReplacedWordEventHandler ReplacedWord;
        public event DeletedWordEventHandler DeletedWord;

        public WordDictionary Dictionary = new WordDictionary();
        public string Text = "";
        public List<string> Suggestions = new List<string>();

        private static readonly Regex wordEx = new Regex(@"\b[\w']+\b");

        public bool TestWord(string word)
        {
            return Dictionary.Words.Check(word);
        }

        public void Suggest(string word)
        {
            Suggestions = Dictionary.Words.Suggest(word).ToList();
        }

        // Indices in the events refer to Text as it stands when each event is raised.
        public void SpellCheck()
        {
            int index = 0;
            Match m;
            while ((m = wordEx.Match(Text, index)).Success)
            {
                index = m.Index + m.Length;
                if (TestWord(m.Value))
                    continue;
                Suggest(m.Value);
                if (Suggestions.Count > 0)
                {
                    Text = Text.Substring(0, m.Index) + Suggestions[0] + Text.Substring(index);
                    index = m.Index + Suggestions[0].Length;
                    if (ReplacedWord != null)
                        ReplacedWord(this, new ReplaceWordEventArgs(Suggestions[0], m.Value, m.Index));
                }
                else
                {
                    Text = Text.Remove(m.Index, m.Length);
                    index = m.Index;
                    if (DeletedWord != null)
                        DeletedWord(this, new SpellingEventArgs(m.Value, m.Index));
                }
            }
        }
    }
}
