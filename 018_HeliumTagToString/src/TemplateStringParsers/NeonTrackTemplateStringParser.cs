/*
 * Fills a template for a track in two passes. First, each {…} placeholder is replaced by what
 * FieldParser gives for its field; then the last doubled backslash on each line is collapsed to
 * one.
 */
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.TagToString.FieldParsers;
using Helium.TagToString.TemplateStringParsers.Base;

namespace Helium.TagToString.TemplateStringParsers
{
    public class NeonTrackTemplateStringParser : TemplateStringParserBase, INeonTrackTemplateStringParser
    {
        /// <summary>
        /// There is no empty check here; a null template makes Regex.Replace throw
        /// ArgumentNullException, so callers check first, as TagToString does.
        /// </summary>
        public string Parse(string templateString, INeonTrack track, bool replaceFilenameChars = true)
        {
            FieldParser fieldParser = new FieldParser();
            
            var basicParsedTemplateString = Regex.Replace(templateString, TEMPLATE_REGEX, match =>
            {
                if (match.Groups.Count > 1)
                {
                    Models.Field field = GetField(match);
                    // replaceFilenameChars is passed to FieldParser for every field.
                    return fieldParser.ParseField(field, track, replaceFilenameChars);
                }

                return string.Empty;
            }, RegexOptions.IgnoreCase);

            //Do second pass for strange double slashes

            var doubleSlashParsedTemplateString
                = Regex.Replace(basicParsedTemplateString, STRIP_SLASHES_REGEX, "$1\\");

            return doubleSlashParsedTemplateString;
        }
    }
}
