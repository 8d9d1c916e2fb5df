/*
 * Changes the letter case of a string by CapitalizationType: invariant upper or lower case,
 * sentence case, culture-based title case, or a user-defined mode. The user-defined mode
 * uppercases the first letter after each run of configured delimiter characters and lowercases the
 * rest. Delimiters are read from the shared settings object on every IsDelimiter call.
 */
using System.Globalization;
using System.Text;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Types;
using Helium.Business.WordReplacerCapitalizer.Helpers;

namespace Helium.Business.WordReplacerCapitalizer;

public class Capitalizer : ICapitalizer
{
    private IWordReplacerCapitalizerSettings _wordReplacerCapitalizerSettings;

    public Capitalizer(IWordReplacerCapitalizerSettings wordReplacerCapitalizerSettings)
    {
        _wordReplacerCapitalizerSettings = wordReplacerCapitalizerSettings;
    }

    public string Apply(string input, CapitalizationType capitalizationType)
    {
        // Values not listed here fall through, and the input comes back unchanged.
        switch (capitalizationType)
        {
            case CapitalizationType.UpperCase:
                input = input.ToUpperInvariant();
                break;
            case CapitalizationType.LowerCase:
                input = input.ToLowerInvariant();
                break;
            case CapitalizationType.UserDefined:
                input = CapitalizeUserDefined(input);
                break;
            case CapitalizationType.SentenceCase:
                input = SentenceCapitalization(input);
                break;
            case CapitalizationType.WordCase:
                input = WordCapitalization(input);
                break;
        }
        return input;
    }

    private string SentenceCapitalization(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }

        // Only the very first character is uppercased, so "hELLO. wORLD" becomes "Hello. world"
        // with no capital after the full stop.
        var lower = input.ToLowerInvariant();
        return StringHelpers.ToUpper(lower[0]) + lower.Substring(1);
    }

    private string WordCapitalization(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }

        // Title case follows the current thread's culture, and ToTitleCase leaves all-uppercase
        // words alone, so "hello WORLD" gives "Hello WORLD".
        return Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(input);
    }

    private string CapitalizeUserDefined(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            // Unlike the other modes, null also comes back as an empty string here.
            return string.Empty;
        }

        var stringInput = new StringBuilder();

        // Trace with space as a delimiter: "hELLO  wORLD" gives "H", then "ello", both spaces at
        // i=5 and i=6, then "W" at i=7 and "orld", so "Hello  World". Runs of delimiters are kept,
        // not collapsed.
        for (var i = 0; i < input.Length; i++)
        {
            // Uppercase first letter of first word
            if (i == 0)
            {
                // Uppercase first character
                stringInput.Append(StringHelpers.ToUpper(input[i]));
            }

            // New word?
            if (IsDelimiter(input[i]))
            {
                // Check not end of split string
                if (i + 1 < input.Length)
                {
                    var letter = input[i];

                    // Don't allow spaces to double up
                    if (i > 0)
                    {
                        // At i=0 the first-character branch has already appended this delimiter,
                        // so it is added here only for later positions.
                        stringInput.Append(input[i]);
                    }


                    // Copies further delimiters and stops with i on the first non-delimiter, whose
                    // uppercase form is appended below; the for loop then steps past it.
                    while (IsDelimiter(letter))
                    {
                        if (++i < input.Length)
                        {
                            // Remember letter
                            letter = input[i];

                            // Another delimiter?
                            if (IsDelimiter(letter))
                            {
                                // Keep the delimiter
                                stringInput.Append(letter);
                            }
                        }
                        else
                        {
                            // Reached when the string ends in delimiters; i is then input.Length,
                            // so the uppercase append below is skipped.
                            break;
                        }
                    }

                    // Uppercase first letter of word
                    // Make sure we don;t double add on this last character fetch.
                    if (i < input.Length)
                    {
                        stringInput.Append(StringHelpers.ToUpper(letter));
                    }
                }
                else
                {
                    // End of string, just add character
                    stringInput.Append(input[i]);
                }
            }
            else if (i != 0)
            {
                // Add character to string builder.
                // (Note first character was already added.)
                var letter = input[i];

                // Lowercase letter
                stringInput.Append(StringHelpers.ToLower(letter));
            }
        }

        // Trim drops white-space delimiters kept at either end, so "ab  " comes back as "Ab".
        return stringInput.ToString().Trim();
    }

    private bool IsDelimiter(char character)
    {
        foreach (var delimiter in _wordReplacerCapitalizerSettings.Delimiters)
        {
            if (character == delimiter)
            {
                return true;
            }
        }

        return false;
    }
}
