/*
 * Pairs an action type with its human-readable display name.
 */
namespace Helium.App.Features.ActionManager;

public class ActionManagerAction
{
    public string? DisplayName { get; set; }
    public ActionManagerActionType ActionType { get; set; }
}
