/*
 * Contract for a word lexicon: adding and cleaning words, prefix completion with stepping through
 * matches, file import and export, and removal.
 */
namespace TextHelper.TextEngine
{


    public interface IAutoText
    {
        void addWord(string word_to_add);
        void addAndClean(string word_to_add);
        string autoFill(string text_to_match);
        string getNext(string text_to_match);
        bool exportToLexiconFile(string filename);
        bool importFromLexiconFile(string filename);
        int getLetterHits();
        string getWord{get;}
        int Count { get; }
        
        
        
        
        void Remove(string word);
    }
}
