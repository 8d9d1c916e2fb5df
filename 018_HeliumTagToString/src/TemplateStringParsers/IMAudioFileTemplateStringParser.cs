/*
 * Fills a template for an audio file: each {…} placeholder in the text is replaced by what
 * IMAudioFileFieldParser gives for its field, and text outside placeholders is kept.
 */
using System.Text;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.TagToString.FieldParsers;
using Helium.TagToString.TemplateStringParsers.Base;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.TagToString.TemplateStringParsers
{
    public class IMAudioFileTemplateStringParser : TemplateStringParserBase, IIMAudioFileTemplateStringParser
    {
        public string Parse(string templateString, IIMAudioFile audioFile)
        {
            // Null or empty templates are returned as they are, without parsing.
            if (string.IsNullOrEmpty(templateString))
                return templateString;

            IMAudioFileFieldParser fieldParser = new IMAudioFileFieldParser();

            // One field parser serves every match of this call. A placeholder whose name is
            // unknown is replaced by nothing, prefix and suffix included.
            return Regex.Replace(templateString, TEMPLATE_REGEX, match =>
            {
                if (match.Groups.Count > 1)
                {
                    StringBuilder result = new StringBuilder();

                    Models.Field field = GetField(match);

                    string tagValue = fieldParser.ParseField(field, audioFile);
                    result.Append(tagValue);
                    
                    return result.ToString();
                }
                return string.Empty;
            }, RegexOptions.IgnoreCase);
		}
    }
}
