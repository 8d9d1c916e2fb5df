/*
 * Contract for the main window. It gathers navigation to the library views, playback and play
 * queue control, selection queries, and status bar and busy-state updates behind one type. Many
 * Show methods take an addToHistory flag that defaults to true, while the NoRefresh variants take
 * no arguments. The selection members match those of IActiveView, and the ones that may need work
 * return tasks. WindowHandle, GetWindow and TaskbarItemInfo expose the underlying WPF window.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Infrastructure.Interfaces;

public interface IMainWindow
{
    void DatabaseIconVisible(bool isVisible);
    /// <summary>
    /// Awaitable; updatePlayerUi defaults to false when omitted.
    /// </summary>
    Task RateTrack(int newRating, bool updatePlayerUi = false);
    bool AlbumViewSupportsQuickEditor { get; }
    bool ArtistViewSupportsQuickEditor { get; }
    void InvokeArtistEditor();
    void SetBusy(bool state);
    void UpdateStatusbarStatus(string data);
    /// <summary>
    /// extraData defaults to an empty string, whereas UpdateStatusbarStatus above requires its
    /// text.
    /// </summary>
    void UpdateStatusBar(string extraData = "");
    void ShowTrackDetails(int detailId, bool addToHistory = true);
    /// <summary>
    /// browseToPath defaults to an empty string and addToHistory defaults to true.
    /// </summary>
    Task ShowMusicExplorerAsync(string browseToPath = "", bool addToHistory = true);
    /// <summary>
    /// Four overloads share this name and differ by the type of the second argument: track, album,
    /// artist or label. The MusicExplorerArgs value always comes first.
    /// </summary>
    Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumTrack track);
    Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumAlbum album);
    Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumArtist artist);
    Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumLabel label);
    /// <summary>
    /// The albums, artists and tracks views take a NavFilterArguments filter; only the tracks
    /// variant returns a task.
    /// </summary>
    void ShowAlbumsView(Helium.Abstractions.Types.NavFilterArguments filterArgs, bool addToHistory = true);
    void ShowAlbumsViewNoRefresh();
    void ShowAlbumsDetails(int albumId, bool addToHistory = true);
    void ShowArtistsView(Helium.Abstractions.Types.NavFilterArguments filterArgs, bool addToHistory = true);
    void ShowArtistsViewNoRefresh();
    void ShowArtistDetails(int artistId, bool addToHistory = true);
    void ShowLabelsView(bool addToHistory = true);
    void ShowLabelsViewNoRefresh();
    void ShowLabelDetails(int labelId, bool addToHistory = true);
    Task ShowTracksView(Helium.Abstractions.Types.NavFilterArguments filterArgs, bool addToHistory = true);
    void ShowTracksViewNoRefresh();
    void ShowStatisticsView(bool addToHistory = true);
    /// <summary>
    /// statisticTypes selects one of the TopStatisticsTypes lists to show.
    /// </summary>
    void ShowTopStatisticsView(TopStatisticsTypes statisticTypes, bool addToHistory = true);
    void ShowPlayedThisDay(DateTime date, bool addToHistory = true);
    /// <summary>
    /// Takes both the artist id and the artist name, plus a relation type from the abstractions
    /// library.
    /// </summary>
    void ShowSimilarArtists(int artistId, string artist, Helium.Abstractions.Types.HeliumRelationTypes relationType, bool addToHistory = true);
    void ShowSimilarAlbums(int albumId, bool addToHistory = true);
    void ShowSearchResultsView(bool addToHistory = true);
    /// <summary>
    /// tab defaults to -1 here and in ShowAdvancedSearchResult below, which takes its query as a
    /// sql string.
    /// </summary>
    void ShowSearchResultsViewWithSearch(string searchArg, bool addToHistory = true, int tab = -1);
    void ShowAdvancedSearchResult(string sql, bool addToHistory = true, int tab = -1);
    void ShowPlayQueueView(bool addToHistory = true);
    void ShowPlaylistsView(bool addToHistory = true);
    /// <summary>
    /// The genre and year views are awaitable and take a genre string or a year number.
    /// </summary>
    Task ShowGenresView(string genre, bool addToHistory = true);
    Task ShowYearsView(int year, bool addToHistory = true);
    void ShowMyComputerView(string path, bool addToHistory = true);
    void ShowAlbumInsightsView(bool addToHistory = true);
    void ShowArtistInsightsView(bool addToHistory = true);
    void ShowLabelInsightsView(bool addToHistory = true);
    Task ShowGenreInsightsView(bool addToHistory = true);
    Task ShowCountryInsightsView(bool addToHistory = true);
    Task ShowCountryInsightView(string country, bool addToHistory = true);
    Task ShowYearInsightsView(bool addToHistory = true);
    /// <summary>
    /// Two overloads: one takes no view model, the other reuses an existing TracksVm.
    /// </summary>
    void ShowTrackInsightsView(bool addToHistory = true);
    void ShowTrackInsightsView(TracksVm vm, bool addToHistory = true);
    Task<IMFileList> SelectedFilesAsync();
    string SelectedFile { get; }
    void ForceStopPlayback();
    void UpdateAutoEnqueueState();
    void EnableNavigationButtons(bool isEnabled);
    IEnumerable<INeonTrack> SelectedNeonTracks { get; }
    IEnumerable<INeonAlbum> SelectedNeonAlbums { get; }
    IEnumerable<INeonArtist> SelectedNeonArtists { get; }
    RelayCommand ActiveExecScriptCommand { get; }
    RelayCommand ActiveSetReleaseTypeCommand { get; }
    Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync();
    bool SupportAlbumsList { get; }
    bool SupportArtistList { get; }
    Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync();
    /// <summary>
    /// Raw IntPtr handle, next to the WPF Window returned by GetWindow.
    /// </summary>
    IntPtr WindowHandle { get; }
    Window GetWindow { get; }
    void SetFocusToFilterButton();
    /// <summary>
    /// ActivePlayQueuePosition and PlayQueueLength are read-only ints; PlaySpecificIndex below
    /// takes an int index.
    /// </summary>
    int ActivePlayQueuePosition { get; }
    void PlayNextTrack();
    void PlayPreviousTrack();
    int PlayQueueLength { get; }
    Task MusicStopped();
    void ToggleNowPlaying();
    void PlaySpecificIndex(int index);
    void ChangeViewByTag(string tag);
    /// <summary>
    /// setValue defaults to true.
    /// </summary>
    void ToggleNavigationPaneWidth(bool setValue = true);
    void ToggleGraphicPositionBar();
    void ClearPlayQueue();
    void EnqueueLast(string filename);
    /// <summary>
    /// artistView defaults to false, as in INavigationService.GoBackOrDefaultAsync.
    /// </summary>
    void GoBackOrDefault(bool artistView = false);
    System.Windows.Shell.TaskbarItemInfo TaskbarItemInfo { get; }
    void CloseApp();
    INeonAlbum SelectedAlbum { get; }
    /// <summary>
    /// position is an int and tracks is any HeliumTrack sequence; AddFilesToPlaylistWindow below
    /// adds a string id to the same pair.
    /// </summary>
    void AddFilesToPlayQueueAtPosition(int position, IEnumerable<HeliumTrack> tracks);
    void UpdateSpecificFolder(string path);
    IMFileList AllFilesInView { get; }
    void InvokeSelectColumns();
    /// <summary>
    /// CanSelectColumns and SupportsQuickTagEditor are queries a caller can check before calling
    /// InvokeSelectColumns or ToggleQuickTagEditor.
    /// </summary>
    bool CanSelectColumns();
    bool SupportsQuickTagEditor();
    /// <summary>
    /// Unlike IActiveView.ToggleQuickTagEditor, this one takes no change flag.
    /// </summary>
    void ToggleQuickTagEditor();
    void ForceShowPlayQueueView();
    void GoNext();
    Task<int> SelectedFilesCountAsync();
    void ManageCollectionVolumes();
    void ManageAlbumCollections();
    /// <summary>
    /// Returns the concrete MainVm type rather than an interface.
    /// </summary>
    MainVm ViewModel { get; }
    HeliumPlaylist SelectedPlaylist { get; }
    Task<bool> ViewHasFilesAsync();
    /// <summary>
    /// Named SelectAllIfNoneSelectedAsync here but SelectAllFilesIfNoneSelectedAsync on
    /// IActiveView.
    /// </summary>
    Task SelectAllIfNoneSelectedAsync();
    void StopPendingJobs();
    void AddFilesToPlaylistWindow(int position, IEnumerable<HeliumTrack> tracks, string id);
    void UndoChanges();
    void SetSplashText(string text);
    bool IsClosing { get; }
    void DockPlayQueue();
}
