/*
 * Contract to update the status bar with a total or clear it.
 */
namespace Helium.App.Models.Interfaces
{
	public interface IStatusUpdater
	{
			void UpdateStatusBar(int total);
			void ClearStatusBar();

	}
}
