/*
 * Holds one name and value row of the editor's result preview.
 */
namespace Helium.App.Features.NewFilenameToTag;

public sealed class PropertyLine
{
    public string Name { get; init; } = "";
    public string Value { get; init; } = "";
}
