/*
 * Holds the parts of one parsed template placeholder; TemplateStringParserBase.GetField fills it
 * from a regex match, and field parsers read it.
 */
using Helium.Abstractions.Interfaces.TagToFilename;

namespace Helium.TagToString.Models
{
    public class Field : IField
    {
        public string Name { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public int MaxLength { get; set; }
        public int NumberPadding { get; set; }
        public string PlaceHolderText { get; set; }
    }
}
