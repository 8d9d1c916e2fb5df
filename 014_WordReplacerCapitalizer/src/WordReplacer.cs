/*
 * Swaps configured words for their replacements. Each original becomes a delimiter-bounded pattern
 * from the pattern builder, and every case-insensitive match is rebuilt from its surrounding
 * delimiters plus the replacement. Entries run in list order on the previous result, so a later
 * entry can match text an earlier one produced.
 */
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Models;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace WordReplacerCapitalizer
{
    public class WordReplacer : IWordReplacer
    {
        private IWordReplacerCapitalizerSettings _wordReplacerCapitalizerSettings;

        private readonly IRegExReplacePatternBuilder _regExReplacePatternBuilder;

        public WordReplacer(IWordReplacerCapitalizerSettings wordReplacerCapitalizerSettings, IRegExReplacePatternBuilder regExReplacePatternBuilder)
        {
            _wordReplacerCapitalizerSettings = wordReplacerCapitalizerSettings;
            _regExReplacePatternBuilder = regExReplacePatternBuilder;
        }
        
        public string Apply(string input)
        {
            // Null or empty input yields an empty string, not null.
            if (string.IsNullOrEmpty(input)) return string.Empty;

            foreach (WordReplacement wordReplacement in _wordReplacerCapitalizerSettings.WordReplacements)
            {
                string pattern = _regExReplacePatternBuilder.Build(wordReplacement.Original);

                input = Regex.Replace(input, pattern, m =>
                {
                    var builder = new StringBuilder();
                    // First letter of the replacement, or empty when the replacement is empty.
                    var firstWordLetter = wordReplacement.Replacement.Substring(0, Math.Min(1, wordReplacement.Replacement.Length));

                    //If there is a space before the word
                    if (m.Groups[1].Index > 0 && firstWordLetter != m.Groups[1].Value)
                    {
                        // The leading delimiter is kept only past position 0 and when it differs
                        // from the replacement's first letter, so a replacement starting with that
                        // delimiter doesn't double it.
                        builder.Append(m.Groups[1]);
                    }

                    builder.Append(wordReplacement.Replacement);
                    var lastWordLetter = wordReplacement.Replacement.Substring(Math.Max(0, wordReplacement.Replacement.Length - 1)); //Whatever the last replacement letter is

                    //If there is a space after the word
                    if (m.Groups[3].Index < input.Length &&  lastWordLetter != m.Groups[3].Value)
                    {
                        // Group 3 is empty at the end of input; otherwise it is dropped when it
                        // equals the replacement's last letter, e.g. replacement "C+" before "+"
                        // gives "C+", not "C++".
                        builder.Append(m.Groups[3]);
                    }

                    return builder.ToString();

                }, RegexOptions.IgnoreCase);
            }

            return input;
        }
    }
}
