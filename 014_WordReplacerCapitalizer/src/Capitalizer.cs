using System;
using System.Text;
using System.Threading;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Types;
using WordReplacerCapitalizer.Helpers;

namespace WordReplacerCapitalizer
{
    /// <summary>
    /// Applies one of the capitalization styles to the whole string; delimiter membership comes
    /// from the shared settings.
    /// </summary>
    public class Capitalizer : ICapitalizer
    {
        private IWordReplacerCapitalizerSettings _wordReplacerCapitalizerSettings;

        public Capitalizer(IWordReplacerCapitalizerSettings wordReplacerCapitalizerSettings)
        {
            _wordReplacerCapitalizerSettings = wordReplacerCapitalizerSettings;
        }
        
        public string Apply(string input, CapitalizationType capitalizationType)
        {
            // An unlisted capitalization type falls through the switch and returns the input
            // unchanged.
            switch (capitalizationType)
            {
                case CapitalizationType.Uppercase:
                    input = input.ToUpperInvariant();
                    break;
                case CapitalizationType.Lowercase:
                    input = input.ToLowerInvariant();
                    break;
                case CapitalizationType.UserDefined:
                    input = CapitalizeUserDefined(input);
                    break;
                case CapitalizationType.Sentence:
                    input = SentenceCapitalization(input);
                    break;
                case CapitalizationType.Word:
                    input = WordCapitalization(input);
                    break;
            }

            return input;
        }

        /// <summary>
        /// Capitalizes the input if it's a single word. If there are multiple words, the whole sentence will be
        /// transformed to lowercase and the first letter will be capitalized. E.g. converts "DEV" to "Dev" and "DEV Test" to "Dev test"
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string SentenceCapitalization(string input)
        {
            if (string.IsNullOrEmpty(input)) return input;

            // Lowering first means only the first character keeps a capital, e.g. "DEV Test"
            // becomes "Dev test".
            var lowerCaseInput = input.ToLowerInvariant();
            var upperFirstLetter = StringHelpers.ToUpper(lowerCaseInput[0]);

            return upperFirstLetter + lowerCaseInput.Substring(1);
        }
        
        /// <summary>
        /// Capitalizes each word. E.g. converts "Test it" to "Test It"
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string WordCapitalization(string input)
        {
            if (string.IsNullOrEmpty(input)) return input;

            // Unlike the other styles this depends on the current thread's culture, and
            // ToTitleCase leaves words already in all capitals as they are.
            return Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(input);
        }

        private string CapitalizeUserDefined(string input)
        {
            // Returns an empty string for null input, whereas the other styles return null
            // unchanged.
            if (string.IsNullOrEmpty(input)) return string.Empty;

            var builder = new StringBuilder();
            var i = 0;
            // Every delimiter is copied through, the first non-delimiter after a run of delimiters
            // is upper-cased, and every other character is lower-cased, e.g. with '-' as a
            // delimiter "aB--cD" becomes "Ab--Cd".
            while (i < input.Length)
            {
                //Uppercase for first letter
                if (i == 0)
                {
                    builder.Append(StringHelpers.ToUpper(input[i]));
                    i++;
                    continue;
                }

                //Capitalize after special character
                if (IsDelimiter(input[i]))
                {
                    //Uppercase letter after special character
                    if (i + 1 < input.Length)
                    {
                        char specialCharacter = input[i];
                        builder.Append(input[i]);

                        //Append all multiple special characters
                        while (IsDelimiter(specialCharacter))
                        {
                            i++;
                            if (i >= input.Length) break;

                            specialCharacter = input[i];
                            if (IsDelimiter(specialCharacter)) builder.Append(specialCharacter);
                        }

                        //Uppercase the letter after special character
                        if (i < input.Length) builder.Append(StringHelpers.ToUpper(specialCharacter));
                        // Skips past the character just upper-cased so it is not lowered again as
                        // a default character.
                        i++;
                    }
                    //If the last character is a special character
                    else
                    {
                        builder.Append(input[i]);
                        i++;
                    }
                    continue;
                }

                //Default: lowercase letter
                char character = input[i];
                builder.Append(StringHelpers.ToLower(character));
                i++;
            }

            // Trimming removes leading and trailing whitespace, so the output can be shorter than
            // the input.
            return builder.ToString().Trim();
        }
        
        /// <summary>
        /// Checks if the character is a delimiter
        /// </summary>
        /// <param name="character"></param>
        /// <returns></returns>
        private bool IsDelimiter(char character)
        {
            // Linear scan per character, so cost grows with the number of configured delimiters.
            foreach (char c in _wordReplacerCapitalizerSettings.Delimiters)
            {
                if (character == c)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
