/*
 * Two parameterless calls, ShowProgress and HideProgress, that toggle progress display.
 */
namespace Helium.App.Features.DatabaseManagement;

public interface IConnectionManagement
{
    void ShowProgress();
    void HideProgress();
}
