/*
 * Defines a read-only contract through which a view offers its current selection in several
 * shapes, such as files, albums, artists and tracks, along with commands and actions that act on
 * that view.
 */
using Helium.App.Models.Types;
using Helium.App.Infrastructure.Commands;
using System.Collections.Generic;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Helpers;
using Helium.Models;
using Helium.App.Models.Helpers;
using Helium.Models.Types;
using NeonScripting;

namespace Helium.App.Interfaces {

	/// <summary>
	/// No member declares a setter, so any change to the selection happens inside the implementing
	/// type rather than through this interface.
	/// </summary>
	public interface ISelectedFile {
		string SelectedFile { get; }
		IMFileList SelectedFiles { get; }
		IEnumerable<HeliumAlbum> SelectedAlbums { get; }
		IEnumerable<HeliumArtist> SelectedArtists { get; }
		IEnumerable<INeonTrack> SelectedNeonTracks { get; }
		RelayCommand ActiveExecScriptCommand { get; }
		void InvokeSelectColumns();
		IEnumerable<INeonAlbum> SelectedNeonAlbums { get; }
		IEnumerable<INeonArtist> SelectedNeonArtists { get; }
		INeonAlbum SelectedAlbum { get; }
		/// <summary>
		/// Callers that omit the argument pass true for change.
		/// </summary>
		void ToggleQuickTagEditor(bool change = true);
		RelayCommand ActiveSetReleaseTypeCommand { get; }
		IMFileList AllFilesInView { get; }
		void SetFocusToListView();
	}

}
