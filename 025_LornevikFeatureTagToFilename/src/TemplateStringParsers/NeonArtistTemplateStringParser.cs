/*
 * Replaces each artist placeholder in a template string with the text NeonArtistFieldParser builds
 * for it; text between placeholders is copied as is.
 */
using System.Text;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.Models;
using Lornevik.Feature.TagToFilename.FieldParsers;
using Lornevik.Feature.TagToFilename.TemplateStringParsers.Base;

namespace Lornevik.Feature.TagToFilename.TemplateStringParsers
{
    public class NeonArtistTemplateStringParser : TemplateStringParserBase, INeonArtistTemplateStringParser
    {
        public string Parse(string templateString, INeonArtist neonArtist)
        {
            // Null or empty input comes back unchanged.
            if (string.IsNullOrEmpty(templateString)) return templateString;

            var fieldParser = new NeonArtistFieldParser();

            // Each match is replaced by exactly what ParseField returns, so an unknown field name
            // removes the placeholder together with its prefix and suffix.
            var result = Regex.Replace(templateString, TEMPLATE_REGEX, match =>
            {
                if (match.Groups.Count <= 1) return string.Empty;

                var sb = new StringBuilder();
                var field = GetField(match);

                var processedField = fieldParser.ParseField(field, neonArtist);
                sb.Append(processedField);

                return sb.ToString();
            }, RegexOptions.IgnoreCase);

            return result;
        }
    }
}
