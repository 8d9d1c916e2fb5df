/*
 * Exposes a read-only IsValid flag and a nullable, settable RefreshUi callback.
 */
namespace Helium.App.Features.ActionManager;

public interface IActionPage
{
    bool IsValid { get; }
    
    Action? RefreshUi { get; set; }
}
