/*
 * Describes one template field: its name, surrounding prefix and suffix, length limit, number
 * padding and placeholder text.
 */
namespace Helium.Abstractions.Interfaces.TagToFilename
{
    public interface IField
    {
        string Name { get; set; }
        string Prefix { get; set; }
        string Suffix { get; set; }
        int MaxLength { get; set; }
        int NumberPadding { get; set; }
        string PlaceHolderText { get; set; }
    }
}
