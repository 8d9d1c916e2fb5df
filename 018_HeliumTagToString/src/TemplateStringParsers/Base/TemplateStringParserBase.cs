/*
 * Shared by the template parsers: it holds the placeholder pattern and the slash pattern, and
 * turns a match into a Field.
 */
using System.Text.RegularExpressions;

namespace Helium.TagToString.TemplateStringParsers.Base
{
    public abstract class TemplateStringParserBase
    {
        /// <summary>
        /// {PrefixText{FieldName(Max Length)|PlaceHolder(For track numbers)}SuffixText}
        /// </summary>
        protected const string TEMPLATE_REGEX = @"{(.*?){([-\w,]+?)([(](.+?)[)])?([\|](.*?))?}(.*?)}";
		/// <summary>
		/// Matches text on one line up to its last pair of backslashes; with the "$1\" replacement
		/// that pair becomes one, so "A\\B" gives "A\B". At least one character must come before
		/// the pair, so a leading "\\" stays.
		/// </summary>
		protected const string STRIP_SLASHES_REGEX = "(.+)([\\\\][\\\\])";
		
        protected int ValueToInt(string value)
        {
            // Empty or non-numeric text such as "" or "ab" gives 0, because TryParse sets the
            // result to 0 on failure.
            int result = 0;
            int.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// MaxLength and NumberPadding both come from the text in parentheses. For "{[{TRACK(2)|0}]
        /// }" the name is TRACK, both numbers are 2, the placeholder text is 0, the prefix is "["
        /// and the suffix is "] ".
        /// </summary>
        protected Models.Field GetField(Match match)
        {
            // Regex syntax: {(.*?){([-\w,]+?)([(](.+?)[)])?([\|](.*?))?}(.*?)}
            //               {    {          }  ((    )  ){          }     }
            // Group          1   2           3  4    5   6           7

            return new Models.Field
                {
                    Prefix = match.Groups[1].Value,
                    Name = match.Groups[2].Value,
                    Suffix = match.Groups[7].Value,
                    PlaceHolderText = match.Groups[6].Value,
                    MaxLength = ValueToInt(match.Groups[4].Value),
                    NumberPadding = ValueToInt(match.Groups[4].Value)
                };
        }
    }
}
