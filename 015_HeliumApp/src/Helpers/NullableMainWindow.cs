/*
 * Supplies an IMainWindow whose members do nothing, so code written against a main window can
 * still run when there is no window. Void commands return at once, Task-returning members hand
 * back an already completed task, and queries give an empty or default answer. No state is kept
 * between calls, so they may come in any order and any number of times. Every argument is ignored,
 * including ids, paths, filters, ratings and null or out-of-range values. Getters with no body
 * yield the type default: null for references, false for flags and zero for numbers.
 */
using Helium.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Shell;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Dal.Core.Types;

namespace Helium.App.Helpers;

/// <summary>
/// The class has no fields, so every instance behaves the same and one instance can serve any
/// number of callers.
/// </summary>
public class NullableMainWindow : IMainWindow
{
    public void DatabaseIconVisible(bool isVisible)
    {
    }

    /// <summary>
    /// Returns Task.CompletedTask, so an awaiting caller resumes straight away on its own thread
    /// and no rating is stored, whatever newRating or updateUi hold.
    /// </summary>
    public Task RateTrack(int newRating, bool updateUi = false)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// With no initializer these flags read false, so a caller that checks them before opening a
    /// quick editor goes without one.
    /// </summary>
    public bool AlbumViewSupportsQuickEditor { get; }
    public bool ArtistViewSupportsQuickEditor { get; }

    public void InvokeArtistEditor()
    {
    }

    public void SetBusy(bool state)
    {
    }

    public void UpdateStatusbarStatus(string data)
    {
    }

    public void UpdateStatusBar(string extraData = "")
    {
    }

    public void ShowTrackDetails(int detailId, bool addToHistory = true)
    {
    }

    public void ShowMusicExplorer(string browseToPath = "", bool addToHistory = true)
    {
    }

    public void ShowAlbumsView(NavFilterArguments filterArgs, bool addToHistory = true)
    {
    }

    public void ShowAlbumsDetails(int albumId, bool addToHistory = true)
    {
    }

    public void ShowArtistsView(NavFilterArguments filterArgs, bool addToHistory = true)
    {
    }

    public void ShowArtistDetails(int artistId, bool addToHistory = true)
    {
    }

    public void ShowLabelsView(bool addToHistory = true)
    {
    }

    public void ShowLabelDetails(int labelId, bool addToHistory = true)
    {
    }

    /// <summary>
    /// The completed task lets callers await navigation without blocking, even though no view is
    /// shown or filtered.
    /// </summary>
    public Task ShowTracksView(NavFilterArguments filterArgs, bool addToHistory = true)
    {
        return Task.CompletedTask;
    }

    public void ShowStatisticsView(bool addToHistory = true)
    {
    }

    public void ShowTopStatisticsView(TopStatisticsTypes statisticTypes, bool addToHistory = true)
    {
    }

    public void ShowPlayedThisDay(DateTime date, bool addToHistory = true)
    {
    }

    public void ShowSimilarArtists(int artistId, string artist, HeliumRelationTypes relationType, bool addToHistory = true)
    {
    }

    public void ShowSimilarAlbums(int albumId, bool addToHistory = true)
    {
    }

    public void ShowSearchResultsView(bool addToHistory = true)
    {
    }

    public void ShowSearchResultsViewWithSearch(string searchArg, bool addToHistory = true, int tab = -1)
    {
    }

    public void ShowAdvancedSearchResult(string sql, bool addToHistory = true, int tab = -1)
    {
    }

    public void ShowPlayQueueView(bool addToHistory = true)
    {
    }

    public void ShowPlaylistsView(bool addToHistory = true)
    {
    }

    public Task ShowGenresView(string genre, bool addToHistory = true)
    {
        return Task.CompletedTask;
    }

    public Task ShowYearsView(int year, bool addToHistory = true)
    {
        return Task.CompletedTask;
    }

    public void ShowMyComputerView(string path, bool addToHistory = true)
    {
    }

    /// <summary>
    /// Each read builds a new empty IMFileList, so callers can iterate without a null check.
    /// Anything added to the returned list is gone on the next read, because that read returns
    /// another new list.
    /// </summary>
    public IMFileList SelectedFiles => new IMFileList();

    /// <summary>
    /// Reads null, as no file is ever selected.
    /// </summary>
    public string SelectedFile { get; }

    public void ForceStopPlayback()
    {
    }

    public void UpdateAutoEnqueueState()
    {
    }

    public void EnableNavigationButtons(bool isEnabled)
    {
    }

    /// <summary>
    /// These selection getters return null rather than empty sequences, so a foreach over them
    /// throws NullReferenceException. The async counterparts below return empty lists instead.
    /// </summary>
    public IEnumerable<INeonTrack> SelectedNeonTracks { get; }
    public IEnumerable<INeonAlbum> SelectedNeonAlbums { get; }
    public IEnumerable<INeonArtist> SelectedNeonArtists { get; }
    public RelayCommand ActiveExecScriptCommand { get; }
    public RelayCommand ActiveSetReleaseTypeCommand { get; }
    public IEnumerable<HeliumAlbum> SelectedAlbums { get; }
    public bool SupportAlbumsList { get; }
    public bool SupportArtistList { get; }
    public IEnumerable<HeliumArtist> SelectedArtists { get; }
    /// <summary>
    /// WindowHandle reads IntPtr.Zero and GetWindow reads null, so there is no handle or Window to
    /// pass as an owner.
    /// </summary>
    public IntPtr WindowHandle { get; }
    public Window GetWindow { get; }

    public void SetFocusToFilterButton()
    {
    }

    public void ShowVisualizationsView(bool addToHistory = true)
    {
    }

    public void UpdateSelectedVisualizationMenuItem()
    {
    }

    public void SetVisualizationActive(bool isActive)
    {
    }

    /// <summary>
    /// Reads 0, and PlayQueueLength also reads 0, which together describe an empty queue.
    /// </summary>
    public int ActivePlayQueuePosition { get; }

    public void PlayNextTrack()
    {
    }

    public void PlayPreviousTrack()
    {
    }

    public int PlayQueueLength { get; }

    public void StartVisualization()
    {
    }

    /// <summary>
    /// Completes at once, so any await on a stop notification finishes without further work.
    /// </summary>
    public Task MusicStopped()
    {
        return Task.CompletedTask;
    }

    public void DockVisualizationInNowPlaying()
    {
    }

    public void ShowVisualizationInFullView()
    {
    }

    public void StopVisualization(bool avoidFree = false)
    {
    }

    public void ToggleVisualizations(bool avoidFree = false)
    {
    }

    public void ToggleNowPlaying()
    {
    }

    public void StartVisualizationDelayed()
    {
    }

    public void PlaySpecificIndex(int index)
    {
    }

    public void ChangeViewByTag(string tag)
    {
    }

    public void ToggleNavigationPaneWidth(bool setValue = true)
    {
    }

    public void ToggleGraphicPositionBar()
    {
    }

    public void ClearPlayQueue()
    {
    }

    public void EnqueueLast(string filename)
    {
    }

    public void GoBackOrDefault(bool artistView = false)
    {
    }

    public void CloseApp()
    {
    }

    public INeonAlbum SelectedAlbum { get; }

    public void AddFilesToPlayQueueAtPosition(int position, IEnumerable<HeliumTrack> tracks)
    {
    }

    public void UpdateSpecificFolder(string path)
    {
    }

    /// <summary>
    /// Reads null, unlike SelectedFiles, which builds an empty list on each read.
    /// </summary>
    public IMFileList AllFilesInView { get; }

    public void InvokeSelectColumns()
    {
    }

    /// <summary>
    /// Returns false, matching InvokeSelectColumns, which does nothing.
    /// </summary>
    public bool CanSelectColumns() => false;

    public bool SupportsQuickTagEditor() => false;

    public void ToggleQuickTagEditor()
    {
    }

    public void ForceShowPlayQueueView()
    {
    }

    public void GoNext()
    {
    }

    public void InvokeSearch(string expr)
    {
    }

    /// <summary>
    /// Returns 0, matching the empty list that SelectedFiles gives.
    /// </summary>
    public int SelectedFilesCount => 0;

    public void ManageCollectionVolumes()
    {
    }

    public void ManageAlbumCollections()
    {
    }

    /// <summary>
    /// ViewModel and SelectedPlaylist read null, and ViewHasFiles reads false.
    /// </summary>
    public MainVm ViewModel { get; }
    public HeliumPlaylist SelectedPlaylist { get; }
    public bool ViewHasFiles { get; }

    public void SelectAllIfNoneSelected()
    {
    }

    public void StopPendingJobs()
    {
    }

    /// <summary>
    /// Reads null, so there are no search fields to enumerate.
    /// </summary>
    public List<SimpleSearchField> ActiveSearchFields { get; }

    public void AddFilesToPlaylistWindow(int position, IEnumerable<HeliumTrack> tracks, string id)
    {
    }

    public void ChangePictureAction()
    {
    }

    public void DownloadPictureAction()
    {
    }

    public void CommitPendingJobs()
    {
    }

    /// <summary>
    /// Reads null, so no taskbar progress or overlay can be set through this object.
    /// </summary>
    public TaskbarItemInfo TaskbarItemInfo { get; }

    // The members the newer IMainWindow adds: without a window there is no view to show, select from or dock into.
    public Task ShowMusicExplorerAsync(string browseToPath = "", bool addToHistory = true) => Task.CompletedTask;
    /// <summary>
    /// All four overloads ignore both args and the item, and return a completed task.
    /// </summary>
    public Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumTrack track) => Task.CompletedTask;
    public Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumAlbum album) => Task.CompletedTask;
    public Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumArtist artist) => Task.CompletedTask;
    public Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumLabel label) => Task.CompletedTask;
    public void ShowAlbumsViewNoRefresh() { }
    public void ShowArtistsViewNoRefresh() { }
    public void ShowLabelsViewNoRefresh() { }
    public void ShowTracksViewNoRefresh() { }
    public void ShowAlbumInsightsView(bool addToHistory = true) { }
    public void ShowArtistInsightsView(bool addToHistory = true) { }
    public void ShowLabelInsightsView(bool addToHistory = true) { }
    public Task ShowGenreInsightsView(bool addToHistory = true) => Task.CompletedTask;
    public Task ShowCountryInsightsView(bool addToHistory = true) => Task.CompletedTask;
    public Task ShowCountryInsightView(string country, bool addToHistory = true) => Task.CompletedTask;
    public Task ShowYearInsightsView(bool addToHistory = true) => Task.CompletedTask;
    public void ShowTrackInsightsView(bool addToHistory = true) { }
    public void ShowTrackInsightsView(TracksVm vm, bool addToHistory = true) { }
    /// <summary>
    /// Task.FromResult wraps a new empty IMFileList on each call, so awaiting gives a non-null
    /// empty list at once.
    /// </summary>
    public Task<IMFileList> SelectedFilesAsync() => Task.FromResult(new IMFileList());
    /// <summary>
    /// The explicit type argument is needed because Task&lt;T&gt; is not covariant: a
    /// Task&lt;List&lt;HeliumAlbum&gt;&gt; cannot be returned where
    /// Task&lt;IEnumerable&lt;HeliumAlbum&gt;&gt; is expected.
    /// </summary>
    public Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync() => Task.FromResult<IEnumerable<HeliumAlbum>>(new List<HeliumAlbum>());
    public Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync() => Task.FromResult<IEnumerable<HeliumArtist>>(new List<HeliumArtist>());
    /// <summary>
    /// The async count is 0 and ViewHasFilesAsync gives false, matching the empty async selections.
    /// </summary>
    public Task<int> SelectedFilesCountAsync() => Task.FromResult(0);
    public Task<bool> ViewHasFilesAsync() => Task.FromResult(false);
    public Task SelectAllIfNoneSelectedAsync() => Task.CompletedTask;
    public void UndoChanges() { }
    public void SetSplashText(string text) { }
    /// <summary>
    /// Reads false, as this object never starts closing.
    /// </summary>
    public bool IsClosing { get; }
    public void DockPlayQueue() { }
}
