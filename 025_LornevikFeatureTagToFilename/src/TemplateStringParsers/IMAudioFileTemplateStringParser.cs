/*
 * Expands every placeholder in a template string using the values of one IIMAudioFile, leaving
 * text outside placeholders as it is.
 */
using System.Text;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.TagToFilename;
using Lornevik.Feature.TagToFilename.FieldParsers;
using Lornevik.Feature.TagToFilename.TemplateStringParsers.Base;
using ZalreLia.Abstractions.Interfaces;

namespace Lornevik.Feature.TagToFilename.TemplateStringParsers
{
    public class IMAudioFileTemplateStringParser : TemplateStringParserBase, IIMAudioFileTemplateStringParser
    {
        public string Parse(string templateString, IIMAudioFile audioFile)
        {
            // A null or empty template is returned unchanged, so blank tag fields pass through
            // Process untouched.
            if (string.IsNullOrEmpty(templateString)) return templateString;

            // A new field parser is created for each call and shared by all the matches in this
            // string.
            var fieldParser = new IMAudioFileFieldParser();

            var result = Regex.Replace(templateString, TEMPLATE_REGEX, match =>
            {
                if (match.Groups.Count <= 1) return string.Empty;

                var sb = new StringBuilder();
                var field = GetField(match);

                var processedField = fieldParser.ParseField(field, audioFile);
                sb.Append(processedField);

                return sb.ToString();
            }, RegexOptions.IgnoreCase);

            return result;
        }
    }
}
