/*
 * Fills a template for an album: each {…} placeholder is replaced by what NeonAlbumFieldParser
 * gives for its field. The collections helper and extra data are passed through for the fields
 * that need them.
 */
using System.Text;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.TagToString.FieldParsers;
using Helium.TagToString.TemplateStringParsers.Base;

namespace Helium.TagToString.TemplateStringParsers
{
    public class NeonAlbumTemplateStringParser : TemplateStringParserBase, INeonAlbumTemplateStringParser
    {
        public string Parse(string templateString, INeonAlbum neonAlbum, IAlbumCollectionsHelper albumCollectionsHelper, TagToStringExtraData extraData)
        {
            // Null or empty templates come back unchanged.
            if (string.IsNullOrEmpty(templateString))
                return templateString;

            NeonAlbumFieldParser fieldParser = new NeonAlbumFieldParser();

            return Regex.Replace(templateString, TEMPLATE_REGEX, match =>
            {
                if (match.Groups.Count > 1)
                {
                    StringBuilder result = new StringBuilder();

                    Models.Field field = GetField(match);

                    // The helper and extraData are only touched by the field parser for the fields
                    // that read them, so they may be null when the template never asks for those
                    // fields.
                    string tagValue = fieldParser.ParseField(field, neonAlbum, albumCollectionsHelper, extraData);
                    result.Append(tagValue);

                    return result.ToString();
                }
                return string.Empty;
            }, RegexOptions.IgnoreCase);
		}
    }
}
