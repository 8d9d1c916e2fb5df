/*
 * Fills a template for an artist: each {…} placeholder is replaced by what NeonArtistFieldParser
 * gives for its field, and text outside placeholders is kept.
 */
using System.Text;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.TagToString.FieldParsers;
using Helium.TagToString.TemplateStringParsers.Base;

namespace Helium.TagToString.TemplateStringParsers
{
    public class NeonArtistTemplateStringParser : TemplateStringParserBase, INeonArtistTemplateStringParser
    {
        public string Parse(string templateString, INeonArtist neonArtist)
        {
            // Null or empty templates come back unchanged.
            if (string.IsNullOrEmpty(templateString))
                return templateString;

            NeonArtistFieldParser fieldParser = new NeonArtistFieldParser();

            // Matching ignores case, and one field parser serves all matches of this call.
            return Regex.Replace(templateString, TEMPLATE_REGEX, match =>
            {
                if (match.Groups.Count > 1)
                {
                    StringBuilder result = new StringBuilder();

                    Models.Field field = GetField(match);

                    string tagValue = fieldParser.ParseField(field, neonArtist);
                    result.Append(tagValue);

                    return result.ToString();
                }
                return string.Empty;
            }, RegexOptions.IgnoreCase);
		}
    }
}
