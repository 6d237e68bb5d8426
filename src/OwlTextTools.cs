/*
 * Reflows text for a UI Text so that line breaks fall in readable places, inserting '\n' between
 * lines and '{wc}' wherever a page of the field fills. WrapInsert measures lines with a shared
 * TextGenerator. At each line boundary it builds word and sentence data for the two lines with
 * GetLineInfo and reruns Pass until the break stops moving. Pass follows per-language rules that
 * are loaded once from the grammar resource: a word set for the active language and word-count
 * limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PNetJson;
using UnityEngine;
using UnityEngine.UI;

public static class OwlTextTools {
    
    static TextGenerator _tg = new TextGenerator();

    static Dictionary<string, HashSet<string>> _grammar = null;

    static char[] _extendedLetters = null;

    /// <summary>
    /// These are defaults used until the grammar resource loads; TryParse sets them to zero if a
    /// value cannot be parsed.
    /// </summary>
    static int _wordsInLastSent = 3;
    static int _wordsInLastLine = 2;

    /// <summary>
    /// Each '{wc}'-separated segment is wrapped on its own and joined back with the same marker, so
    /// existing page breaks are kept and each segment starts a new line count.
    /// </summary>
    public static string WcInsert(string text, Text textField)
    {

        var sb = new StringBuilder();

        var strings = Regex.Split(text, "{wc}");

        for (var i = 0; i < strings.Length; i++)
        {
            sb.Append(WrapInsert(strings[i], textField));
            if (i != strings.Length-1)
            {
                sb.Append("{wc}");
            }
        }


        return sb.ToString();
    }

  static HashSet<string> Grammar {
    get {
      if (_grammar == null) InitGrammar();
      // The dictionary lookup throws if the active language has no entry in the grammar resource.
      return _grammar[OwlLocalization.ActiveLanguage];
     }
  }

  static void InitGrammar() {

    _grammar = new Dictionary<string, HashSet<string>>();

    var text = Resources.Load("grammar") as TextAsset;

    var json = JSONValue.Parse(text.text);

    // Each entry maps a language key to a comma-separated word list, stored as a set for lookups
    // in Pass.
    foreach (var cat in json["сonjunction"].Obj) {
      
      
      string currentLang = cat.Key;
      
      var wordsString = cat.Value.Str;
      var wordsArr = wordsString.Split(',');
      var wordsHash = new HashSet<string>(wordsArr);
      _grammar.Add(currentLang, wordsHash);


    }


    _extendedLetters =
        json["extended_letter"].Str.Split(',').
        Select((p) =>
        {
            return p[0];
        }).ToArray();

    int.TryParse(json["words_in_last_sentence"].Str, out _wordsInLastSent);
    int.TryParse(json["words_in_last_line"].Str, out _wordsInLastLine);

  }


  /// <summary>
  /// Each loop pass measures the remaining text, takes its first two lines, lets Pass move the
  /// break earlier, inserts the break and carries on after it. The loop ends once the remainder
  /// fits on one line.
  /// </summary>
  public static string WrapInsert(string text, Text textField, bool insertWc = true, bool inf = false) {


    var tgSet = textField.GetGenerationSettings(textField.rectTransform.rect.size);

    _tg.Populate(text, tgSet);
    // A rect lower than one line still shows one line a page.
    var linesInRestrictedBounds = Math.Max(1, _tg.lineCount);
    // From here on the height is ignored, so every line of the remaining text is reported.
    tgSet.verticalOverflow = VerticalWrapMode.Overflow;


    _tg.Populate(text, tgSet);

    if (textField.rectTransform.rect.size.x == 0) return text;


    var offset = 0;

    for (var lineN = 1; ; lineN++) {
        
      _tg.Populate(text.Substring(offset), tgSet);
      var containerLines = _tg.lines;

      var completeLinesCount = containerLines.Count;

      if (completeLinesCount <= 1)
          break; // last line

      // When only two lines remain, the second line runs to the end of the text.
      var lines = new string[2];

      for (int i = 0; i < 2 && i < completeLinesCount - 1; i++)
          lines[i] = text.Substring(offset + containerLines[i].startCharIdx, containerLines[i + 1].startCharIdx - containerLines[i].startCharIdx);

      if (completeLinesCount == 2)
          lines[completeLinesCount - 1] = text.Substring(offset + containerLines[completeLinesCount - 1].startCharIdx);


      var breakInsertOffset = containerLines[1].startCharIdx;

      var fLine = GetLineInfo(lines[0]);
      var sLine = GetLineInfo(lines[1]);

      var pass0 = Pass(fLine, sLine, breakInsertOffset);

      // Pass changes fLine and sLine in place, so each rerun continues from the last one until the
      // offset settles.
      while (breakInsertOffset != pass0)
      {
          breakInsertOffset = pass0;
          pass0 = Pass(fLine, sLine, breakInsertOffset);
      }
      
      // A result of zero or less would leave the first line empty, so the generator's own break is
      // used instead.
      if (pass0 <= 0)
      {
          breakInsertOffset = containerLines[1].startCharIdx;
      }
      
      // If the field holds three lines, breaks one and two become '\n' and break three becomes
      // '{wc}', so a page marker falls after every full page.
      text = text.Insert(offset + breakInsertOffset, (insertWc && lineN % linesInRestrictedBounds == 0) ? "{wc}" : "\n");
      // This skips the inserted marker, four characters for '{wc}' or one for '\n', so the next
      // pass starts on the new line.
      offset += breakInsertOffset + ((insertWc && lineN % linesInRestrictedBounds == 0) ? 4 : 1);
    }

    return text;
  }



    /// <summary>
    /// Moves trailing words from the first line to the front of the second. It returns the start
    /// index of the last word moved, or the given offset if none moved. Three rules run in order:
    /// grammar-set words that end the last sentence, a short trailing sentence fragment, and then
    /// an underfilled second line.
    /// </summary>
    static int Pass(LineInfo firstLine, LineInfo secondLine, int offset)
    {
        var wordsInLastSentence = firstLine.GetWordsInLastSentence();
        
        var newOffset = offset;

        if (wordsInLastSentence.Count > 0)
        {
            var wi = wordsInLastSentence.Last();

            // A listed word moves down only while the last sentence still has at least
            // _wordsInLastSent words.
            while (wordsInLastSentence.Count >= _wordsInLastSent && Grammar.Contains(wi.Word))
            {
                firstLine.RemoveLastWord();
                wordsInLastSentence = firstLine.GetWordsInLastSentence();

                secondLine.InsertFirstWord(wi);
                newOffset = wi.StartIdx;

                wi = wordsInLastSentence.Last();
            }

            // Example with _wordsInLastSent of 3: in 'She said he came home. Then we', five words
            // come before the sentence end and two follow it, so 'Then' and 'we' both move down
            // and the break lands before 'Then'.
            if (firstLine.Words.Count - wordsInLastSentence.Count > _wordsInLastSent)
            {
                while (wordsInLastSentence.Count < _wordsInLastSent && wordsInLastSentence.Count > 0)
                {
                    wi = wordsInLastSentence.Last();
                    firstLine.RemoveLastWord();
                    wordsInLastSentence = firstLine.GetWordsInLastSentence();
                    
                    secondLine.InsertFirstWord(wi);
                    newOffset = wi.StartIdx;
                }
            }

            // Length sums word lengths and ignores spaces and punctuation. Words keep moving while
            // the second line has fewer than _wordsInLastLine words and is under half the first
            // line's length.
            while (wordsInLastSentence.Count > 0 && (secondLine.Words.Count < _wordsInLastLine && ((float)firstLine.Length / secondLine.Length) > 2.0f))
            {

                wi = wordsInLastSentence.Last();
                firstLine.RemoveLastWord();
                wordsInLastSentence = firstLine.GetWordsInLastSentence();

                secondLine.InsertFirstWord(wi);
                newOffset = wi.StartIdx;
            }            
        }


        return newOffset;
    }



    /// <summary>
    /// Splits a line into words with their positions and records sentence ends. A word is a run of
    /// letters, guillemets, or hyphens inside a word. Any other character ends a word, and '.',
    /// '!', '?' or '…' also mark a sentence end.
    /// </summary>
    private static LineInfo GetLineInfo(string text)
    {
        var li = new LineInfo();

        bool word = false;
        int start = 0;

        for (int i = 0; i < text.Length; i++)
        {
            // A brace group with at most three characters between the braces, such as '{wc}', is
            // skipped whole; longer groups are read as ordinary text.
            if (text[i].Equals('{'))
            {
                var j = (i+1);
                var n = 1;
                while (j < text.Length && !text[j].Equals('}')) 
                {
                  j++;
                  n++;
                }
                if (n <= 4)
                {
                    i = j;
                    continue;
                }
            }
            if (Char.IsLetter(text[i]) || ( (text[i].Equals('-') && word) || text[i].Equals('«') || text[i].Equals('»') ))
            {
                if (!word) start = i;
                word = true;
            }
            else
            {
                if (word)
                {

                    li.Words.Add(new LineInfo.WordInfo(text.Substring(start, i - start), start, i - 1));
                }

                if (text[i].Equals('.') || text[i].Equals('!') || text[i].Equals('?') || text[i].Equals('…'))
                {
                    li.MarkEndSentence();
                }

                word = false;
            }

        }

        if (word)
            li.Words.Add(new LineInfo.WordInfo(text.Substring(start), start, text.Length - 1));

        return li;
    }
    


    /// <summary>
    /// Sentence holds the word counts at which sentences end, so the words after its last entry
    /// form the unfinished last sentence.
    /// </summary>
    public class LineInfo
    {
        public List<WordInfo> Words = new List<WordInfo>();
        public List<int> Sentence = new List<int>();

        public void MarkEndSentence()
        {
            // A repeated mark with no word in between is skipped, so '?!' records one sentence
            // end.
            if (!Sentence.Any() || Sentence.Last() != Words.Count())
            {
                Sentence.Add(Words.Count);
            }
        }

        public void RemoveLastWord()
        {
            if(Words.Count > 0)
                Words.RemoveAt(Words.Count - 1);

            for (int i = 0; i < Sentence.Count; i++)
            {
                if (Sentence[i] > Words.Count)
                {
                    Sentence.Remove(Sentence[i]);
                } 
            }
        }

        public void InsertFirstWord(WordInfo word)
        {
            Words.Insert(0, word);
            if(Sentence.Any()) Sentence[0]++;
        }

        public List<WordInfo> GetWordsInFirstSentence()
        {
            if (Sentence.Any())
            {
                return Words.Take(Sentence.First()).ToList();
            }
            
            return Words;
        }

        public List<WordInfo> GetWordsInLastSentence()
        {
            if (Sentence.Any())
            {
                var start = Sentence.Last();
                return Words.Skip(start).Take(Words.Count - start).ToList();
            }

            // With no sentence end recorded, the whole line counts as one sentence and the list
            // itself is returned, not a copy.
            return Words;
        }


        public int Length
        {
            get
            {
                int length = 0;

                for (int i = 0; i < Words.Count; i++)
                {
                    length += Words[i].Length;
                }

                return length;
            }
        }


        public class WordInfo
        {
            public string Word;
            public int StartIdx;
            public int EndIdx;
            public int Length;

            public WordInfo(string word, int start, int end)
            {
                Word = word;
                StartIdx = start;
                EndIdx = end;
                Length = end - start;
            }

            public override string ToString()
            {
                return Word + " : " + StartIdx + " - " + EndIdx;
            }
        }
    }
}
