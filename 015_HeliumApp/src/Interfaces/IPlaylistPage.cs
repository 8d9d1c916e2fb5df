using Helium.App.ViewModels;

namespace Helium.App.Interfaces
{
	/// <summary>
	/// Interface for Playlist Page
	/// </summary>
	public interface IPlaylistPage
	{
		/// <summary>
		/// Currently selected item, typed as object because the page may hold different item kinds.
		/// </summary>
		object SelectedItem { get; }
	}
}
