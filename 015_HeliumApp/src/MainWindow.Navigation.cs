/*
 * Implements, as a part of MainWindow, the members the rest of the program calls on the main
 * window. Almost every Show... method builds a NavigationRequest (page, id or string argument,
 * filter, history flag) and hands it to the navigation service. Some return the navigation task so
 * callers can wait for the page. The music-explorer helpers rely on this, since they must act on
 * the explorer once it is the active view. Selection and editing queries are forwarded to the
 * navigation service's active view, with empty or false results when there is none. Play-queue
 * commands change PlayQueueBusiness first, then start the player or publish RefreshPlayqueueEvent
 * so the views redraw. SubscribeToEvents connects the window to the application's event
 * aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Interfaces;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls.Views;
using Helium.App.ViewModels;
using Helium.Models;

namespace Helium.App
{
    /// <summary>
    /// The main window as the rest of the program sees it (IMainWindow): each Show... goes to the navigation service as
    /// a request for its page; the selection members ask the active view; the play-queue members go to the play queue
    /// and the player.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Set only by CloseApp and read through IsClosing, so other code can tell an exit started
        /// by the program from other closes.
        /// </summary>
        private bool _isClosing;

        /// <summary>
        /// Resolved from ServiceLocator on every access instead of being cached, so these members
        /// always reach whatever instance the locator currently holds.
        /// </summary>
        private static INavigationService NavigationService => ServiceLocator.Instance.NavigationService;

        /// <summary>
        /// Null when no page is active or the page does not implement IActiveView. Every member
        /// below that uses it guards with ?. or a null check.
        /// </summary>
        private IActiveView ActiveView => NavigationService.ActiveView;

        // The services the main window's parts use.
        private static Helium.App.Classes.IEventAggregator EventAggregator => ServiceLocator.Instance.EventAggregator;
        private static Helium.Business.Interfaces.IPlayQueueBusiness PlayQueueBusiness => ServiceLocator.Instance.PlayQueueBusiness;
        private static Helium.Business.Interfaces.ITrackViewBusiness TrackViewBusiness => ServiceLocator.Instance.TrackViewBusiness;
        private static Helium.Business.Interfaces.IAlbumViewBusiness AlbumViewBusiness => ServiceLocator.Instance.AlbumViewBusiness;
        private static Helium.Business.Interfaces.IArtistViewBusiness ArtistViewBusiness => ServiceLocator.Instance.ArtistViewBusiness;
        private static IPendingJobQueue PendingJobQueue => ServiceLocator.Instance.PendingJobQueue;
        private static ZalreLia.Abstractions.Interfaces.IUserManager UserManager => ServiceLocator.Instance.UserManager;
        private static ICommonSettings CommonSettings => ServiceLocator.Instance.Resolve<ICommonSettings>();
        private static Helium.Abstractions.Interfaces.Helpers.IPictureCache PictureCache => ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.Helpers.IPictureCache>();
        private static Helium.App.Infrastructure.Startup.IGlobalState GlobalState => ServiceLocator.Instance.Resolve<Helium.App.Infrastructure.Startup.IGlobalState>();

        #region Navigation

        /// <summary>
        /// Starts the navigation without awaiting it, so the Show... methods that use it return
        /// before the page is shown. Methods whose callers must wait return
        /// NavigationService.NavigateAsync directly instead.
        /// </summary>
        private void Navigate(NavigationRequest request)
        {
            _ = NavigationService.NavigateAsync(request);
        }

        /// <summary>
        /// Builds a new arguments object on each access, so no caller can change a filter that
        /// another request also holds.
        /// </summary>
        private static NavFilterArguments NoFilter => new NavFilterArguments { FilterTypes = NavFilterTypes.None };

        /// <summary>
        /// A button of the navigation bar: its tag is the NavButtonTypes value of the view to show.
        /// </summary>
        public void ChangeViewByTag(string tag)
        {
            // A tag that is not an integer is ignored. A number that matches no case below also
            // does nothing, because the switch has no default.
            if (!int.TryParse(tag, out var value))
            {
                return;
            }

            switch ((Helium.App.UserControls.NavButtonTypes)value)
            {
                case Helium.App.UserControls.NavButtonTypes.MusicExplorer:
                    _ = ShowMusicExplorerAsync();
                    break;
                case Helium.App.UserControls.NavButtonTypes.Albums:
                    ShowAlbumsView(NoFilter);
                    break;
                case Helium.App.UserControls.NavButtonTypes.Artists:
                    ShowArtistsView(NoFilter);
                    break;
                case Helium.App.UserControls.NavButtonTypes.Labels:
                    ShowLabelsView();
                    break;
                case Helium.App.UserControls.NavButtonTypes.MyComputer:
                    ShowMyComputerView(string.Empty);
                    break;
                case Helium.App.UserControls.NavButtonTypes.Tracks:
                    _ = ShowTracksView(NoFilter);
                    break;
                case Helium.App.UserControls.NavButtonTypes.Playlists:
                    ShowPlaylistsView();
                    break;
                case Helium.App.UserControls.NavButtonTypes.Genres:
                    _ = ShowGenresView(string.Empty);
                    break;
                case Helium.App.UserControls.NavButtonTypes.Years:
                    _ = ShowYearsView(0);
                    break;
                case Helium.App.UserControls.NavButtonTypes.Statistics:
                    ShowStatisticsView();
                    break;
                case Helium.App.UserControls.NavButtonTypes.Search:
                    ShowSearchResultsView();
                    break;
                case Helium.App.UserControls.NavButtonTypes.ActiveTrack:
                    // A CurrentTrackId of 0 or below means no track is loaded, so the details page
                    // is only requested for a real track.
                    if (_player.CurrentTrackId > 0)
                    {
                        ShowTrackDetails(_player.CurrentTrackId);
                    }

                    break;
            }
        }

        /// <summary>
        /// The track's id travels in Data. The same pattern is used by the album, artist, label and
        /// similar-item pages below.
        /// </summary>
        public void ShowTrackDetails(int detailId, bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.TrackDetails, Data = detailId, AddToHistory = addToHistory });

        /// <summary>
        /// An empty browseToPath opens the explorer without a target folder. The task is returned
        /// so BrowseInMusicExplorerAsync can wait until the explorer is the active view.
        /// </summary>
        public Task ShowMusicExplorerAsync(string browseToPath = "", bool addToHistory = true) =>
            NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.MusicExplorer, StringData = browseToPath, AddToHistory = addToHistory });

        /// <summary>
        /// Chooses the explorer's browse method from args. An args value with no matching case
        /// completes at once, leaving the explorer at its default view.
        /// </summary>
        public Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumTrack track) =>
            BrowseInMusicExplorerAsync(explorer => args switch
            {
                MusicExplorerArgs.Artist => explorer.BrowseToArtist(track),
                MusicExplorerArgs.Album => explorer.BrowseToAlbum(track),
                MusicExplorerArgs.Title => explorer.BrowseToTitle(track),
                MusicExplorerArgs.Genre => explorer.BrowseToGenre(track),
                MusicExplorerArgs.Year => explorer.BrowseToYear(track),
                MusicExplorerArgs.Folder => explorer.BrowseToFolder(track),
                MusicExplorerArgs.Label => explorer.BrowseToLabel(track),
                _ => Task.CompletedTask
            });

        /// <summary>
        /// The album, artist and label overloads pass their entity in its own slot of SetLoadArgs
        /// with null in the other two, then reload the explorer so it applies the new arguments.
        /// </summary>
        public Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumAlbum album) =>
            BrowseInMusicExplorerAsync(explorer =>
            {
                explorer.SetLoadArgs(args, album, null, null);
                return explorer.Refresh();
            });

        public Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumArtist artist) =>
            BrowseInMusicExplorerAsync(explorer =>
            {
                explorer.SetLoadArgs(args, null, artist, null);
                return explorer.Refresh();
            });

        public Task ShowMusicExplorerWithArgsAsync(MusicExplorerArgs args, HeliumLabel label) =>
            BrowseInMusicExplorerAsync(explorer =>
            {
                explorer.SetLoadArgs(args, null, null, label);
                return explorer.Refresh();
            });

        /// <summary>
        /// Shows the music explorer, then has it browse to the entity.
        /// </summary>
        private async Task BrowseInMusicExplorerAsync(Func<NewMusicExplorerUserControl, Task> browse)
        {
            // Awaiting the navigation first is required: the active view only becomes the explorer
            // after it finishes. If another page ends up active, the browse step is skipped.
            await ShowMusicExplorerAsync();
            if (NavigationService.ActiveView is NewMusicExplorerUserControl explorer)
            {
                await browse(explorer);
            }
        }

        public void ShowAlbumsView(NavFilterArguments filterArgs, bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.Albums, FilterArguments = filterArgs, AddToHistory = addToHistory });

        /// <summary>
        /// NoRefresh shows the page without reloading its data. No AddToHistory is set here, so the
        /// request keeps NavigationRequest's own default for that flag.
        /// </summary>
        public void ShowAlbumsViewNoRefresh() =>
            Navigate(new NavigationRequest { Page = NavPageType.Albums, FilterArguments = NoFilter, NoRefresh = true });

        public void ShowAlbumsDetails(int albumId, bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.AlbumDetails, Data = albumId, AddToHistory = addToHistory });

        public void ShowArtistsView(NavFilterArguments filterArgs, bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.Artists, FilterArguments = filterArgs, AddToHistory = addToHistory });

        public void ShowArtistsViewNoRefresh() =>
            Navigate(new NavigationRequest { Page = NavPageType.Artists, FilterArguments = NoFilter, NoRefresh = true });

        public void ShowArtistDetails(int artistId, bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.ArtistDetails, Data = artistId, AddToHistory = addToHistory });

        public void ShowLabelsView(bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.Labels, AddToHistory = addToHistory });

        public void ShowLabelsViewNoRefresh() =>
            Navigate(new NavigationRequest { Page = NavPageType.Labels, NoRefresh = true });

        public void ShowLabelDetails(int labelId, bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.LabelDetails, Data = labelId, AddToHistory = addToHistory });

        /// <summary>
        /// Unlike the other list pages, this one returns the navigation task, so a caller can await
        /// the tracks page before acting on it.
        /// </summary>
        public Task ShowTracksView(NavFilterArguments filterArgs, bool addToHistory = true) =>
            NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.Tracks, FilterArguments = filterArgs, AddToHistory = addToHistory });

        public void ShowTracksViewNoRefresh() =>
            Navigate(new NavigationRequest { Page = NavPageType.Tracks, FilterArguments = NoFilter, NoRefresh = true });

        public void ShowStatisticsView(bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.Statistics, AddToHistory = addToHistory });

        /// <summary>
        /// The enum travels as its int value in Data, because NavigationRequest carries ids there.
        /// </summary>
        public void ShowTopStatisticsView(TopStatisticsTypes statisticTypes, bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.TopStatistics, Data = (int)statisticTypes, AddToHistory = addToHistory });

        public void ShowPlayedThisDay(DateTime date, bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.PlayedThisDay, Date = date, AddToHistory = addToHistory });

        public void ShowSimilarArtists(int artistId, string artist, HeliumRelationTypes relationType, bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.SimilarArtists, Data = artistId, Artist = artist, RelationType = relationType, AddToHistory = addToHistory });

        public void ShowSimilarAlbums(int albumId, bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.SimilarAlbums, Data = albumId, AddToHistory = addToHistory });

        public void ShowSearchResultsView(bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.SearchResult, AddToHistory = addToHistory });

        /// <summary>
        /// Search text and tab go to a dedicated navigation-service method instead of a plain
        /// request. A tab of -1 is passed through unchanged.
        /// </summary>
        public void ShowSearchResultsViewWithSearch(string searchArg, bool addToHistory = true, int tab = -1) =>
            _ = NavigationService.ShowSearchResultsFromSearchAsync(searchArg, tab, addToHistory);

        /// <summary>
        /// The search page with the advanced search's result (Data 1 publishes the advanced results event).
        /// </summary>
        public void ShowAdvancedSearchResult(string sql, bool addToHistory = true, int tab = -1) =>
            Navigate(new NavigationRequest { Page = NavPageType.SearchResult, StringData = sql, SubPage = tab, Data = 1, AddToHistory = addToHistory });

        public void ShowPlayQueueView(bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.PlayQueue, AddToHistory = addToHistory });

        public void ShowPlaylistsView(bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.Playlists, AddToHistory = addToHistory });

        public Task ShowGenresView(string genre, bool addToHistory = true) =>
            NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.Genres, StringData = genre, AddToHistory = addToHistory });

        /// <summary>
        /// The navigation bar passes year 0 as its default when it opens this page.
        /// </summary>
        public Task ShowYearsView(int year, bool addToHistory = true) =>
            NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.Years, Data = year, AddToHistory = addToHistory });

        public void ShowMyComputerView(string path, bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.MyComputer, StringData = path, AddToHistory = addToHistory });

        public void ShowAlbumInsightsView(bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.AlbumInsights, AddToHistory = addToHistory });

        public void ShowArtistInsightsView(bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.ArtistInsights, AddToHistory = addToHistory });

        public void ShowLabelInsightsView(bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.LabelInsights, AddToHistory = addToHistory });

        public Task ShowGenreInsightsView(bool addToHistory = true) =>
            NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.GenreInsights, AddToHistory = addToHistory });

        public Task ShowCountryInsightsView(bool addToHistory = true) =>
            NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.CountryInsights, AddToHistory = addToHistory });

        public Task ShowCountryInsightView(string country, bool addToHistory = true) =>
            NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.CountryInsight, StringData = country, AddToHistory = addToHistory });

        public Task ShowYearInsightsView(bool addToHistory = true) =>
            NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.YearInsights, AddToHistory = addToHistory });

        public void ShowTrackInsightsView(bool addToHistory = true) =>
            Navigate(new NavigationRequest { Page = NavPageType.TrackInsights, AddToHistory = addToHistory });

        /// <summary>
        /// The track insights of the tracks vm shows (the tracks page's filter).
        /// </summary>
        public void ShowTrackInsightsView(TracksVm vm, bool addToHistory = true)
        {
            // The view model is handed over before navigating, so the insights page can find it
            // when it loads.
            NavigationService.SetTrackInsightsVm(vm);
            ShowTrackInsightsView(addToHistory);
        }

        /// <summary>
        /// artistView is passed on to the navigation service, which decides which page to fall back
        /// to when there is no history.
        /// </summary>
        public void GoBackOrDefault(bool artistView = false) => _ = NavigationService.GoBackOrDefaultAsync(artistView);

        public void GoNext() => _ = NavigationService.GoForwardAsync();

        public void EnableNavigationButtons(bool isEnabled)
        {
            // Disables or enables the whole navigation bar as one control.
            MainNavBar.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Narrow (icons only) or wide navigation bar (Options: HideNavigationMenu). setValue true switches the setting
        /// (the toolbar's and the key's toggle); false applies the stored one (start-up).
        /// </summary>
        public void ToggleNavigationPaneWidth(bool setValue = true)
        {
            // Turning the stored option around before copying it means the same method serves both
            // the toggle and the start-up call.
            if (setValue)
            {
                HeliumGlobal.Instance.HideNavigationMenu = !HeliumGlobal.Instance.HideNavigationMenu;
            }

            // The view model is updated before the relayout, so UpdateNavigationBarLayout sees the
            // new width setting.
            ViewModel.HideNavigationMenu = HeliumGlobal.Instance.HideNavigationMenu;
            MainNavBar.UpdateNavigationBarLayout();
        }

        /// <summary>
        /// Kept out of history, so Back does not return to a play queue that was shown without the
        /// user asking for it.
        /// </summary>
        public void ForceShowPlayQueueView() =>
            Navigate(new NavigationRequest { Page = NavPageType.PlayQueue, AddToHistory = false });

        #endregion

        #region The active view

        public bool AlbumViewSupportsQuickEditor => NavigationService.AlbumViewSupportsQuickEditor;

        public bool ArtistViewSupportsQuickEditor => NavigationService.ArtistViewSupportsQuickEditor;

        public void InvokeArtistEditor() => NavigationService.InvokeArtistEditor();

        /// <summary>
        /// With no active view this returns a finished task holding an empty list, so callers can
        /// always await the result and never get null.
        /// </summary>
        public Task<IMFileList> SelectedFilesAsync() => ActiveView?.SelectedFilesAsync() ?? Task.FromResult(new IMFileList());

        public string SelectedFile => ActiveView?.SelectedFile ?? string.Empty;

        public IEnumerable<INeonTrack> SelectedNeonTracks => ActiveView?.SelectedNeonTracks ?? Enumerable.Empty<INeonTrack>();

        public IEnumerable<INeonAlbum> SelectedNeonAlbums => ActiveView?.SelectedNeonAlbums ?? Enumerable.Empty<INeonAlbum>();

        public IEnumerable<INeonArtist> SelectedNeonArtists => ActiveView?.SelectedNeonArtists ?? Enumerable.Empty<INeonArtist>();

        /// <summary>
        /// Null when there is no active view or the view has no such command. Callers must check
        /// before executing it.
        /// </summary>
        public RelayCommand ActiveExecScriptCommand => ActiveView?.ActiveExecScriptCommand;

        public RelayCommand ActiveSetReleaseTypeCommand => ActiveView?.ActiveSetReleaseTypeCommand;

        public Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync() =>
            ActiveView?.SelectedAlbumsAsync() ?? Task.FromResult(Enumerable.Empty<HeliumAlbum>());

        public Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync() =>
            ActiveView?.SelectedArtistsAsync() ?? Task.FromResult(Enumerable.Empty<HeliumArtist>());

        /// <summary>
        /// The views that list albums (albums, album details, genres, years, search, similar albums).
        /// </summary>
        public bool SupportAlbumsList => NavigationService.ActivePage is ViewTypes.Albums or ViewTypes.AlbumDetails or ViewTypes.Genres
            or ViewTypes.Years or ViewTypes.SearchResults or ViewTypes.SimilarAlbums or ViewTypes.LabelDetails or ViewTypes.ArtistDetails;

        /// <summary>
        /// The views that list artists (artists, artist details, similar artists, search).
        /// </summary>
        public bool SupportArtistList => NavigationService.ActivePage is ViewTypes.Artists or ViewTypes.ArtistDetails
            or ViewTypes.SimilarArtists or ViewTypes.SearchResults;

        public void SetFocusToFilterButton() => ActiveView?.SetFocusToListView();

        public INeonAlbum SelectedAlbum => ActiveView?.SelectedAlbum;

        public IMFileList AllFilesInView => ActiveView?.AllFilesInView ?? new IMFileList();

        public void InvokeSelectColumns() => ActiveView?.InvokeSelectColumns();

        public bool CanSelectColumns() => ActiveView != null;

        /// <summary>
        /// True only with an active view and either an album or artist view that supports the
        /// editor or one of the three file-list pages.
        /// </summary>
        public bool SupportsQuickTagEditor() => ActiveView != null && (AlbumViewSupportsQuickEditor || ArtistViewSupportsQuickEditor
            || NavigationService.ActivePage is ViewTypes.Tracks or ViewTypes.MusicExplorer or ViewTypes.MyComputerView);

        public void ToggleQuickTagEditor()
        {
            ActiveView?.ToggleQuickTagEditor();
            // Published after the toggle, so subscribers read the editor's new state.
            ServiceLocator.Instance.EventAggregator.Publish(new QuickTagEditorChangedEvent());
        }

        /// <summary>
        /// Returns 0 without an active view instead of awaiting a null task.
        /// </summary>
        public async Task<int> SelectedFilesCountAsync() => ActiveView == null ? 0 : await ActiveView.SelectedFilesCountAsync();

        public async Task<bool> ViewHasFilesAsync() => ActiveView != null && await ActiveView.ViewHasFilesAsync();

        public Task SelectAllIfNoneSelectedAsync() => ActiveView?.SelectAllFilesIfNoneSelectedAsync() ?? Task.CompletedTask;

        public void UndoChanges() => ActiveView?.UndoChanges();

        /// <summary>
        /// The as-cast gives null when the selected item is not a playlist, for example when
        /// nothing is selected.
        /// </summary>
        public HeliumPlaylist SelectedPlaylist => NavigationService.SelectedPlaylistItem as HeliumPlaylist;

        #endregion

        #region Play queue and player

        public int ActivePlayQueuePosition => PlayQueueBusiness.ActivePlayQueueIndex;

        public int PlayQueueLength => PlayQueueBusiness.NumberOfTracks;

        public void PlayNextTrack()
        {
            // Without this check, NextTrack would run at the queue's end. When no next track
            // exists, nothing changes and the current playback goes on.
            if (!PlayQueueBusiness.CanGoNextTrack)
            {
                return;
            }

            PlayQueueBusiness.NextTrack();
            _player.PlayTrack(PlayQueueBusiness.ActiveTrack, false, true);
        }

        public void PlayPreviousTrack()
        {
            if (!PlayQueueBusiness.CanGoPreviousTrack)
            {
                return;
            }

            // The queue's index moves first, so ActiveTrack is already the previous track when it
            // is handed to the player.
            PlayQueueBusiness.PreviousTrack();
            _player.PlayTrack(PlayQueueBusiness.ActiveTrack, false, true);
        }

        public void PlaySpecificIndex(int index)
        {
            // Valid indexes are 0 up to NumberOfTracks minus 1. With 5 tracks, index 5 or -1 is
            // ignored and the active index stays as it was.
            if (index < 0 || index >= PlayQueueBusiness.NumberOfTracks)
            {
                return;
            }

            PlayQueueBusiness.SetActiveIndex(index);
            _player.PlayTrack(PlayQueueBusiness.ActiveTrack, true);
        }

        public void ClearPlayQueue()
        {
            // Every change to the queue in this region is followed by RefreshPlayqueueEvent,
            // because the play-queue views only redraw on that event.
            PlayQueueBusiness.ClearPlayQueue();
            EventAggregator.Publish(new RefreshPlayqueueEvent());
        }

        public void EnqueueLast(string filename)
        {
            // Only files already in the track cache can be queued. An unknown file name does
            // nothing and publishes no refresh.
            var track = TrackViewBusiness.FromCacheByFilename(filename);
            if (track == null)
            {
                return;
            }

            PlayQueueBusiness.EnqueueLast(new List<HeliumTrack> { track });
            EventAggregator.Publish(new RefreshPlayqueueEvent());
        }

        public void AddFilesToPlayQueueAtPosition(int position, IEnumerable<HeliumTrack> tracks)
        {
            PlayQueueBusiness.AddFilesToPlayQueueAtPosition(position, tracks);
            EventAggregator.Publish(new RefreshPlayqueueEvent());
        }

        /// <summary>
        /// Tracks dropped on a playlist (id: the playlist's id) are added to it; its page is refreshed.
        /// </summary>
        public void AddFilesToPlaylistWindow(int position, IEnumerable<HeliumTrack> tracks, string id)
        {
            // The playlist arrives as a string id. A non-numeric id ends the drop with nothing
            // added.
            if (!int.TryParse(id, out var playlistId))
            {
                return;
            }

            // The tracks are copied into a list before the asynchronous call, so that call works
            // on a fixed set and does not re-enumerate the caller's sequence.
            _ = AddTracksToPlaylistAsync(playlistId, tracks.ToList());
        }

        private async Task AddTracksToPlaylistAsync(int playlistId, List<HeliumTrack> tracks)
        {
            // The page is refreshed only when the playlist business reports that tracks were
            // added.
            if (await ServiceLocator.Instance.Resolve<Helium.Business.Interfaces.IPlaylistBusiness>().AddTracksToPlaylistAsync(playlistId, tracks))
            {
                await NavigationService.GenericViewRefreshAsync();
            }
        }

        public void ForceStopPlayback()
        {
            // The player stops first. MusicStopped then clears the UI and publishes the events
            // without being awaited.
            _player.Stop();
            _ = MusicStopped();
        }

        /// <summary>
        /// After the last track or a stop: the player's controls are cleared and the views told.
        /// </summary>
        public async Task MusicStopped()
        {
            // The player area is cleared and IsPlaying reset before the events are published, so
            // handlers that read the window's state see it stopped. StopMusicEvent is awaited
            // before UpdateNowPlayingEvent is published, which keeps the two in order.
            ClearPlayerUi();
            ViewModel.IsPlaying = false;
            await EventAggregator.PublishAsync(new StopMusicEvent());
            await EventAggregator.PublishAsync(new UpdateNowPlayingEvent());
        }

        public async Task RateTrack(int newRating, bool updatePlayerUi = false)
        {
            // Only the track now in the player is rated. With no current track the call does
            // nothing.
            var track = _player.CurrentTrack;
            if (track == null)
            {
                return;
            }

            await TrackViewBusiness.UpdateRatingForTrack(track, newRating);
            if (updatePlayerUi)
            {
                // Only callers that rate from the player ask for its texts to be redrawn.
                MainPlayer.UpdatePitchAndInfoTexts();
            }
        }

        public void UpdateAutoEnqueueState() => ViewModel.SyncButtonsAction?.Invoke();

        /// <summary>
        /// The timer may not exist yet, so a call before it is created does nothing.
        /// </summary>
        public void StopPendingJobs() => _pendingJobTimer?.Stop();

        public void DockPlayQueue() => HandlePlayQueueEmbedding(true);

        public void ToggleNowPlaying()
        {
            // One stored flag drives both view-model properties, so the now-playing pane and the
            // sidebar always show and hide together.
            HeliumGlobal.Instance.RsbVisible = !HeliumGlobal.Instance.RsbVisible;
            ViewModel.NowPlayingVisible = HeliumGlobal.Instance.RsbVisible;
            ViewModel.RsbVisible = HeliumGlobal.Instance.RsbVisible;
        }

        public void ToggleGraphicPositionBar()
        {
            HeliumGlobal.Instance.ShowWaveForm = !HeliumGlobal.Instance.ShowWaveForm;
            OnWaveFormVisibility(HeliumGlobal.Instance.ShowWaveForm);
        }

        #endregion

        #region Window

        /// <summary>
        /// The audio files the program was started with, or that a second start handed over (HandleParameter): those
        /// in the library replace the play queue and play; a file outside the library is played from disk.
        /// </summary>
        private void HandleQueuedFiles()
        {
            // Files are read from the shared global state, where start-up or a second start left
            // them.
            var files = GlobalState.QueuedFiles;
            if (files == null || files.Count == 0)
            {
                return;
            }

            // The queue is cleared before the files are used, so a later call does not play the
            // same files again.
            GlobalState.QueuedFiles = null;
            // Keeps only files found in the library cache. With three files of which two are
            // known, those two replace the queue. With none known, only the first file is played
            // from disk and the rest are dropped.
            var tracks = files.Select(file => TrackViewBusiness.FromCacheByFilename(file)).Where(track => track != null).ToList();
            if (tracks.Count == 0)
            {
                GeneralAppHelpers.PlayFileInMainPlayer(files.First());
                return;
            }

            PlayQueueBusiness.EnqueueAndPlay(tracks);
            EventAggregator.Publish(new RefreshPlayqueueEvent());
            // EnqueueAndPlay has set the active track, which is then started here.
            _player.PlayTrack(PlayQueueBusiness.ActiveTrack, true);
        }

        /// <summary>
        /// The application events the main window acts on: files added, status texts, audio-analysis progress,
        /// pending tag jobs to commit, a changed play queue and a changed or removed avatar (the user manager, a
        /// log-in as another user); a search from the search box, the cleared status, focus back to the list, the
        /// play queue docked in the sidebar, a play count for the file's tags and saved Options.
        /// </summary>
        public void SubscribeToEvents()
        {
            // Each call adds another set of handlers.
            EventAggregator.SubscribeAsync<FilesAddedEvent>(OnFilesAdded);
            EventAggregator.Subscribe<UpdateStatusEvent>(OnUpdateStatus);
            EventAggregator.Subscribe<AudioAnalysisProgressEvent>(OnAudioAnalysisProgress);
            EventAggregator.SubscribeAsync<CommitPendingJobsEvent>(OnCommitPendingJobs);
            EventAggregator.SubscribeAsync<RefreshPlayqueueEvent>(OnRefreshPlayQueue);
            EventAggregator.Subscribe<AvatarChangedEvent>(_ => _avatarUserControl?.ReloadAvatar());
            EventAggregator.Subscribe<AvatarRemovedEvent>(_ => _avatarUserControl?.ReloadAvatar());
            // A search typed in the search box reaches the navigation service through this event
            // instead of through ShowSearchResultsViewWithSearch.
            EventAggregator.SubscribeAsync<ShowSearchResultsFromSearchEvent>(e => NavigationService.ShowSearchResultsFromSearchAsync(e.SearchArg, e.Tab, e.AddToHistory));
            // The pending jobs are written: the status bar shows the active view's own text again.
            EventAggregator.Subscribe<ClearStatusEvent>(_ => UpdateStatusBar());
            EventAggregator.Subscribe<SetFocusToListviewEvent>(_ => ActiveView?.SetFocusToListView());
            EventAggregator.Subscribe<PlayQueueDockedEvent>(_ => OnPlayQueueDockedAction());
            // A play's new count goes into the file's tags through the pending-job queue (Options: save PCNT to tags).
            EventAggregator.Subscribe<UpdatePlaycounterOnTagsEvent>(e =>
            {
                // A play for a track missing from the cache is not written. The job carries the
                // new count and the file name so the tag writer can find the file later.
                var track = TrackViewBusiness.FromCacheById(e.DetailId);
                if (track != null && !HeliumGlobal.Instance.DoNotSavePcntToTags)
                    PendingJobQueue.EnqueueJobItem(PendingJobTypes.UpdatePlaycounter, track, e.PlaycounterValue, track.FullFilename, string.Empty, string.Empty);
            });
            // Options saved: the sidebar's tabs, the toolbar, the key map and the global hotkeys follow the new settings
            // (the key bindings are cleared first, as the views do, so an old key does not stay bound).
            EventAggregator.Subscribe<OptionsUpdatedEvent>(_ =>
            {
                MainRsbControl.UpdateFromOptions();
                MainToolbar.BuildToolbar(ViewModel, ButtonStyle);
                // Clearing first is needed because BindShortCuts adds bindings. Without it, keys
                // from the old settings would stay bound next to the new ones.
                InputBindings.Clear();
                MainViewHelpers.BindShortCuts(this, ViewModel);
                MainViewHelpers.ReRegisterHotkeys(ViewModel);
            });
        }

        /// <summary>
        /// Marshals to the UI thread because callers may report from background work.
        /// </summary>
        public void DatabaseIconVisible(bool isVisible) =>
            GeneralAppHelpers.InvokeOnUiThread(() => ExtendedLoggingImage.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed);

        public void SetBusy(bool state) => ViewModel.IsBusy = state;

        public void UpdateStatusBar(string extraData = "")
        {
            // A view that does not implement IStatusbar gives empty text. Extra data is joined
            // with a space, so "120 tracks" and "(3 selected)" become "120 tracks (3 selected)".
            var statusbar = ActiveView as IStatusbar;
            var text = statusbar?.StatusbarText ?? string.Empty;
            UpdateStatusbarStatus(string.IsNullOrEmpty(extraData) ? text : $"{text} {extraData}");
        }

        public void SetSplashText(string text) => SplashScreenHelper.ShowText(text);

        public IntPtr WindowHandle => _windowHandle;

        public Window GetWindow => _window;

        public bool IsClosing => _isClosing;

        public void CloseApp()
        {
            // The flag is set before Close, so closing handlers can read IsClosing as true.
            _isClosing = true;
            Close();
        }

        /// <summary>
        /// The My Computer view receives the folder under the "Path" key of the event's payload.
        /// </summary>
        public void UpdateSpecificFolder(string path) =>
            EventAggregator.Publish(new RefreshMyComputerEvent { Payload = new Dictionary<string, string> { { "Path", path } } });

        /// <summary>
        /// These commands are run with a null parameter, the same as invoking them without
        /// arguments from the UI.
        /// </summary>
        public void ManageCollectionVolumes() => ViewModel.ManageCollectionVolumesCommand.Execute(null);

        public void ManageAlbumCollections() => ViewModel.ManageCollectionsCommand.Execute(null);

        #endregion
    }
}
