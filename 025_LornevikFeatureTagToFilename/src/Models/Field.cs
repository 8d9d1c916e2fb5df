/*
 * Carries the parts of one template placeholder extracted by TemplateStringParserBase.GetField;
 * MaxLength and NumberPadding both get the same parenthesized number.
 */
using Helium.Abstractions.Interfaces.TagToFilename;

namespace Lornevik.Feature.TagToFilename.Models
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
