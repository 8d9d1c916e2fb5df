/*
 * Four automation actions numbered 0 to 3; EditActions is the default.
 */
namespace Helium.App.Features.ContextMenuDesigner;

public enum AutomationActions
{
    EditActions,
    
    RunActions,
    
    RunScript,
    
    ShowScriptLog,
}
