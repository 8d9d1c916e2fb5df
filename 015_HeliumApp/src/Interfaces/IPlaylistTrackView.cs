using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.App.Models.Types;
using Helium.Models.Types;

namespace Helium.App.Interfaces
{
	/// <summary>
	/// Interface for View that contains a track list of a playlist
	/// </summary>
	public interface IPlaylistTrackView
	{
		/// <summary>
		/// Update the shown tracks from the selected playlist
		/// </summary>
		/// <param name="playlist"></param>
		void UpdateTracksFromPlaylist(HeliumPlaylist playlist);

		/// <summary>
		/// clear Tracks from Selected playlist
		/// </summary>
		void ClearTracksPlaylist();

		/// <summary>
		/// Selected Playlist
		/// </summary>
		HeliumPlaylist SelectedPlaylist { get; set; }

		/// <summary>
		/// Dirty Status
		/// </summary>
		bool IsDirty { get; set; }

		/// <summary>
		/// Tracks Collectoin
		/// </summary>
		ObservableCollection<HeliumTrack> Tracks { get; }

		/// <summary>
		/// Update Tracks from Smart Playlist
		/// </summary>
		/// <param name="smp"></param>
		/// <returns></returns>
		Task UpdateTracksFromSmartPlaylist(SmartPlaylistContainer smp);

		/// <summary>
		/// Selected Playlist
		/// </summary>
		HeliumPlaylist SelectedSmartPlaylist { get; set; }

		/// <summary>
		/// Shows or hides the busy state of this view.
		/// </summary>
		void SetBusy(bool state);
		/// <summary>
		/// Binds the track list again.
		/// </summary>
		void Rebind();
		/// <summary>
		/// Pushes the tracks of this view to their destination without waiting for another trigger.
		/// </summary>
		void ForcePushTracks();
	}
}
