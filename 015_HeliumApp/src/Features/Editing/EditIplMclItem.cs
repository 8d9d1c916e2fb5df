/*
 * One grid row pairing a function with a name.
 */
namespace Helium.App.Features.Editing;

public class EditIplMclItem
{
    public string? Function { get; set; }
    public string? Name { get; set; }
}
