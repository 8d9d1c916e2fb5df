/*
 * Restores the exact casing of listed terms. Each custom capitalization entry becomes a
 * delimiter-bounded pattern, is matched case-insensitively and is rewritten in the entry's own
 * spelling, one entry after another on the running result.
 */
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using System;
using System.Text.RegularExpressions;

namespace WordReplacerCapitalizer
{
    public class CustomCapitalization : ICustomCapitalization
    {
        private IWordReplacerCapitalizerSettings _wordReplacerCapitalizerSettings;

        private readonly IRegExReplacePatternBuilder _regExReplacePatternBuilder;

        public CustomCapitalization(IWordReplacerCapitalizerSettings wordReplacerCapitalizerSettings,
            IRegExReplacePatternBuilder regExReplacePatternBuilder)
        {
            _wordReplacerCapitalizerSettings = wordReplacerCapitalizerSettings;
            _regExReplacePatternBuilder = regExReplacePatternBuilder;
        }
        
        public string Apply(string input)
        {
            // With no delimiters configured, the input comes back unchanged and the list is never
            // read.
            if (_wordReplacerCapitalizerSettings.Delimiters != null && _wordReplacerCapitalizerSettings.Delimiters.Length > 0)
            {
                foreach (string original in _wordReplacerCapitalizerSettings.CustomCapitalizationList)
                {
                    var pattern = _regExReplacePatternBuilder.Build(original);
                    // Groups 1 and 3 keep the surrounding delimiter or anchor, while group 2 is
                    // swapped for the entry's spelling.
                    string replacement = "${1}" + $"{original}" + "${3}";

                        input = Regex.Replace(input, pattern, replacement, RegexOptions.IgnoreCase);
                }
            }

            return input;
        }
    }
}
