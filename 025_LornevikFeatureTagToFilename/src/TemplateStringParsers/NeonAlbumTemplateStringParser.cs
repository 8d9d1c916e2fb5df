/*
 * Expands album placeholders in a template string. Each match is replaced by the output of
 * NeonAlbumFieldParser, and the collections helper is passed along for the ALBUMCOLLECTIONS field.
 */
using System.Text;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Lornevik.Feature.TagToFilename.FieldParsers;
using Lornevik.Feature.TagToFilename.TemplateStringParsers.Base;

namespace Lornevik.Feature.TagToFilename.TemplateStringParsers
{
    public class NeonAlbumTemplateStringParser : TemplateStringParserBase, INeonAlbumTemplateStringParser
    {
        public string Parse(string templateString, INeonAlbum neonAlbum, IAlbumCollectionsHelper albumCollectionsHelper)
        {
            // A null or empty template is returned as given and never reaches Regex.Replace.
            if (string.IsNullOrEmpty(templateString)) return templateString;

            var fieldParser = new NeonAlbumFieldParser();

            // Matching ignores case. A field name the parser does not know is replaced by an empty
            // string, so the whole placeholder vanishes, its prefix and suffix included.
            var result = Regex.Replace(templateString, TEMPLATE_REGEX, match =>
            {
                if (match.Groups.Count <= 1) return string.Empty;

                var sb = new StringBuilder();
                var field = GetField(match);

                var processedField = fieldParser.ParseField(field, neonAlbum, albumCollectionsHelper);
                sb.Append(processedField);

                return sb.ToString();
            }, RegexOptions.IgnoreCase);

            return result;
        }
    }
}
