/*
 * Capitalizes titles around user-set delimiter characters. Process acts only for the UserDefined
 * type: it first uppercases each word's first letter and lowercases the rest, then restores the
 * stored casing of custom words. Both the delimiters and the word list come from the global
 * settings, read fresh on each use.
 */
using System.Text;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Types;
using Helium.App.Models;

namespace Helium.Splitter.Bootstrapper;

public class WordCapitalizer : IWordReplacerCapitalizer
{
    /// <summary>
    /// Rebuilt from the global string on every access, so settings changes take effect at once.
    /// </summary>
    private static char[] Delimiters => HeliumGlobal.Instance.CapitalizerDelimiters.ToCharArray();

    public string Process(string input, CapitalizationType capitalizationType)
    {
        // Every other capitalization type returns the input untouched.
        if (capitalizationType == CapitalizationType.UserDefined)
        {
            var interimResult = CapitalizeUserDefined(input);
            return ApplyCustomCapitalization(interimResult);
        }

        return input;
    }

    private static string ApplyCustomCapitalization(string input)
    {
        var result = input;
        var delimiters = Delimiters;
        // Without delimiters no word boundary can be matched, so custom words are not applied.
        if (delimiters.Length == 0)
            return result;

        foreach (var word in HeliumGlobal.Instance.CapitalizerCustomWordList)
        {
            if (string.IsNullOrWhiteSpace(word))
                continue;

            // A word matches only whole: at the string start or end, or next to a delimiter. For
            // example, the word "DJ" with a space delimiter turns "Remix By Dj Foo" into "Remix By
            // DJ Foo".
            var pattern = $"(^|[{BuildDelimiterClass(delimiters)}])({Regex.Escape(word)})($|[{BuildDelimiterClass(delimiters)}])";
            // Groups 1 and 3 put the boundary characters back, and the word is written with its
            // stored casing.
            result = Regex.Replace(result, pattern, "${1}" + word + "${3}", RegexOptions.IgnoreCase);
        }

        return result;
    }
    
    /// <summary>
    /// Builds a regex character class from the configured delimiter
    /// string, escaping each character for safe use inside brackets.
    /// </summary>
    private static string BuildDelimiterClass(char[] delimiters)
    {
        var sb = new StringBuilder();
        foreach (var d in delimiters)
        {
            sb.Append(d switch
            {
                '-' => "\\-",                       // prevent range definition
                ']' => "\\]",                       // prevent early closure
                _ => Regex.Escape(d.ToString())     // escape everything else
            });
        }
        return sb.ToString();
    }
    
    /// <summary>
    /// Uppercases the first character and the first non-delimiter after each run of delimiters,
    /// lowercasing all others. With a space delimiter, "hELLO  wORLD" becomes "Hello  World": both
    /// spaces are kept and "w" is uppercased. Null or empty input gives an empty string.
    /// </summary>
    private static string CapitalizeUserDefined(string input)
    {
        if (string.IsNullOrEmpty(input))
            return string.Empty;

        var builder = new StringBuilder();
        for (var i = 0; i < input.Length; i++)
        {
            // The first character is uppercased here even when it is a delimiter; the delimiter
            // branch below then skips re-adding it.
            if (i == 0)
                builder.Append(ToUpper(input[i]));

            if (IsDelimiter(input[i]))
            {
                // Locate the first non-delimiter after a delimiter
                if (i + 1 < input.Length)
                {
                    var current = input[i];
                    if (i != 0)
                    {
                        builder.Append(input[i]);   
                    }
                    // Advances i past the whole run; after the outer loop's own i++, scanning
                    // resumes just after the uppercased letter.
                    while (IsDelimiter(current))
                    {
                        i++;
                        if (i >= input.Length)
                            break;

                        current = input[i];
                        
                        // Add back any stacked delimiters
                        if (IsDelimiter(current))
                            builder.Append(current);
                    }
                        
                    // Uppercase it and add it to the builder
                    if (i < input.Length)
                        builder.Append(ToUpper(current));
                }
                else
                {
                    // A delimiter as the last character is copied unchanged.
                    builder.Append(input[i]);
                }
            }
            else
            {
                if (i != 0)
                {
                    builder.Append(ToLower(input[i]));
                }
            }
        }

        // Trim drops only whitespace, so other leading or trailing delimiters stay.
        return builder.ToString().Trim();
    }

    private static bool IsDelimiter(char character)
    {
        // Linear scan, and each call rebuilds the delimiter array from the settings.
        foreach(char c in Delimiters)
        {
            if (character == c)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Invariant casing keeps the result the same whatever the current culture is.
    /// </summary>
    private static string ToUpper(char c) => char.ToUpperInvariant(c).ToString();
    
    private static string ToLower(char c) => char.ToLowerInvariant(c).ToString();
}
