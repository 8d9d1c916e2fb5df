/*
 * Holds the track grid's state and carries out its commands, as one part of the partial TracksVm.
 * Rows reach Tracks either from the library through TrackViewBusiness or from a handed list kept
 * in _orgTracks. Every quick-filter setter ends in RefreshWithFilter, which rebuilds Tracks from
 * one of those two sources. Rearranging, removing and saving rows renumber Index and, for
 * playlists, mark the stored order dirty or write it. In edit mode the tag tools change rows in
 * memory and raise HasPendingChanges until ExecuteApplyChanges writes files and library, or
 * ExecuteUndoChanges reads the rows back. The insights part turns track lists into bar data scaled
 * against the largest bar.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Features.DuplicateFinder;
using Helium.App.Features.Properties;
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Interfaces;
using Helium.App.Models.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Types;
using Helium.App.UserControls.Views;
using Helium.Business.Interfaces;
using Helium.Models;
using ZalreLia.Abstractions.Interfaces;
using NeonScripting.Models;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The track list's state and jobs: the shown tracks (library cache, playlist, smart playlist or a list handed
    /// in), the quick filter, the selection, edit mode with its tagging tools, and the commands the grid and its
    /// context menu run (TracksVm.Constructor.cs builds them).
    /// </summary>
    public partial class TracksVm
    {
        private static readonly Random _rng = new();
        /// <summary>
        /// Starts as an empty list, and the SelectedTracks setter turns null into an empty list, so
        /// the commands below read Count without a null check.
        /// </summary>
        private List<HeliumTrack> _selectedTracks = new();
        private HeliumPlaylist _selectedPlaylist;
        private HeliumPlaylist _selectedSmartPlaylist;
        private bool _viewHasSimpleFilter;

        #region Services

        /// <summary>
        /// Get-only, so these services are set once in a constructor; the handlers below call them
        /// directly, and only RefreshWithFilter returns early while TrackViewBusiness is still
        /// null.
        /// </summary>
        public ITrackViewBusiness TrackViewBusiness { get; }
        public IArtistViewBusiness ArtistViewBusiness { get; }
        public ILabelViewBusiness LabelViewBusiness { get; }
        public IAlbumViewBusiness AlbumViewBusiness { get; }
        public IEventAggregator EventAggregator { get; }
        public IImLog Log { get; }
        public IPlaylistBusiness PlaylistBusiness { get; }
        public IPlayQueueBusiness PlayQueueBusiness { get; }
        public IPendingJobQueue PendingJobQueue { get; }
        public IQueryEngine QueryEngine { get; }
        public ITagToString TagToString { get; }
        public ISupportedFileExtensions SupportedFileExtensions { get; }
        public IUpdateLibraryBusiness UpdateLibraryBusiness { get; }

        #endregion

        #region Actions the page hooks

        /// <summary>
        /// Delegates the page fills in; every call in this file goes through ?.Invoke, so a hook
        /// the page leaves unset is skipped instead of throwing.
        /// </summary>
        public Action<bool> SetAnimationState { get; set; }
        public Action FocusGridViewAction { get; set; }
        public Action SavePlaylistChangesAction { get; set; }
        public Action CancelPlaylistChangesAction { get; set; }
        public Action DefaultSavePlaylistChangesAction { get; set; }
        public Action DefaultCancelPlaylistChangesAction { get; set; }
        public Action AutoSizeColumnsAction { get; set; }
        public Action SelectColumnsAction { get; set; }
        public Action<bool> RebindAction { get; set; }
        public Action RebindSoftAction { get; set; }
        public Action RefreshAlbumsAction { get; set; }
        public Action RefreshAlbumDetailsAction { get; set; }
        public Action EditModeToggled { get; set; }
        public Action UpdateItemSourceAction { get; set; }
        public Action ShowEmbeddedTagEditorAction { get; set; }

        #endregion

        #region Commands (edit mode)

        /// <summary>
        /// Get-only, so built in a constructor; the context menu switch and the tagging-tools
        /// switch run them through Execute, and AutoTrack through ExecuteAsync.
        /// </summary>
        public RelayCommand ApplyChangesCommand { get; }
        public RelayCommand UndoChangesCommand { get; }
        public RelayCommand ApplyDownCommand { get; }
        public RelayCommand ApplyToColumnCommand { get; }
        public AsyncCommand AutoTrackCommand { get; }
        public RelayCommand ReplaceCommand { get; }
        public RelayCommand SwitchWithArtistCommand { get; }
        public RelayCommand SwitchWithTitleCommand { get; }
        public RelayCommand SwitchWithAlbumCommand { get; }
        public RelayCommand SwitchWithRemixCommand { get; }
        public RelayCommand SwitchWithSubtitleCommand { get; }
        public RelayCommand ExtractTitleRemixCommand { get; }
        public RelayCommand ExtractTitleSubtitleCommand { get; }
        public RelayCommand UpdateFilesFromTagsCommand { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Only SetGridView assigns it, which also keeps the grid's IsReadOnly in step with
        /// IsEditing; the tag tools read it directly, so they expect SetGridView to have run first.
        /// </summary>
        public RadGridView GridView { get; private set; }

        /// <summary>
        /// ExecuteApplyChanges asks this pane to apply its edits first, so the rows it changes
        /// carry the Edited flag before the changed rows are collected.
        /// </summary>
        public Helium.App.UserControls.QuickTagUserControl QuickTagUserControl { get; set; }

        public int WidthAdjustment { get; set; }

        /// <summary>Read once from the settings (see the field); the grid's capitalizer and sort-order helpers ask it.</summary>
        public bool UseCapitalizer => _useCapitalizer;

        public bool UseAutoSortOrder => _useAutoSortOrder;

        /// <summary>Suppresses RefreshWithFilter while the page sets several filter values at once.</summary>
        public bool AvoidRefresh { get; set; }

        /// <summary>Same as AvoidRefresh, set by the insights filter while it clears every filter.</summary>
        public bool BlockRefresh { get; set; }

        /// <summary>
        /// Replacing the collection raises the change for the grid's binding; in-place edits, such
        /// as the Remove calls in the playlist branch of RemoveTracksExExecute, rely on the
        /// collection's own notifications instead.
        /// </summary>
        public ObservableCollection<HeliumTrack> Tracks
        {
            get => _tracks;
            set
            {
                _tracks = value;
                OnPropertyChanged(() => Tracks);
            }
        }

        public List<HeliumTrack> SelectedTracks
        {
            get => _selectedTracks;
            set
            {
                // Null becomes an empty list, so SelectedTrack, SelectedOrAllTracks and the
                // enqueue commands never get null through this setter.
                _selectedTracks = value ?? new List<HeliumTrack>();
                OnPropertyChanged(() => SelectedTracks);
            }
        }

        /// <summary>The selected tracks as the file list the tag editors and tools take.</summary>
        public IMFileList SelectedFileList => (SelectedTracks ?? new List<HeliumTrack>()).ToIMFileList();

        /// <summary>Every track the list shows, as a file list.</summary>
        public IMFileList AllFilesInView => (Tracks?.ToList() ?? new List<HeliumTrack>()).ToIMFileList();

        public HeliumPlaylist SelectedPlaylist
        {
            get => _selectedPlaylist;
            set
            {
                _selectedPlaylist = value;
                OnPropertyChanged(() => SelectedPlaylist);
            }
        }

        public HeliumPlaylist SelectedSmartPlaylist
        {
            get => _selectedSmartPlaylist;
            set
            {
                _selectedSmartPlaylist = value;
                OnPropertyChanged(() => SelectedSmartPlaylist);
            }
        }

        public string SelectedColumn { get; set; }

        /// <summary>
        /// Set by the page without raising a change; ApplyDown, ApplyToColumn and AutoTrack read it
        /// and pass it to TrackListHelpers along with SelectedColumn.
        /// </summary>
        public int SelectedRow
        {
            get => _selectedRow;
            set => _selectedRow = value;
        }

        public bool IsSubtrack
        {
            get => _isSubtrack;
            set
            {
                _isSubtrack = value;
                OnPropertyChanged(() => IsSubtrack);
            }
        }

        /// <summary>Number of discs among the shown tracks; the grid numbers per disc when there are several.</summary>
        public int NumberOfCds => Tracks == null ? 0 : Tracks.Select(x => x.CurrentCd).Distinct().Count();

        public TrackViewModes TrackViewMode
        {
            get => _trackViewMode;
            set
            {
                _trackViewMode = value;
                OnPropertyChanged(() => TrackViewMode);
            }
        }

        public bool GenreIsSingleLine
        {
            get => _genreIsSingleLine;
            set
            {
                _genreIsSingleLine = value;
                OnPropertyChanged(() => GenreIsSingleLine);
            }
        }

        public bool HyperlinksEnabled
        {
            get => _hyperlinksEnabled;
            set
            {
                _hyperlinksEnabled = value;
                OnPropertyChanged(() => HyperlinksEnabled);
            }
        }

        /// <summary>
        /// The setter keeps three things in step: the field, the stored inverse behind
        /// IsNotEditing, and the grid's IsReadOnly. Both property changes are raised, so bindings
        /// on either side update together.
        /// </summary>
        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                _isEditing = value;
                _isNotEditing = !value;
                if (GridView != null) GridView.IsReadOnly = !value;
                OnPropertyChanged(() => IsEditing);
                OnPropertyChanged(() => IsNotEditing);
            }
        }

        public bool IsNotEditing => _isNotEditing;

        /// <summary>
        /// AfterTagTool sets it true after a tool run, ExecuteApplyChanges recomputes it from the
        /// rows still flagged Edited, and ExecuteUndoChanges clears it. ToggleEditModeExecute reads
        /// it to decide whether leaving edit mode drops edits.
        /// </summary>
        public bool HasPendingChanges
        {
            get => _hasPendingChanges;
            set
            {
                _hasPendingChanges = value;
                OnPropertyChanged(() => HasPendingChanges);
            }
        }

        /// <summary>
        /// SetBusy sets this and also tells the page; the load methods go through SetBusy, so the
        /// property and the page's indicator stay the same.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }

        public int ActiveTrackId
        {
            get => _activeTrackId;
            set
            {
                _activeTrackId = value;
                OnPropertyChanged(() => ActiveTrackId);
            }
        }

        /// <summary>
        /// Besides the flag, the setter swaps the image path shown for the toggle and refilters at
        /// once; RefreshWithFilter does nothing while AvoidRefresh or BlockRefresh is set.
        /// </summary>
        public bool IsFavourite
        {
            get => _isFavourite;
            set
            {
                _isFavourite = value;
                _favImage = value ? "/Images/isfavr.png" : "/Images/isnfav.png";
                OnPropertyChanged(() => IsFavourite);
                OnPropertyChanged(() => FavImage);
                RefreshWithFilter();
            }
        }

        public string FavImage => _favImage;

        /// <summary>
        /// Cast to int when handed to GetTracksFromCache, so a rating filter of 2.5 filters as 2.
        /// </summary>
        public double RatingFilter
        {
            get => _ratingFilter;
            set
            {
                _ratingFilter = value;
                OnPropertyChanged(() => RatingFilter);
                RefreshWithFilter();
            }
        }

        /// <summary>
        /// Turning the filter on or off also shows or hides the reset button;
        /// FilterDisplayResetButton can still be set on its own later.
        /// </summary>
        public bool FilterActive
        {
            get => _filterActive;
            set
            {
                _filterActive = value;
                OnPropertyChanged(() => FilterActive);
                FilterDisplayResetButton = value;
            }
        }

        public bool FilterDisplayResetButton
        {
            get => _filterDisplayResetButton;
            set
            {
                _filterDisplayResetButton = value;
                OnPropertyChanged(() => FilterDisplayResetButton);
            }
        }

        /// <summary>
        /// RefreshWithFilter sets this after every refilter from the text, favourite, rating and
        /// genre values; the filter bar's SQL condition does not count toward it.
        /// </summary>
        public bool SimpleFilterDisplayResetButton
        {
            get => _simpleFilterDisplayResetButton;
            set
            {
                _simpleFilterDisplayResetButton = value;
                OnPropertyChanged(() => SimpleFilterDisplayResetButton);
            }
        }

        public bool ViewHasSimpleFilter
        {
            get => _viewHasSimpleFilter;
            set
            {
                _viewHasSimpleFilter = value;
                OnPropertyChanged(() => ViewHasSimpleFilter);
            }
        }

        public ObservableCollection<TrackGenre> Genres
        {
            get => _genres;
            set
            {
                _genres = value;
                OnPropertyChanged(() => Genres);
            }
        }

        /// <summary>Choosing a genre filters the list again (the first entry stands for all genres).</summary>
        public TrackGenre SelectedGenre
        {
            get => _selectedGenre;
            set
            {
                _selectedGenre = value;
                OnPropertyChanged(() => SelectedGenre);
                // LoadGenresAsync sets AvoidRefresh around this assignment, so restoring the genre
                // after a reload does not refilter on its own.
                RefreshWithFilter();
            }
        }

        public ObservableCollection<HeliumAlbum> AlbumDetails
        {
            get => _albumDetails;
            set
            {
                _albumDetails = value;
                OnPropertyChanged(() => AlbumDetails);
            }
        }

        #endregion

        #region Loading and filtering

        /// <summary>
        /// Called by the page with its grid; the read-only state is applied here, so an edit mode
        /// chosen before the grid existed still takes effect.
        /// </summary>
        public void SetGridView(RadGridView gridView)
        {
            GridView = gridView;
            if (GridView != null) GridView.IsReadOnly = !IsEditing;
        }

        /// <summary>Hands a list of tracks to the view (playlists, search results...): it becomes the source the quick filter narrows.</summary>
        public void SetItemSource(List<HeliumTrack> tracks)
        {
            // Null becomes an empty list, so _orgTracks, which RefreshWithFilter and the remove
            // paths use as their source, is not null after this call.
            _orgTracks = tracks ?? new List<HeliumTrack>();
            // Index is the position in the handed list (a playlist's order), which the filtered list keeps.
            for (var i = 0; i < _orgTracks.Count; i++) _orgTracks[i].Index = i;
            // Tracks starts as a copy of the whole list; both collections hold the same track
            // objects, so the Index set above shows in either.
            Tracks = new ObservableCollection<HeliumTrack>(_orgTracks);
        }

        /// <summary>The library's tracks view at program start: genres and tracks from the startup cache.</summary>
        public async Task RefreshStartupAsync()
        {
            // Genres load first, so GenreFilter, read in the next call, already sees the restored
            // genre selection.
            await LoadGenresAsync();
            var tracks = await TrackViewBusiness.GetAllTracksStartupAsync();
            // Unlike the library branch of RefreshWithFilter, the startup tracks are handed in as
            // the source and no filter-bar ids are passed.
            Tracks = TrackViewBusiness.GetTracksFromCache(FilterString, IsFavourite, (int)RatingFilter,
                GenreFilter, tracks);
            RebindSoftAction?.Invoke();
        }

        /// <summary>Reads the list again: the library view from the track cache, a playlist from the library.</summary>
        public async Task Refresh()
        {
            // A playlist type with no selected playlist falls to the default branch and only
            // refilters the tracks it already holds; the library view also reloads the genre list
            // first.
            switch (TracklistType)
            {
                case TracklistType.Playlist when SelectedPlaylist != null:
                    await UpdateTracksFromPlaylistAsync(SelectedPlaylist);
                    break;
                case TracklistType.Tracks:
                    await LoadGenresAsync();
                    RefreshWithFilter();
                    break;
                default:
                    RefreshWithFilter();
                    break;
            }
        }

        private async Task LoadGenresAsync()
        {
            // The id is kept first because the reloaded list holds new objects, so the old
            // selection can only be found again by id; if it is gone, the first entry, which
            // filters nothing, is chosen.
            var genreId = SelectedGenre?.Id;
            var genres = await TrackViewBusiness.GenresAsync();
            // AvoidRefresh stops the Genres and SelectedGenre assignments from refiltering halfway
            // through. It is set false afterwards whatever it was before, and both callers in this
            // file filter right after this method.
            AvoidRefresh = true;
            Genres = genres;
            if (Genres != null && Genres.Count > 0)
            {
                SelectedGenre = Genres.FirstOrDefault(x => x.Id == genreId) ?? Genres[0];
            }
            AvoidRefresh = false;
        }

        /// <summary>The first genre entry stands for "all genres" and filters nothing.</summary>
        private string GenreFilter =>
            SelectedGenre == null || Genres == null || Genres.Count == 0 || ReferenceEquals(SelectedGenre, Genres[0])
                ? string.Empty
                : SelectedGenre.Id;

        /// <summary>
        /// Applies the quick filter (text, favourite, rating, genre): the library view filters the whole track
        /// cache, the other lists filter the tracks they were handed.
        /// </summary>
        public void RefreshWithFilter()
        {
            // Returning here leaves Tracks as it was; a caller that set one of the flags has to
            // refilter itself after clearing it.
            if (AvoidRefresh || BlockRefresh) return;
            if (TrackViewBusiness == null) return;

            // The library view passes no source list, so the filter runs over the track cache; the
            // filter bar's ids narrow the result in both branches.
            if (TracklistType == TracklistType.Tracks)
            {
                Tracks = TrackViewBusiness.GetTracksFromCache(FilterString, IsFavourite, (int)RatingFilter, GenreFilter,
                    null, ActiveTrackFilterIds());
            }
            else
            {
                // A handed list keeps its own order (Index) instead of the library's sort order; the filter
                // numbers what it lets through, so the positions are set again first.
                for (var i = 0; i < _orgTracks.Count; i++) _orgTracks[i].Index = i;
                // _orgTracks, not Tracks, is the source, so removing filter text brings back rows
                // that an earlier filter hid.
                Tracks = TrackViewBusiness.GetTracksFromCache(FilterString, IsFavourite, (int)RatingFilter, GenreFilter,
                    _orgTracks, ActiveTrackFilterIds(), "Value.Index");
            }
            SimpleFilterDisplayResetButton = !string.IsNullOrEmpty(FilterString) || IsFavourite || RatingFilter > 0 ||
                                             !string.IsNullOrEmpty(GenreFilter);
            RebindSoftAction?.Invoke();
        }

        /// <summary>
        /// _appliedTrackFilter and _trackFilterIds form a one-entry cache: the last condition and
        /// the ids it matched.
        /// </summary>
        private string _appliedTrackFilter;
        private List<int> _trackFilterIds;

        /// <summary>
        /// The tracks the filter bar's condition (HeliumGlobal.ActiveTrackFilter, an SQL condition) lets through; null
        /// without a condition. The ids are read again only when the condition changed.
        /// </summary>
        private List<int> ActiveTrackFilterIds()
        {
            var filter = HeliumGlobal.Instance.ActiveTrackFilter;
            if (string.IsNullOrEmpty(filter)) return null;
            // Example: the same condition on two refilters queries once; switching to another
            // condition and back queries again, since only the last one is kept. A library change
            // under an unchanged condition keeps the stored ids.
            if (filter != _appliedTrackFilter)
            {
                // The search runs on the thread pool and this call blocks until it ends, so
                // RefreshWithFilter stays a plain method; only the matched tracks' DetailIds are
                // kept.
                _trackFilterIds = Task.Run(() => TrackViewBusiness.GetTracksFromSearch(filter)).GetAwaiter().GetResult()
                    .Select(x => x.DetailId).ToList();
                // The condition is stored only after the ids were read, so a search that throws
                // leaves the previous pair in place and the next call tries again.
                _appliedTrackFilter = filter;
            }
            return _trackFilterIds;
        }

        /// <summary>Takes the cached state of the shown tracks again (after tags were written elsewhere).</summary>
        public void RefreshItemsFromCache()
        {
            if (Tracks == null) return;
            // A track not found in the cache keeps its current object; the row order is kept and
            // only the objects change.
            var list = Tracks.Select(x => TrackViewBusiness.FromCacheById(x.DetailId) ?? x).ToList();
            Tracks = new ObservableCollection<HeliumTrack>(list);
        }

        /// <summary>Numbers the rows again in their shown order.</summary>
        public void Reindex()
        {
            if (Tracks == null) return;
            var index = 0;
            foreach (var track in Tracks)
            {
                // Zero-based: the first shown row gets 0, the next 1, and so on.
                track.Index = index++;
            }
            // Only Index on existing objects changed and the collection is not replaced, so the
            // page's hook is asked to refresh the grid.
            UpdateItemSourceAction?.Invoke();
        }

        public void SetFilterGenre(string genre)
        {
            // An id that is not in the list leaves the genre unchanged; a found one refilters
            // through the SelectedGenre setter.
            if (Genres == null) return;
            var found = Genres.FirstOrDefault(x => x.Id == genre);
            if (found != null) SelectedGenre = found;
        }

        public void SaveQuickFilter(TrackQuickFilterHolder filterHolder)
        {
            // Stored as JSON in the global settings; RestoreQuickFilter reads the same value back.
            HeliumGlobal.Instance.TrackViewQuickFilter = JsonConvert.SerializeObject(filterHolder);
        }

        /// <summary>The quick filter stored by SaveQuickFilter; success is false when none is stored or it can't be read.</summary>
        public static (TrackQuickFilterHolder filterHolder, bool success) RestoreQuickFilter()
        {
            var json = HeliumGlobal.Instance.TrackViewQuickFilter;
            if (string.IsNullOrEmpty(json)) return (null, false);
            // Only JsonException is caught, so a malformed stored value reads the same as nothing
            // stored.
            try
            {
                return (JsonConvert.DeserializeObject<TrackQuickFilterHolder>(json), true);
            }
            catch (JsonException)
            {
                return (null, false);
            }
        }

        /// <summary>Reads the track's rating again from the library into the shown row.</summary>
        public async void UpdateRatingForTrack(int detailId)
        {
            // Only the first row with this id is updated, while PlayCounterUpdated updates every
            // row with the id; an unknown id or an empty list does nothing.
            var track = Tracks?.FirstOrDefault(x => x.DetailId == detailId);
            if (track == null) return;
            track.Rating = await TrackViewBusiness.GetRatingForTrackAsync(detailId);
            UpdateItemSourceAction?.Invoke();
        }

        public void PlayCounterUpdated(int detailId, DateTime lastPlayed, int playCounter)
        {
            if (Tracks == null) return;
            // Every row with the id is updated, so a track listed more than once shows the same
            // counts on each of its rows.
            foreach (var track in Tracks.Where(x => x.DetailId == detailId))
            {
                track.PlayCounter = playCounter;
                track.LastPlayed = lastPlayed;
            }
            UpdateItemSourceAction?.Invoke();
        }

        /// <summary>The track ids an insights card stands for; null where the page expresses it as a quick filter.</summary>
        public IEnumerable<int> GetInsightsFilterTrackIds(TrackInsightsFilter filter)
        {
            // now is taken once, so every track is compared against the same moment.
            // PlayedThisMonth means the 30 days before now, not the calendar month: on the 10th, a
            // track played 20 days earlier counts.
            var now = DateTime.Now;
            return filter switch
            {
                TrackInsightsFilter.NeverPlayed => _insightsTracks.Where(t => t.PlayCounter == 0).Select(t => t.DetailId).ToList(),
                TrackInsightsFilter.PlayedThisMonth => _insightsTracks
                    .Where(t => t.PlayCounter > 0 && t.LastPlayed.HasValue && t.LastPlayed.Value > now.AddDays(-30))
                    .Select(t => t.DetailId).ToList(),
                _ => null
            };
        }

        #endregion

        #region IPlaylistTrackView

        public async Task UpdateTracksFromPlaylistAsync(HeliumPlaylist playlist)
        {
            // The selection is stored before the null check, so passing null clears
            // SelectedPlaylist but leaves the shown tracks as they are.
            SelectedPlaylist = playlist;
            if (playlist == null) return;
            SetBusy(true);
            var tracks = await PlaylistBusiness.GetTracksForPlaylistAsync(playlist.PlaylistId);
            // SetItemSource numbers the tracks by their playlist position; IsDirty is cleared
            // because the shown order now equals the stored one.
            SetItemSource(tracks);
            IsDirty = false;
            SetBusy(false);
            RebindAction?.Invoke(false);
        }

        /// <summary>
        /// Unlike the playlist load, SelectedPlaylist and IsDirty are left untouched; the tracks
        /// come from TrackViewBusiness with QueryEngine handed along.
        /// </summary>
        public async Task UpdateTracksFromSmartPlaylist(SmartPlaylistContainer smp)
        {
            if (smp == null) return;
            SetBusy(true);
            var tracks = await TrackViewBusiness.GetSmartPlaylistTracksBySmp(smp, QueryEngine);
            SetItemSource(tracks);
            SetBusy(false);
            RebindAction?.Invoke(false);
        }

        /// <summary>
        /// Clears the playlist selection and empties both _orgTracks and Tracks through
        /// SetItemSource.
        /// </summary>
        public void ClearTracksPlaylist()
        {
            SelectedPlaylist = null;
            SetItemSource(new List<HeliumTrack>());
            RebindAction?.Invoke(false);
        }

        public void SetBusy(bool state)
        {
            IsBusy = state;
            _tracksPage?.ChangeBusy(state);
        }

        public void Rebind()
        {
            _tracksPage?.Rebind();
        }

        /// <summary>Takes the shown order as the list's order, whether or not it is flagged as changed.</summary>
        public void ForcePushTracks()
        {
            // From now on the quick filter narrows this order; for a playlist, AfterRearrange
            // holds this step back until the order is saved.
            _orgTracks = Tracks?.ToList() ?? new List<HeliumTrack>();
        }

        /// <summary>Writes the shown order of the tracks as the playlist's content.</summary>
        public async Task SavePlsAsync(int playlistId)
        {
            // Each row becomes an id with its added date, in shown order, so a track listed twice
            // is written twice. _orgTracks is updated only after the write finishes, and the
            // change event comes last, after the new order is in place.
            if (Tracks == null) return;
            var holders = Tracks.Select(x => new IdAddedDateHolder { Id = x.DetailId, Added = x.Added }).ToList();
            await ServiceLocator.Instance.Resolve<IPlaylistDal>().UpdatePlaylistFromTracksAsync(playlistId, holders);
            ForcePushTracks();
            await EventAggregator.PublishAsync(new Infrastructure.Events.PlaylistChangedEvent { PlaylistId = playlistId });
        }

        #endregion

        #region Rearranging

        /// <summary>
        /// Up and down share MoveItems, which reads the direction from the target function.
        /// </summary>
        public void MoveItemsUp(List<int> indexes) => MoveItems(indexes, i => i - 1);

        public void MoveItemsDown(List<int> indexes) => MoveItems(indexes, i => i + 1);

        /// <summary>
        /// Example: rows a b c d with indexes [3, 1] give b d a c; the moved rows keep their
        /// relative order whatever order the indexes came in.
        /// </summary>
        public void MoveItemsFirst(List<int> indexes)
        {
            if (Tracks == null || indexes == null || indexes.Count == 0) return;
            // Every index must be a valid position in Tracks; an index out of range throws from
            // the collection's indexer.
            var moved = indexes.OrderBy(x => x).Select(i => Tracks[i]).ToList();
            var rest = Tracks.Where(x => !moved.Contains(x));
            Tracks = new ObservableCollection<HeliumTrack>(moved.Concat(rest));
            AfterRearrange();
        }

        /// <summary>
        /// Example: rows a b c d with indexes [0, 2] give b d a c.
        /// </summary>
        public void MoveItemsLast(List<int> indexes)
        {
            if (Tracks == null || indexes == null || indexes.Count == 0) return;
            var moved = indexes.OrderBy(x => x).Select(i => Tracks[i]).ToList();
            var rest = Tracks.Where(x => !moved.Contains(x)).ToList();
            Tracks = new ObservableCollection<HeliumTrack>(rest.Concat(moved));
            AfterRearrange();
        }

        /// <summary>Moves each selected row one place; a block at the top (or bottom) stays where it is.</summary>
        private void MoveItems(List<int> indexes, Func<int, int> target)
        {
            if (Tracks == null || indexes == null || indexes.Count == 0) return;
            var list = Tracks.ToList();
            // target(1) is 0 for up and 2 for down, so this tells the direction without a flag. Up
            // works from the top index downward and down from the bottom index upward, so each row
            // moves into the place its neighbour just left.
            var up = target(1) < 1;
            var ordered = up ? indexes.OrderBy(x => x) : indexes.OrderByDescending(x => x);
            var blocked = new HashSet<int>();
            foreach (var index in ordered)
            {
                var to = target(index);
                // Example moving rows 0, 1 and 3 of a b c d up: row 0 would go to -1 and is
                // blocked, row 1 would land on blocked row 0 and is blocked too, and row 3 swaps
                // with 2, giving a b d c. Moving rows 2 and 3 up gives a c d b, so the pair moves
                // as a block.
                if (to < 0 || to >= list.Count || blocked.Contains(to))
                {
                    blocked.Add(index);
                    continue;
                }
                (list[index], list[to]) = (list[to], list[index]);
            }
            // A new collection replaces Tracks so the grid rebinds, then AfterRearrange renumbers
            // and saves or marks the change.
            Tracks = new ObservableCollection<HeliumTrack>(list);
            AfterRearrange();
        }

        private void AfterRearrange()
        {
            // Reindex runs first, so Index matches the new order before the list is pushed or
            // saved.
            Reindex();
            // A playlist keeps its stored order until saved (cancel restores it); other handed lists take the new one.
            if (TracklistType != TracklistType.Playlist && TracklistType != TracklistType.Tracks) ForcePushTracks();
            if (TracklistType == TracklistType.Playlist)
            {
                IsDirty = true;
                // With automatic saving, the write is started without waiting and IsDirty is
                // cleared at once, before the write has finished; with manual saving the list
                // stays dirty.
                if (!HeliumGlobal.Instance.ManuallySavePlaylistChanges && SelectedPlaylist != null)
                {
                    _ = SavePlsAsync(SelectedPlaylist.PlaylistId);
                    IsDirty = false;
                }
            }
        }

        /// <summary>
        /// These forward to the page's own move methods and do not call MoveItems here.
        /// </summary>
        private void ExecuteMoveUpCommand(object o) => _tracksPage.MoveSelectedUp();

        private void ExecuteMoveDownCommand(object o) => _tracksPage.MoveSelectedDown();

        private void ExecuteMoveFirstCommand(object o) => _tracksPage.MoveSelectedFirst();

        private void ExecuteMoveLastCommand(object o) => _tracksPage.MoveSelectedLast();

        #endregion

        #region Selection helpers

        /// <summary>The first selected track, or the first shown one when asked and nothing is selected.</summary>
        private HeliumTrack SelectedTrack(bool fallbackToFirst = false)
        {
            var track = SelectedTracks?.FirstOrDefault();
            if (track == null && fallbackToFirst) track = Tracks?.FirstOrDefault();
            return track;
        }

        /// <summary>
        /// Returns a copy, so a command that later changes the selection or Tracks does not alter
        /// the list it works through; an empty selection means every shown track.
        /// </summary>
        private List<HeliumTrack> SelectedOrAllTracks() =>
            SelectedTracks != null && SelectedTracks.Count > 0 ? SelectedTracks.ToList() : Tracks?.ToList() ?? new List<HeliumTrack>();

        /// <summary>Tag tools work in edit mode on the selected cells (the grid reports the column of the first).</summary>
        private bool CanEditTrack() => IsEditing && GridView != null && !string.IsNullOrEmpty(SelectedColumn);

        #endregion

        #region Play and browse

        private void PlayNowCommandExecute(object o)
        {
            // Play now takes the whole shown list when nothing is selected, while queueing next or
            // last needs a selection.
            var tracks = SelectedOrAllTracks();
            if (tracks.Count == 0) return;
            GeneralAppHelpers.PlayTracks(tracks);
        }

        private void EnqueueNextCommandExecute(object o)
        {
            if (SelectedTracks.Count == 0) return;
            GeneralAppHelpers.PlayTracksNext(SelectedTracks);
        }

        private void EnqueueLastCommandExecute(object o)
        {
            if (SelectedTracks.Count == 0) return;
            GeneralAppHelpers.PlayTracksLast(SelectedTracks);
        }

        /// <summary>
        /// The parameter is tried in this order: an int is taken as the artist id, a string is
        /// looked up by name in the artist cache, and anything else falls back to the first artist
        /// of the first selected track. A 0 from any of them opens nothing.
        /// </summary>
        private void ExecuteBrowseArtist(object o)
        {
            // The artist links hand the artist's name.
            var artistId = o is int id ? id : o is string name ? ArtistViewBusiness.ArtistIdByNameFromCache(name) : SelectedTrack()?.Artists?.FirstOrDefault()?.ArtistId ?? 0;
            if (artistId > 0) GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artistId, true);
        }

        private async void ExecuteBrowseYear(object o)
        {
            // A passed int wins; otherwise the selected track's release year is used, and a year
            // of 0 or below opens nothing.
            var year = o is int y ? y : SelectedTrack()?.ReleaseYear ?? 0;
            if (year > 0) await GeneralAppHelpers.GetMainWindow.ShowYearsView(year, true);
        }

        private void ExecuteBrowseAlbum(object o)
        {
            var albumId = o is int id ? id : SelectedTrack()?.AlbumId ?? 0;
            if (albumId > 0) GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(albumId, true);
        }

        private async void ExecuteBrowseGenre(object o)
        {
            // A string parameter wins even when it is empty, and then nothing opens; only a
            // non-string falls back to the selected track's genre.
            var genre = o as string ?? SelectedTrack()?.Genre;
            if (!string.IsNullOrEmpty(genre)) await GeneralAppHelpers.GetMainWindow.ShowGenresView(genre, true);
        }

        private void ExecuteBrowseTitle(object o)
        {
            var detailId = o is int id ? id : SelectedTrack()?.DetailId ?? 0;
            if (detailId > 0) GeneralAppHelpers.GetMainWindow.ShowTrackDetails(detailId, true);
        }

        private void BrowseReleaseTypeCommandExecute(object o)
        {
            // The release type, folder and music explorer commands fall back to the first shown
            // track when nothing is selected; the other browse commands do not.
            var track = SelectedTrack(true);
            if (track == null) return;
            GeneralAppHelpers.GetMainWindow.ShowAlbumsView(new NavFilterArguments { FilterTypes = NavFilterTypes.AlbumReleaseType, ReleaseType = track.ReleaseType }, true);
        }

        private void ExecuteExploreFolder(object o)
        {
            var track = SelectedTrack(true);
            if (track != null) GeneralAppHelpers.BrowseFolderInWindowsExplorer(track);
        }

        private async void ExecuteBrowseInMeExecute(object o)
        {
            var track = SelectedTrack(true);
            if (track != null) await GeneralAppHelpers.BrowseFolderInMusicExplorer(track);
        }

        /// <summary>Opens the file properties dialog on the selected tracks whose files exist.</summary>
        private async void ExecutePropertiesCommand(object o)
        {
            // Tracks whose file does not exist on disk are left out, and if none are left the
            // dialog is not opened; with no selection, every shown track is checked.
            var tracks = SelectedOrAllTracks().Where(t => System.IO.File.Exists(t.FullFilename)).ToList();
            if (tracks.Count == 0) return;
            var window = new FilePropertiesDialog();
            await window.InitializeToolAsync(tracks);
            window.ShowDialog();
        }

        #endregion

        #region Playlists and export

        private void AddToPlaylistExecute(object o)
        {
            // The party-mode check comes before anything else, so a refused unlock leaves the
            // selection and the playlists untouched.
            if (!GeneralAppHelpers.UnlockPartymode()) return;
            // The selection is copied before the playlist dialog opens, so the tracks added are
            // the ones selected when the command started.
            var tracks = SelectedTracks.ToList();
            if (tracks.Count == 0) return;
            var playlist = SelectPlaylistWindow.SelectPlaylist();
            if (playlist == null) return;
            // Started without awaiting; the playlist change event is published only after the
            // tracks were added.
            _ = AddToPlaylistAsync(playlist.PlaylistId, tracks);
        }

        /// <summary>Adds the selection to the playlist last added to (the setting the add-to-playlist dialog keeps).</summary>
        private void AddToLastPlaylistExecute(object o)
        {
            if (!GeneralAppHelpers.UnlockPartymode()) return;
            var tracks = SelectedTracks.ToList();
            var playlistId = HeliumGlobal.Instance.DefaultPlaylistId;
            // A stored id of 0 or below means no playlist has been remembered, and nothing is
            // added.
            if (tracks.Count == 0 || playlistId <= 0) return;
            _ = AddToPlaylistAsync(playlistId, tracks);
        }

        private async Task AddToPlaylistAsync(int playlistId, List<HeliumTrack> tracks)
        {
            await PlaylistBusiness.AddTracksToPlaylistAsync(playlistId, tracks);
            await EventAggregator.PublishAsync(new Infrastructure.Events.PlaylistChangedEvent { PlaylistId = playlistId });
        }

        /// <summary>
        /// All four exports take the selection, or every shown track when nothing is selected.
        /// </summary>
        private void ExecuteExportToM3U(object o) => GeneralToolHelpers.ExportPlaylist(ScriptExportPlaylistType.M3U, SelectedOrAllTracks());

        private void ExecuteExportToM3U8(object o) => GeneralToolHelpers.ExportPlaylist(ScriptExportPlaylistType.M3U8, SelectedOrAllTracks());

        private void ExecuteExportToPls(object o) => GeneralToolHelpers.ExportPlaylist(ScriptExportPlaylistType.PLS, SelectedOrAllTracks());

        private void ExecuteExportToRekordbox(object o) => GeneralToolHelpers.ExportPlaylist(ScriptExportPlaylistType.Rekordbox, SelectedOrAllTracks());

        #endregion

        #region Tools

        private void ExecuteTeCommand(object o)
        {
            // The embedded editor is requested only when rows are selected; the page's hook
            // decides how to show it.
            if (SelectedTracks.Count == 0) return;
            ShowEmbeddedTagEditorAction?.Invoke();
        }

        private void ExecuteAteCommand(object o)
        {
            var files = SelectedFileList;
            if (files.FileList.Count == 0) return;
            Features.AdvancedTagEditor.AdvancedTagEditorWindow.StartAdvancedTagEditor(files);
        }

        /// <summary>The tag editor the settings name: the embedded one or the tag editor window.</summary>
        private void ExecuteTagEditorCommand(object o)
        {
            var files = SelectedFileList;
            // When the embedded editor is chosen, the empty-selection check is the one in
            // ExecuteTeCommand; the window path checks the file list instead.
            if (HeliumGlobal.Instance.EmbeddedTagEditor)
                ExecuteTeCommand(o);
            else if (files.FileList.Count > 0)
                NewTagEditorWindow.StartTagEditor(files);
        }

        private void ExecScriptExecute(object o)
        {
            // Only a ScriptExecArgs parameter runs a script; any other parameter is ignored.
            if (o is ScriptExecArgs script) Features.Scripting.ScriptProgressWindow.ExecScript(script.Filename);
        }

        /// <summary>Asks whether to remove from the library only or from disc too, then removes the selection.</summary>
        private void RemoveTracksExExecute(object o)
        {
            var tracks = SelectedTracks.ToList();
            if (tracks.Count == 0) return;

            // In a playlist, remove only takes the rows out of the list, with no dialog and no
            // change to the library or files. AfterRearrange then renumbers and either saves the
            // playlist or marks it dirty.
            if (TracklistType == TracklistType.Playlist)
            {
                if (!GeneralAppHelpers.UnlockPartymode()) return;
                foreach (var track in tracks) Tracks.Remove(track);
                // _orgTracks is trimmed too, since RefreshWithFilter rebuilds the view from it and
                // would otherwise bring the removed rows back.
                _orgTracks.RemoveAll(tracks.Contains);
                SelectedTracks = new List<HeliumTrack>();
                AfterRearrange();
                return;
            }

            var dlg = new DeleteDialog();
            dlg.Populate(tracks.Count);
            // A cancelled dialog removes nothing; the delete type chosen in the dialog is passed
            // on.
            if (dlg.ShowDialog() != true) return;
            InvokeRemoveTracks(tracks, dlg.DeleteType);
        }

        /// <summary>Removes tracks from the library (and the shown list); called by the page for a drop on the bin.</summary>
        public void InvokeRemoveTracks(List<HeliumTrack> tracks, DeleteType deleteType = DeleteType.LibraryOnly)
        {
            // The playing track is matched by DetailId rather than by reference, and the result is
            // handed to the removal helper together with the shown Tracks.
            var activeTrackDeleted = _player?.CurrentTrack != null && tracks.Any(x => x.DetailId == _player.CurrentTrack.DetailId);
            RemoveTracksDialog.RemoveTracks(deleteType, tracks, activeTrackDeleted, Tracks);
            // The handed source and the selection drop the removed tracks afterwards, so a later
            // refilter does not show them again.
            _orgTracks.RemoveAll(tracks.Contains);
            SelectedTracks = new List<HeliumTrack>();
        }

        private async void ExecuteRenameFile(object o)
        {
            // Rename works on the grid's current item only, not on the whole selection.
            var track = GridView?.SelectedItem as HeliumTrack;
            if (track == null) return;
            var window = new RenameWindow
            {
                RenameMode = RenameMode.Rename,
                ExistingNames = new List<string>()
            };
            // The box starts with the name without its extension, and the extension is added back:
            // typing "Intro" for "01 Intro.mp3" gives "Intro.mp3" in the same folder.
            window.TextBox.Text = System.IO.Path.GetFileNameWithoutExtension(track.Filename);
            if (window.ShowDialog() != true || string.IsNullOrWhiteSpace(window.TextBox.Text)) return;

            var newFilename = System.IO.Path.Combine(track.Path, window.TextBox.Text.Trim() + System.IO.Path.GetExtension(track.Filename));
            // A new name that differs only in letter case compares equal, and no rename happens.
            if (string.Equals(newFilename, track.FullFilename, StringComparison.OrdinalIgnoreCase)) return;
            // If the move throws, the error is logged and shown, and the library, cache and play
            // queue are left unchanged.
            try
            {
                System.IO.File.Move(track.FullFilename, newFilename);
            }
            catch (Exception ex)
            {
                Log.Error("Could not rename " + track.FullFilename, ex);
                MessageBox.Show(ex.Message);
                return;
            }
            // The library record, the cache and the play queue are updated in that order; the play
            // queue gets the old full name because track.Filename holds the old name until after
            // that call.
            TrackViewBusiness.UpdateFilenameById(track.DetailId, newFilename);
            TrackViewBusiness.UpdateFilenameInCache(track.DetailId, newFilename);
            PlayQueueBusiness.UpdateFilename(track.FullFilename, newFilename);
            track.Filename = System.IO.Path.GetFileName(newFilename);
            UpdateItemSourceAction?.Invoke();
            await Task.CompletedTask;
        }

        private void ExecuteCopyToFolder(object o) => CopyOrMoveToFolder(false);

        private void ExecuteMoveToFolder(object o) => CopyOrMoveToFolder(true);

        /// <summary>Copies (or moves) the selected files to a chosen folder; a move updates the library's file names.</summary>
        private void CopyOrMoveToFolder(bool move)
        {
            var tracks = SelectedTracks.ToList();
            if (tracks.Count == 0) return;
            // The folder dialog opens in the folder last used for the same operation; the callback
            // runs with the chosen folder.
            GeneralToolHelpers.SelectFolder(move ? HeliumGlobal.Instance.LastMeMoveFolder : HeliumGlobal.Instance.LastMeCopyFolder, folder =>
            {
                foreach (var track in tracks)
                {
                    // The destination keeps the file's name. Copy does not overwrite, so an
                    // existing file there throws; the error is logged and the loop goes on with
                    // the next track.
                    var dest = System.IO.Path.Combine(folder, track.Filename);
                    try
                    {
                        if (move)
                        {
                            System.IO.File.Move(track.FullFilename, dest);
                            TrackViewBusiness.UpdateFilenameById(track.DetailId, dest);
                            TrackViewBusiness.UpdateFilenameInCache(track.DetailId, dest);
                            // As in rename, the play queue gets the old full name, because
                            // track.Path changes only on the next line.
                            PlayQueueBusiness.UpdateFilename(track.FullFilename, dest);
                            track.Path = folder;
                        }
                        else
                        {
                            System.IO.File.Copy(track.FullFilename, dest, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error((move ? "Could not move " : "Could not copy ") + track.FullFilename, ex);
                    }
                }
                // The folder is remembered even when some of the files failed.
                if (move) HeliumGlobal.Instance.LastMeMoveFolder = folder;
                else HeliumGlobal.Instance.LastMeCopyFolder = folder;
                UpdateItemSourceAction?.Invoke();
            });
        }

        private async Task ExecuteMoveToAlbum()
        {
            var tracks = SelectedTracks.ToList();
            if (tracks.Count == 0) return;
            // The albums the tracks are on now are handed to the picker as excluded; a cancelled
            // picker ends the command.
            var excluded = tracks.Select(x => x.AlbumId).Distinct();
            if (!SelectAlbumWindow.SelectAlbum(excluded, out var albumId)) return;
            await TrackViewBusiness.MoveTracksToAlbumAsync(tracks, albumId);
            await EventAggregator.PublishAsync(new Infrastructure.Events.TracksMovedEvent());
            // After the move the event is published and the list is read again, so the rows show
            // their new album data.
            await Refresh();
        }

        private async void ExecuteUpdateFilesFromTags(object o)
        {
            var files = SelectedFileList;
            if (files.FileList.Count == 0) return;
            // File names come from the selection's file list, and the audio extension list and a
            // predicate that always returns false are handed along. Recaching the updated files
            // and re-reading the shown rows from the cache follow.
            await UpdateLibraryBusiness.PerformUpdateFiles(files.FileList.Select(x => x.Filename).ToList(),
                SupportedFileExtensions.AllAudioFilesFilterList, _ => false);
            await GeneralToolHelpers.RecacheUpdatedFiles(UpdateLibraryBusiness);
            RefreshItemsFromCache();
            RebindSoftAction?.Invoke();
        }

        private async void ExecuteSetRating(object o)
        {
            if (o is not int rating) return;
            // The menu hands half stars (0-10); the library holds 0-255.
            rating = TalrofenHelpers.UpsizeRating(rating);
            // Tracks are rated one after another, each call awaited; the shown row takes the
            // converted value, not the value the menu handed in.
            foreach (var track in SelectedTracks.ToList())
            {
                await TrackViewBusiness.UpdateRatingForTrack(track, rating);
                track.Rating = rating;
            }
            UpdateItemSourceAction?.Invoke();
        }

        private void ExecuteSetFav(object o) => SetFavourite(true);

        private void ExecuteUnSetFav(object o) => SetFavourite(false);

        private async void SetFavourite(bool isFavourite)
        {
            if (!GeneralAppHelpers.UnlockPartymode()) return;
            // A failed update is logged and that row keeps its old flag; the loop carries on with
            // the remaining tracks.
            foreach (var track in SelectedTracks.ToList())
            {
                var (updateOk, errorMessage) = await TrackViewBusiness.SetFavouriteAsync(track.DetailId, isFavourite);
                if (!updateOk)
                {
                    Log.Warning("Could not set favourite: " + errorMessage);
                    continue;
                }
                track.IsFavourite = isFavourite;
            }
            UpdateItemSourceAction?.Invoke();
        }

        /// <summary>Opens the multiple-artists editor for the artists of the cell's tag (the grid hands the artists).</summary>
        public void EditMultipleArtists(object tag)
        {
            // The tag may be a track, a list of artist items, or anything else, which falls back
            // to the first selected track's artists.
            var artistIds = tag switch
            {
                HeliumTrack track => track.Artists?.Select(x => x.ArtistId).ToList(),
                List<HeliumArtistDetailItem> items => items.Select(x => x.ArtistId).ToList(),
                _ => SelectedTrack()?.Artists?.Select(x => x.ArtistId).ToList()
            };
            if (artistIds == null || artistIds.Count == 0) return;
            // Ids that the artist cache doesn't return are dropped; if none remain, the editor is
            // not opened.
            var artists = artistIds.Select(id => ServiceLocator.Instance.ArtistCache.GetById(id)).Where(a => a != null).ToList();
            if (artists.Count == 0) return;
            Features.EditMultipleArtistInfo.EditMultipleArtistInfoWindow.EditMultipleArtistInfoSync(artists);
        }

        #endregion

        #region Edit mode

        private void ToggleEditModeExecute(object o)
        {
            // Leaving edit mode with pending edits drops them rather than writing them;
            // ExecuteUndoChanges runs while IsEditing is still true.
            if (IsEditing && HasPendingChanges)
            {
                ExecuteUndoChanges(null);
            }
            IsEditing = !IsEditing;
            // The hook runs after IsEditing has changed, so the page sees the new mode.
            EditModeToggled?.Invoke();
        }

        /// <summary>Writes the rows changed in edit mode or in the quick tag pane to their files and the library.</summary>
        private async void ExecuteApplyChanges(object o)
        {
            QuickTagUserControl?.ApplyChanges();
            // Only rows flagged Edited are written; with none, the method ends before the busy
            // state is set.
            var changed = Tracks?.Where(x => x.Edited).ToList() ?? new List<HeliumTrack>();
            if (changed.Count == 0) return;
            SetBusy(true);
            var fileList = new IMFileList();
            // The file work runs on the thread pool. Each track gets its own audio file object,
            // loaded from disk and then overlaid with the row's values.
            await Task.Run(() =>
            {
                foreach (var track in changed)
                {
                    var audioFile = AudioFileFactory.GetInstance(false);
                    audioFile.LoadFile(track.FullFilename, false);
                    audioFile.MapFromHeliumTrack(track);
                    // The caches are the item's, which the library update reads (UpdateTagsInDatabase).
                    var item = fileList.AddItem(track.FullFilename, track.DetailId, false);
                    // Both tag caches are saved to the item's temporary files before the write,
                    // which takes those file names as arguments.
                    audioFile.SaveId3V2CacheAsFile(item.TempFilename, false);
                    audioFile.SaveId3V1CacheAsFile(item.TempFilenameId3v1, true);
                    try
                    {
                        audioFile.WriteTagsToFile(track.FullFilename, item.TempFilename, item.TempFilenameId3v1, string.Empty, false);
                        track.Edited = false;
                    }
                    catch (Exception ex)
                    {
                        // RemoveLastItem drops the item just added, so fileList holds only files
                        // whose tags were written; a failed row keeps Edited set.
                        fileList.RemoveLastItem();
                        Log.Warning("Tracks: Error saving tags: " + track.FullFilename + " error: " + ex.Message);
                    }
                }
            });
            // The files are written above, so no tag-write jobs are queued.
            await GeneralToolHelpers.UpdateTagsInDatabase(fileList, true, null, true);
            // Recomputed from the rows, so any failed write leaves the pending state on.
            HasPendingChanges = Tracks.Any(x => x.Edited);
            SetBusy(false);
            // The rows are then replaced by their cached state, after the library update above has
            // finished.
            RefreshItemsFromCache();
            RebindSoftAction?.Invoke();
        }

        /// <summary>Drops the edits: the rows are read again from the library cache.</summary>
        private void ExecuteUndoChanges(object o)
        {
            // Only the ids of edited rows are recached, and the call blocks until that finishes.
            // Then every shown row is taken again from the cache, so the edited objects are
            // replaced.
            var changed = Tracks?.Where(x => x.Edited).Select(x => x.DetailId).ToList() ?? new List<int>();
            if (changed.Count > 0)
            {
                TrackViewBusiness.RecacheTracksAsync(changed).GetAwaiter().GetResult();
            }
            RefreshItemsFromCache();
            HasPendingChanges = false;
            RebindSoftAction?.Invoke();
        }

        private void AfterTagTool()
        {
            // Marks pending edits even when the tool changed nothing; the tools that report a
            // result call this only when they return true.
            HasPendingChanges = true;
            UpdateItemSourceAction?.Invoke();
        }

        private void ExecuteApplyDown(object o)
        {
            // ApplyDown also gets the grid's selected cells, while ApplyToColumn gets only the
            // column and the row.
            TrackListHelpers.ApplyDown(SelectedColumn, Tracks, SelectedRow, GridView.SelectedCells);
            AfterTagTool();
        }

        private void ExecuteApplyToColumn(object o)
        {
            TrackListHelpers.ApplyToColumn(SelectedColumn, Tracks, SelectedRow);
            AfterTagTool();
        }

        private Task ExecuteAutoTrack()
        {
            TrackListHelpers.AutoTrack(SelectedColumn, Tracks, SelectedRow);
            AfterTagTool();
            return Task.CompletedTask;
        }

        private void ExecuteReplace(object o)
        {
            TrackListHelpers.Replace(GridView, SelectedColumn);
            AfterTagTool();
        }

        private void ExecuteSwitchWithArtist(object o) => Switch(nameof(HeliumTrack.Artist));
        private void ExecuteSwitchWithTitle(object o) => Switch(nameof(HeliumTrack.Title));
        private void ExecuteSwitchWithAlbum(object o) => Switch(nameof(HeliumTrack.Album));
        private void ExecuteSwitchWithRemix(object o) => Switch(nameof(HeliumTrack.Remix));
        private void ExecuteSwitchWithSubtitle(object o) => Switch(nameof(HeliumTrack.Subtitle));

        /// <summary>
        /// The selected column is the source and targetColumn is the column the command names.
        /// </summary>
        private void Switch(string targetColumn)
        {
            TrackListHelpers.GenericSwitch(GridView, SelectedColumn, targetColumn);
            AfterTagTool();
        }

        private void ExecuteExtractTitleRemix(object o) => Extract(ExtractModes.Remix);
        private void ExecuteExtractTitleSubtitle(object o) => Extract(ExtractModes.Subtitle);
        private void ExecuteExtractTitleRemixSubtitle(object o) => Extract(ExtractModes.RemixSubtitle);
        private void ExecuteExtractArtistDashTitle(object o) => Extract(ExtractModes.ArtistDashTitle);
        private void ExecuteExtractArtistSlashTitle(object o) => Extract(ExtractModes.ArtistSlashTitle);
        private void ExecuteExtractTitleDashArtist(object o) => Extract(ExtractModes.TitleDashArtist);
        private void ExecuteExtractTitleSlashArtist(object o) => Extract(ExtractModes.TitleSlashArtist);

        private void Extract(ExtractModes mode)
        {
            TrackListHelpers.GenericExtract(mode, GridView, SelectedColumn);
            AfterTagTool();
        }

        private void ExecuteExtractMultipleArtists(object o)
        {
            TrackListHelpers.ExtractMultipleArtists(GridView);
            AfterTagTool();
        }

        private void ExecuteExtractCustom(object o)
        {
            // These tools return whether they changed anything, so a cancelled or empty run leaves
            // HasPendingChanges as it was.
            if (TrackListHelpers.ExtractCustom(GridView, SelectedColumn, Tracks)) AfterTagTool();
        }

        private void ExecuteFilenameToTag(object o)
        {
            if (TrackListHelpers.FilenameToTag(GridView, Tracks)) AfterTagTool();
        }

        private void ExecuteDelete(object o)
        {
            TrackListHelpers.DeleteCell(GridView, SelectedColumn);
            AfterTagTool();
        }

        private void ExecuteCapitalize(object o)
        {
            TrackListHelpers.Capitalize(GridView);
            AfterTagTool();
        }

        private void ExecuteTagDownloader(object o)
        {
            if (TrackListHelpers.DownloadTracksTagDownloader(GridView)) AfterTagTool();
        }

        /// <summary>
        /// Save runs the same path as Apply.
        /// </summary>
        private void ExecSaveChanges(object o) => ExecuteApplyChanges(o);

        #endregion

        #region Context menu

        /// <summary>Runs a track-list context menu entry (the menu hands a MenuCommandArgs) through the list's commands.</summary>
        private async void ExecuteMenuAction(object parameter)
        {
            // Any parameter other than MenuCommandArgs is ignored; an action no case names falls
            // through the switch and does nothing.
            if (parameter is not MenuCommandArgs args) return;

            switch (args.Action)
            {
                case CustomContextMenuItemAction.SetRating:
                    if (args.Value is int rating) SetRatingCommand.Execute(rating);
                    break;
                case CustomContextMenuItemAction.SetReleaseType:
                    if (args.Value is int releaseType) SetReleaseTypeCommand.Execute(releaseType);
                    break;
                case CustomContextMenuItemAction.SetFavourite:
                    // false unsets the favourite; true, or a Value that is not a bool, sets it.
                    if (args.Value is bool fav && !fav) UnsetAsFavouriteCommand.Execute(null);
                    else SetAsFavouriteCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.EditTags:
                    DefaultTagEditorCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ToggleEditMode:
                    ToggleEditModeCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.QueueNext:
                    EnqueueNextCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.QueueLast:
                    EnqueueLastCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.AddToPlaylist:
                    AddToPlaylistCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.AddToDefaultPlaylist:
                    AddToLastPlaylistCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.AddToSynchronization:
                    FileSyncCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.AssignToVolume:
                    AssignToVolumeCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ClearAssignedVolumes:
                    ClearVolumeCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.AutosizeColumns:
                    AutoSizeColumnsCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.SelectColumns:
                    SelectColumnsCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseAlbumInAlbumView:
                    BrowseAlbumInAlbumViewCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseAlbumInMusicExplorer:
                    BrowseAlbumInMusicExplorerCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseAlbumInSearch:
                    BrowseAlbumInSearchCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseArtistInArtistView:
                    BrowseArtistInArtistViewCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseArtistInMusicExplorer:
                    BrowseArtistInMusicExplorerCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseArtistInSearch:
                    BrowseArtistInSearchCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseFolderInMusicExplorer:
                    BrowseFolderInMusicExplorerCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseFolderInWindowsExplorer:
                    BrowseFolderInWindowsExplorerCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseGenreInGenreView:
                    BrowseGenreInGenreViewCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseGenreInMusicExplorer:
                    BrowseGenreInMusicExplorerCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseLabelInLabelView:
                    BrowseLabelInLabelViewCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseLabelInMusicExplorer:
                    BrowseLabelInMusicExplorerCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseTitleInMusicExplorer:
                    BrowseTitleInMusicExplorerCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseTitleInSearch:
                    BrowseTitleInSearchCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseYearInMusicExplorer:
                    BrowseYearInMusicExplorerCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.BrowseYearInYearView:
                    BrowseYearInYearViewCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.CopyToFolder:
                    CopyToFolderCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.MoveToFolder:
                    MoveToFolderCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.MoveToAlbum:
                    MoveToAlbumCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ExportToExcel:
                    ExportToExcelCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ExportToM3U:
                    ExportToM3UCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ExportToM3U8:
                    ExportToM3U8Command.Execute(null);
                    break;
                case CustomContextMenuItemAction.ExportToPLS:
                    ExportToPlsCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.MoveUp:
                    MoveUpCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.MoveDown:
                    MoveDownCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.MoveFirst:
                    MoveFirstCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.MoveLast:
                    MoveLastCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.Properties:
                    PropertiesCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.TrackDetails:
                    BrowseTitleCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.Remove:
                    RemoveTracksCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.Rename:
                    RenameFileCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.UpdateFiles:
                    UpdateFilesFromTagsCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.Scripts:
                    // A script entry needs ScriptExecArgs as its Value; an external application
                    // entry needs an ExternalApplication, which is started with the selected
                    // files.
                    if (args.Value is ScriptExecArgs script) ExecScriptCommand.Execute(script);
                    break;
                case CustomContextMenuItemAction.ExternalApplications:
                    if (args.Value is ExternalApplication app) GeneralAppHelpers.StartApplicationHook(app, SelectedFileList);
                    break;
                case CustomContextMenuItemAction.TaggingTools:
                    // The tagging tool is awaited, so AutoTrack's async command finishes inside
                    // this handler.
                    if (args.Value is TaggingToolsActions tool) await ExecuteTaggingTool(tool);
                    break;
                case CustomContextMenuItemAction.CustomizeContextMenu:
                    ContextMenuBuilderUserControl.ShowContextMenuBuilderDialog(ContextMenuTypes.Tracklist);
                    break;
            }
        }

        private async Task ExecuteTaggingTool(TaggingToolsActions tool)
        {
            switch (tool)
            {
                case TaggingToolsActions.ExtractTitleRemix: ExtractTitleRemixCommand.Execute(null); break;
                case TaggingToolsActions.ExtractTitleSubtitle: ExtractTitleSubtitleCommand.Execute(null); break;
                case TaggingToolsActions.ExtractTitleRemixSubtitle: ExtractTitleRemixSubtitleCommand.Execute(null); break;
                case TaggingToolsActions.ExtractArtistDashTitle: ExtractArtistDashTitleCommand.Execute(null); break;
                case TaggingToolsActions.ExtractArtistSlashTitle: ExtractArtistSlashTitleCommand.Execute(null); break;
                case TaggingToolsActions.ExtractTitleDashArtist: ExtractTitleDashArtistCommand.Execute(null); break;
                case TaggingToolsActions.ExtractTitleSlashArtist: ExtractTitleSlashArtistCommand.Execute(null); break;
                case TaggingToolsActions.ExtractCustom: ExtractCustomCommand.Execute(null); break;
                case TaggingToolsActions.ExtractMultipleArtists: ExtractMultipleArtistsCommand.Execute(null); break;
                case TaggingToolsActions.SwitchWithArtist: SwitchWithArtistCommand.Execute(null); break;
                case TaggingToolsActions.SwitchWithTitle: SwitchWithTitleCommand.Execute(null); break;
                case TaggingToolsActions.SwitchWithAlbum: SwitchWithAlbumCommand.Execute(null); break;
                case TaggingToolsActions.SwitchWithRemix: SwitchWithRemixCommand.Execute(null); break;
                case TaggingToolsActions.SwitchWithSubtitle: SwitchWithSubtitleCommand.Execute(null); break;
                case TaggingToolsActions.Apply: ApplyToColumnCommand.Execute(null); break;
                case TaggingToolsActions.ApplyDown: ApplyDownCommand.Execute(null); break;
                case TaggingToolsActions.Replace: ReplaceCommand.Execute(null); break;
                // AutoTrack is the only async command here and is awaited; the others run through
                // Execute.
                case TaggingToolsActions.AutoTrack: await AutoTrackCommand.ExecuteAsync(); break;
                case TaggingToolsActions.Capitalize: CapitalizeCommand.Execute(null); break;
                case TaggingToolsActions.FilenameToTag: FilenameToTagCommand.Execute(null); break;
                case TaggingToolsActions.DownloadAlbum: TagDownloaderCommand.Execute(null); break;
                case TaggingToolsActions.DownloadTrackInfo: DownloadTrackinfoCommand.Execute(null); break;
            }
        }

        #endregion

        #region Insights

        private void InitInsightsCommands()
        {
            // Each command built here reads SpotlightTrack when it runs, not when it is built, so
            // it follows later spotlight changes.
            PlaySpotlightTrackCommand = new RelayCommand(_ =>
            {
                if (SpotlightTrack != null) PlayQueueBusiness.EnqueueAndPlay(new List<HeliumTrack> { SpotlightTrack });
            });
            RandomizeSpotlightCommand = new RelayCommand(_ => PickRandomSpotlight());
            NavigateWithFilterCommand = new RelayCommand(o =>
            {
                // The parameter is an enum name as a string; a name that TrackInsightsFilter
                // doesn't have is ignored. The event carries this view model as its source.
                if (o is not string filterName || !Enum.TryParse<TrackInsightsFilter>(filterName, out var filter)) return;
                EventAggregator.Publish(new TrackInsightsFilterEvent { Filter = filter, SourceVm = this });
            });
            // The reload is started without awaiting.
            ShuffleRediscoverCommand = new RelayCommand(_ => _ = LoadRediscoverTracksAsync());
            NavigateToAlbumCommand = new RelayCommand(o =>
            {
                if (o is int albumId) GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(albumId, true);
            });
            NavigateToGenreCommand = new RelayCommand(async o =>
            {
                // The "Other" bar sums the genres past the top ten in BuildGenreChartData and is
                // not a genre of its own, so it opens nothing.
                if (o is string genre && genre != "Other") await GeneralAppHelpers.GetMainWindow.ShowGenresView(genre, true);
            });
            NavigateToSpotlightAlbumCommand = new RelayCommand(_ =>
            {
                if (SpotlightTrack != null) GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(SpotlightTrack.AlbumId, true);
            });
            NavigateToSpotlightYearCommand = new RelayCommand(async _ =>
            {
                if (SpotlightTrack == null || SpotlightTrack.ReleaseYear <= 0) return;
                await GeneralAppHelpers.GetMainWindow.ShowYearsView(SpotlightTrack.ReleaseYear, true);
            });
            BrowseInsightArtistCommand = new RelayCommand(o =>
            {
                if (o is int artistId && artistId > 0) GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artistId, true);
            });
        }

        private void BuildDecadeChartData()
        {
            // Tracks without a release year are left out. Integer division gives the decade: 1987
            // / 10 * 10 = 1980, shown as "1980s". Ordering is by the label text, which for
            // four-digit years matches numeric order.
            var grouped = _insightsTracks
                .Where(t => t.ReleaseYear > 0)
                .GroupBy(t => t.ReleaseYear / 10 * 10)
                .Select(g => new GenreAlbumCount { Genre = $"{g.Key}s", Count = g.Count() })
                .OrderBy(d => d.Genre)
                .ToList();
            SetBarWidths(grouped);
            // The collection is assigned through the UI-thread helper, as the genre chart's is.
            GeneralAppHelpers.InvokeOnUiThread(() => TracksByDecade = new ObservableCollection<GenreAlbumCount>(grouped));
        }

        /// <summary>The ten most frequent genres and "Other" for the rest.</summary>
        private void BuildGenreChartData()
        {
            // A track with several genres counts once per genre, so the bars can add up to more
            // than the track count; empty genre names are skipped.
            var counts = _insightsTracks
                .SelectMany(t => t.Genres ?? new List<string>())
                .Where(g => !string.IsNullOrEmpty(g))
                .GroupBy(g => g)
                .Select(g => new GenreAlbumCount { Genre = g.Key, Count = g.Count() })
                .OrderByDescending(g => g.Count)
                .ToList();
            // Example: with 14 genres, the ten largest become bars and the other four are summed
            // into one "Other" bar; with ten or fewer there is no "Other".
            var all = counts.Take(10).ToList();
            var otherCount = counts.Skip(10).Sum(g => g.Count);
            if (otherCount > 0) all.Add(new GenreAlbumCount { Genre = "Other", Count = otherCount });
            SetBarWidths(all);
            GeneralAppHelpers.InvokeOnUiThread(() => TracksByGenre = new ObservableCollection<GenreAlbumCount>(all));
        }

        /// <summary>Bars of the tracks the list shows: by rating, by length and by release type.</summary>
        private void BuildCurrentViewCharts(List<HeliumTrack> tracks)
        {
            tracks ??= new List<HeliumTrack>();
            CurrentViewTrackCount = tracks.Count;

            // Rating groups run from highest to lowest. 0 shows as "-" and other values as that
            // many star characters, capped at five, so 3 gives three stars and any value from 5 up
            // gives five.
            var byRating = tracks.GroupBy(t => t.Rating).OrderByDescending(g => g.Key)
                .Select(g => new TrackBarItem { Label = g.Key == 0 ? "-" : new string('\u2605', Math.Min(g.Key, 5)), Count = g.Count() })
                .ToList();
            // Length groups are in bucket order, shortest first; release types are ordered by
            // count, largest first, and labelled with the enum's name.
            var byLength = tracks.GroupBy(t => LengthBucket(t.Songlength)).OrderBy(g => g.Key)
                .Select(g => new TrackBarItem { Label = LengthLabel(g.Key), Count = g.Count() })
                .ToList();
            var byReleaseType = tracks.GroupBy(t => t.ReleaseType).OrderByDescending(g => g.Count())
                .Select(g => new TrackBarItem { Label = g.Key.ToString(), Count = g.Count() })
                .ToList();
            SetBarWidths(byRating);
            SetBarWidths(byLength);
            SetBarWidths(byReleaseType);

            // Assigned directly, unlike the decade and genre charts, which go through
            // InvokeOnUiThread.
            ByRating = new ObservableCollection<TrackBarItem>(byRating);
            ByLength = new ObservableCollection<TrackBarItem>(byLength);
            ByReleaseType = new ObservableCollection<TrackBarItem>(byReleaseType);
        }

        /// <summary>Lengths in seconds, grouped by whole minutes up to ten and "10+" above.</summary>
        private static int LengthBucket(int seconds) => Math.Min(seconds / 60, 10);

        /// <summary>
        /// Example: 185 seconds falls in bucket 3, labelled "3-4 min"; 700 seconds gives 11, capped
        /// to 10 and labelled "10+ min".
        /// </summary>
        private static string LengthLabel(int bucket) => bucket >= 10 ? "10+ min" : $"{bucket}-{bucket + 1} min";

        /// <summary>Each bar against the largest, the largest at 0.9 (as the album insights do).</summary>
        private static void SetBarWidths<T>(List<T> items) where T : IInsightsBarItem
        {
            // An empty list is left alone, which also keeps Max from throwing on a sequence with
            // no items.
            if (items.Count == 0) return;
            var max = items.Max(i => i.Count);
            foreach (var item in items)
            {
                // Example: counts 10, 5 and 0 give widths 0.9, 0.45 and 0; if every count is 0,
                // all widths are 0 and no division happens.
                item.BarWidth = max > 0 ? (double)item.Count / max * 0.9 : 0;
            }
        }

        private static string FormatHours(double hours)
        {
            // Example: 1234.5 hours gives "1.2k", 12.34 gives "12.3" and 5 gives "5", since the
            // format drops a zero decimal.
            return hours >= 1000 ? $"{hours / 1000:0.#}k" : $"{hours:0.#}";
        }

        #endregion
    }
}
