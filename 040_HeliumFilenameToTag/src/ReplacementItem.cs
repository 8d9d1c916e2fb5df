/*
 * Immutable value pair of an original string and its replacement.
 */
namespace Helium.FilenameToTag
{
    public record ReplacementItem(string OriginalString, string ReplacementString);
}
