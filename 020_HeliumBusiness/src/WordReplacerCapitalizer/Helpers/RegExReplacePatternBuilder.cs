/*
 * Builds the regex patterns WordReplacer and CustomCapitalization use to find a word bounded by
 * configured delimiters.
 */
using System.Text;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;

namespace Helium.Business.WordReplacerCapitalizer.Helpers;

public class RegExReplacePatternBuilder : IRegExReplacePatternBuilder
{
    private readonly IWordReplacerCapitalizerSettings _wordReplacerCapitalizerSettings;

    public RegExReplacePatternBuilder(
        IWordReplacerCapitalizerSettings wordReplacerCapitalizerSettings
    )
    {
        _wordReplacerCapitalizerSettings = wordReplacerCapitalizerSettings;
    }

    public string Build(string input)
    {
        // With delimiters "," and "-" and input "a.b", the pattern is
        // (^|[,\-]{1})(a\.b)($|[,\-]{1}). "{1}" is passed as an argument because literal braces in
        // a format string would need doubling.
        var delimiterList = GetDelimiterList();

        // Form regex string
        return string.Format(@"(^|[{0}]{2})({1})($|[{0}]{2})", delimiterList, Regex.Escape(input), "{1}");
    }

    private string GetDelimiterList()
    {
        var sb = new StringBuilder();

        foreach (var character in _wordReplacerCapitalizerSettings.Delimiters)
        {
            // Careful character may be a ]
            var delimiter = RegexEscape(character.ToString());

            sb.Append($"{delimiter}");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Escape characters for use inside a character class, including ] and -.
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    private static string RegexEscape(string input)
    {
        // Regex.Escape leaves ] and - as they are, yet inside a character class ] would end it and
        // - could form a range.
        return input switch
        {
            "]" => "\\]",
            "-" => "\\-",
            _ => Regex.Escape(input)
        };
    }
}
