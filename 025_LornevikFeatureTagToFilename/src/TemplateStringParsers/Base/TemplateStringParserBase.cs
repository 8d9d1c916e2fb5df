/*
 * Shared regular expressions and field extraction for the template string parsers, each of which
 * replaces every placeholder match with text from its own field parser.
 */
using System.Text.RegularExpressions;
using Lornevik.Feature.TagToFilename.Models;

namespace Lornevik.Feature.TagToFilename.TemplateStringParsers.Base
{
    public abstract class TemplateStringParserBase
    {
        /// <summary>
        /// Example: "{[{ARTIST(20)|Unknown}] }" yields prefix "[", name "ARTIST", number "20",
        /// placeholder "Unknown" and suffix "] ". Groups 3 and 5 only wrap the optional parts.
        /// </summary>
        protected const string TEMPLATE_REGEX = "{(.*?){([-\\w,]+?)([(](.+?)[)])?([\\|](.*?))?}(.*?)}";
        protected const string STRIP_SLASHES_REGEX = @"(.+)([\\][\\])";

        protected int ValueToInt(string value)
        {
            int result = 0;
            // Non-numeric or empty text leaves the result at 0.
            int.TryParse(value, out result);

            return result;
        }

        protected Field GetField(Match match)
        {
            var field = new Field
            {
                Prefix = match.Groups[1].Value,
                Name = match.Groups[2].Value,
                Suffix = match.Groups[7].Value,
                PlaceHolderText = match.Groups[6].Value,
                MaxLength = ValueToInt(match.Groups[4].Value),
                NumberPadding = ValueToInt(match.Groups[4].Value)
            };

            return field;
        }
    }
}
