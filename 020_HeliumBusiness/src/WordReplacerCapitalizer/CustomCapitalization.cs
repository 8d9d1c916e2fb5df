/*
 * Restores fixed spellings: each entry in the custom capitalization list is matched
 * case-insensitively as a whole delimited word and rewritten in the entry's exact casing. The
 * surrounding delimiters stay in place.
 */
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;

namespace Helium.Business.WordReplacerCapitalizer;

public class CustomCapitalization : ICustomCapitalization
{
    private IWordReplacerCapitalizerSettings _wordReplacerCapitalizerSettings;
    private readonly IRegExReplacePatternBuilder _regExReplacePatternBuilder;

    public CustomCapitalization(
        IWordReplacerCapitalizerSettings wordReplacerCapitalizerSettings,
        IRegExReplacePatternBuilder regExReplacePatternBuilder
    )
    {
        _wordReplacerCapitalizerSettings = wordReplacerCapitalizerSettings;
        _regExReplacePatternBuilder = regExReplacePatternBuilder;
    }

    public string Apply(string input)
    {
        var result = input;

        // With no delimiters configured, no pattern is built and the input is returned as is.
        if (_wordReplacerCapitalizerSettings.Delimiters != null &&
            _wordReplacerCapitalizerSettings.Delimiters.Length > 0)
        {
            foreach (var customCapitalization in _wordReplacerCapitalizerSettings.CustomCapitalizationList)
            {
                var regex = _regExReplacePatternBuilder.Build(customCapitalization);

                // Groups 1 and 3 hold the delimiters or string edges around the word, so with
                // entry "iPhone" and space as a delimiter, "My Iphone case" becomes "My iPhone
                // case".
                var replacementString = "${1}" + (customCapitalization ?? "") + "${3}";

                result = Regex.Replace(
                    result,
                    regex,
                    replacementString,
                    RegexOptions.IgnoreCase
                );
            }
        }

        return result;
    }
}
