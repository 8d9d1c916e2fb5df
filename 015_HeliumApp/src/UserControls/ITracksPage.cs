/*
 * Contract for a tracks page: moving the selection, toggling a busy state and rebinding, where
 * Rebind defaults both flags to true.
 */
namespace Helium.App.UserControls;

public interface ITracksPage
{
	void MoveSelectedUp();
	void MoveSelectedDown();
	void MoveSelectedFirst();
	void MoveSelectedLast();

	void ChangeBusy(bool state);

	void Rebind(bool reindex = true, bool clear = true);
}
