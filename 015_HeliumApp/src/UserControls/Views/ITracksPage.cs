/*
 * Declares a tracks page contract: moving the selection, toggling busy and rebinding, where a bare
 * Rebind call reindexes and clears.
 */
namespace Helium.App.UserControls.Views;

public interface ITracksPage
{
    void MoveSelectedUp();
    void MoveSelectedDown();
    void MoveSelectedFirst();
    void MoveSelectedLast();
    void ChangeBusy(bool state);
    void Rebind(bool reindex = true, bool clear = true);
}
