/*
 * Applies configured word replacements in list order, each to the output of the ones before,
 * matching the original case-insensitively as a whole word. The evaluator rebuilds each hit so a
 * delimiter is not doubled.
 */
using System.Text;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;

namespace Helium.Business.WordReplacerCapitalizer;

public class WordReplacer : IWordReplacer
{
    private IWordReplacerCapitalizerSettings _wordReplacerCapitalizerSettings;
    private readonly IRegExReplacePatternBuilder _regExReplacePatternBuilder;

    public WordReplacer(
        IWordReplacerCapitalizerSettings wordReplacerCapitalizerSettings,
        IRegExReplacePatternBuilder regExReplacePatternBuilder
    )
    {
        _wordReplacerCapitalizerSettings = wordReplacerCapitalizerSettings;
        _regExReplacePatternBuilder = regExReplacePatternBuilder;
    }

    public string Apply(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return string.Empty;
        }

        // Replace all words in text
        foreach (var wordReplacement in _wordReplacerCapitalizerSettings.WordReplacements)
        {
            // Perform replace
            var regex = _regExReplacePatternBuilder.Build(wordReplacement.Original);

            // Do not replacement if already delimited
            input = Regex.Replace(
                input,
                regex,
                match =>
                {
                    // Example with space as a delimiter and "&" replaced by " and ": in "Rock &
                    // Roll" the match is " & ". Both spaces equal the replacement's first and last
                    // character, so they are dropped, giving "Rock and Roll".
                    var sb = new StringBuilder();

                    // First letter of the replacement, or empty when the replacement is empty.
                    var newValue = wordReplacement.Replacement.Substring(0, Math.Min(1, wordReplacement.Replacement.Length));

                    // Remove second delimiter if delimiter being replaced is the same as the value being replaced
                    if (match.Groups[1].Index > 0 && newValue != match.Groups[1].Value)
                    {
                        sb.Append(match.Groups[1]);
                    }

                    // An empty replacement keeps both delimiters, so "a X b" with X removed gives
                    // "a  b".
                    sb.Append(wordReplacement.Replacement);

                    var postValue = wordReplacement.Replacement.Substring(
                        Math.Max(0, wordReplacement.Replacement.Length - 1)
                    );
                    // Here input is still the string being searched, since the assignment runs
                    // only after Regex.Replace returns; a group 3 at the string end is empty and
                    // skipped.
                    if (match.Groups[3].Index < input.Length && postValue != match.Groups[3].Value)
                    {
                        sb.Append(match.Groups[3]);
                    }

                    return sb.ToString();
                },
                RegexOptions.IgnoreCase
            );
        }

        return input;
    }
}
