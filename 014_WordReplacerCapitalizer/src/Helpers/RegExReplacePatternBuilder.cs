using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using System.Text;
using System.Text.RegularExpressions;

namespace WordReplacerCapitalizer.Helpers
{
    public class RegExReplacePatternBuilder : IRegExReplacePatternBuilder
    {
        private readonly IWordReplacerCapitalizerSettings _wordReplacerCapitalizerSettings;

        public RegExReplacePatternBuilder(IWordReplacerCapitalizerSettings wordReplacerCapitalizerSettings)
        {
            _wordReplacerCapitalizerSettings = wordReplacerCapitalizerSettings;
        }

        /// <summary>
        /// General regex pattern to get a bundle of word that is surrounding with space or delimiter.
        /// 
        /// Example: 
        /// build("C+")  :  "(^|[#._#+#-])(C\+)($|[#._#+#-])"  //Utilized the escape character "\"
        /// build("It s")  :  "(^|[#._#+#-])(It\ s)($|[#._#+#-])"
        /// 
        /// group(1) will be the character infront of the word, 
        /// group(2) will be the word which we need to find, 
        /// group(3) will be either a special character or another word.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string Build(string input)
        {
            // Every pattern is built from the current delimiter setting, so a word only matches
            // when it touches the string edge or a delimiter.
            string delimiterList = GetDelimiterList();
            //Zero width character to start checking at the beginning or before another space
            return $"(^|[{delimiterList}]{"{1}"})({Regex.Escape(input)})($|[{delimiterList}]{"{1}"})";
        }

        /// <summary>
        /// Escapes and creates a list of word delimiters
        /// </summary>
        /// <returns></returns>
        private string GetDelimiterList()
        {
            StringBuilder builder = new StringBuilder();
            foreach (char character in _wordReplacerCapitalizerSettings.Delimiters)
            {
                // Each delimiter is escaped on its own because it is placed inside a character
                // class, where ']' and '-' carry special meaning.
                string escapedCharacter = RegexEscape(character.ToString());
                builder.AppendFormat("{0}", escapedCharacter);
            }
            return builder.ToString();
        }

        private string RegexEscape(string input)
        {
            //Handle this weird issue with Regex.Escape
            if (input == "]")
            {
                // Regex.Escape does not escape ']' or '-', yet both would break or alter the
                // character class.
                return @"\]";
            }
            else if (input == "-")
            {
                return @"\-";
            }
            else
                return Regex.Escape(input);
        }
    }
}
