/*
 * Describes one tag field by type, display and script names, plus edit, delete and visibility
 * flags.
 */
namespace Helium.App.Features.ActionManager;

public class ActionManagerField
{
    public ActionManagerFieldType FieldType { get; set; }
    public string? DisplayName { get; set; }
    public string? ScriptName { get; set; }
    public bool CanEdit { get; set; }
    public bool CanDelete { get; set; } = true;
    public bool IsVisible { get; set; } = true;
}
