/*
 * Expands track placeholders in a template with NeonTrackFieldParser, then collapses one doubled
 * backslash left in the result.
 */
using System.Text;
using System.Text.RegularExpressions;
using Lornevik.Feature.TagToFilename.FieldParsers;
using Lornevik.Feature.TagToFilename.TemplateStringParsers.Base;
using Helium.Abstractions.Interfaces.Models;

namespace Lornevik.Feature.TagToFilename.TemplateStringParsers
{
    public class NeonTrackTemplateStringParser : TemplateStringParserBase, INeonTrackTemplateStringParser
    {
        /// <summary>
        /// No empty check is made here: an empty template comes back empty, and a null one makes
        /// Regex.Replace throw ArgumentNullException.
        /// </summary>
        public string Parse(string templateString, INeonTrack track, bool replaceFilenameChars = true)
        {
            var fieldParser = new NeonTrackFieldParser();
            
            var result = Regex.Replace(templateString, TEMPLATE_REGEX, match =>
            {
                if (match.Groups.Count <= 1) return string.Empty;

                var sb = new StringBuilder();
                var field = GetField(match);

                var processedField = fieldParser.ParseField(field, track, replaceFilenameChars);
                sb.Append(processedField);

                return sb.ToString();
            }, RegexOptions.IgnoreCase);

            // The greedy (.+) runs to the last pair of backslashes on each line, so only that pair
            // becomes a single backslash; "a\\b\\c" turns into "a\\b\c".
            result = Regex.Replace(result, STRIP_SLASHES_REGEX, "$1\\");

            return result;
        }
    }
}
