/*
 * Exposes a single parameterless CloseWindow call on the implementing window.
 */
namespace Helium.App.Dialogs;

public interface INewPlaylistWindow
{
    void CloseWindow();
}
