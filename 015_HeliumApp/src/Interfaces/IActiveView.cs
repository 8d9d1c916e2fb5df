using Helium.Abstractions.Interfaces.Models;
using Helium.App.Infrastructure.Commands;
using System.Collections.Generic;
using Helium.App.Helpers;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Models.Types;
using NeonScripting;


namespace Helium.App.Interfaces
{
	/// <summary>
	/// Active View Interface
	/// </summary>
	public interface IActiveView
	{
		/// <summary>
		/// File where the mouse pointer is located in the listview
		/// </summary>
		string SelectedFile { get; }
		
		/// <summary>
		/// Selected Files
		/// </summary>
		IMFileList SelectedFiles { get; }
		
		/// <summary>
		/// Selected Albums
		/// </summary>
		IEnumerable<Helium.Models.HeliumAlbum> SelectedAlbums { get; }
		
		/// <summary>
		/// Selected Artists
		/// </summary>
		IEnumerable<HeliumArtist> SelectedArtists { get; }
		
		/// <summary>
		/// Selected Tracks as INeonTrack
		/// </summary>
		IEnumerable<INeonTrack> SelectedNeonTracks { get; }
		
		/// <summary>
		/// Active Execute Script Command
		/// </summary>
		RelayCommand ActiveExecScriptCommand { get; }

		/// <summary>
		/// Seleted Albums as Abstraction
		/// </summary>
		IEnumerable<Helium.Abstractions.Interfaces.Models.INeonAlbum> SelectedNeonAlbums { get; }

		/// <summary>
		/// Selected artists as abstractions, paralleling SelectedNeonAlbums.
		/// </summary>
		IEnumerable<Helium.Abstractions.Interfaces.Models.INeonArtist> SelectedNeonArtists { get; }


		/// <summary>
		/// Single selected album as an abstraction, for callers that need one album rather than a
		/// list.
		/// </summary>
		Helium.Abstractions.Interfaces.Models.INeonAlbum SelectedAlbum { get; }

		/// <summary>
		/// Command that sets the release type on the current selection of this view.
		/// </summary>
		RelayCommand ActiveSetReleaseTypeCommand { get; }

		/// <summary>
		/// All Files in active View
		/// </summary>
		IMFileList AllFilesInView { get; }

		/// <summary>
		/// Opens column selection for the list in this view.
		/// </summary>
		void InvokeSelectColumns();
		/// <summary>
		/// The change flag defaults to true; passing false is an option callers have.
		/// </summary>
		void ToggleQuickTagEditor(bool change = true);
		/// <summary>
		/// Moves keyboard focus to the view's list.
		/// </summary>
		void SetFocusToListView();
		/// <summary>
		/// Selected Files Count
		/// </summary>
		int SelectedFilesCount { get; }

		/// <summary>
		/// Sync SongPositionBar
		/// </summary>
		void SyncSongPositionBar();

		/// <summary>
		/// If there are files for playing in the view
		/// </summary>
		bool ViewHasFiles { get; }

		/// <summary>
		/// Select all files when none is yet selected
		/// </summary>
		void SelectAllFilesIfNoneSelected();

		/// <summary>
		/// Switches multi-selection mode of the view.
		/// </summary>
		void ToggleMultiselect();
	}
}
