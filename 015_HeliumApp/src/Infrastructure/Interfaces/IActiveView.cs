/*
 * Contract for the currently active view. It exposes that view's selections (files, albums,
 * artists, tracks and folder) and UI actions such as column selection, toggling the quick tag
 * editor, moving focus and undo. Selections of files, albums and artists, and the file count, come
 * back as tasks. Track, album and artist selections typed as Neon interfaces are plain properties.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Models;

namespace Helium.App.Infrastructure.Interfaces;

public interface IActiveView
{
    string SelectedFile { get; }
    Task<IMFileList> SelectedFilesAsync();
    Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync();
    Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync();
    IEnumerable<INeonTrack> SelectedNeonTracks { get; }
    RelayCommand ActiveExecScriptCommand { get; }
    IEnumerable<INeonAlbum> SelectedNeonAlbums { get; }
    IEnumerable<INeonArtist> SelectedNeonArtists { get; }
    INeonAlbum SelectedAlbum { get; }
    RelayCommand ActiveSetReleaseTypeCommand { get; }
    IMFileList AllFilesInView { get; }
    void InvokeSelectColumns();
    /// <summary>
    /// The change argument defaults to true when omitted.
    /// </summary>
    void ToggleQuickTagEditor(bool change = true);
    void SetFocusToListView();
    Task<int> SelectedFilesCountAsync();
    void SyncSongPositionBar();
    Task<bool> ViewHasFilesAsync();
    Task SelectAllFilesIfNoneSelectedAsync();
    void ToggleMultiselect();
    string SelectedFolder { get; }
    void UndoChanges();
}
