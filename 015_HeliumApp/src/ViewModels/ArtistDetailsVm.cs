/*
 * Backs the artist details page: RefreshAsync splits the artist's albums into discography and
 * appearance lists and wraps each in a grouped, sorted collection view, while
 * LoadArtistInsightsAsync builds relation and credit groups from the artist-view business and the
 * artist cache for the insights diagram. The album commands find their targets through
 * AlbumsFromParameter, so an album id, an album or the current selection all work. The menu
 * handler routes actions to those commands or to the shared album-menu helper. Results reach the
 * page through its Action properties and the rest of the app through the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Dal.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Features.SelectVolume;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.Business.Interfaces;
using Helium.Models;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels;

/// <summary>
/// The artist details page: the artist (artist cache), its discography (albums whose album artist it is) and
/// appearances (its other albums) from the album-view business, its tracks, biography and relations (artist-view
/// business), the relation groups of the insights and relations diagram, and the album commands of its lists.
/// </summary>
public class ArtistDetailsVm : ViewModelBase
{
    private readonly ISelectionPropagator _selectionPropagator;
    /// <summary>
    /// Supplies the file dialogs of the album and artist picture commands; both commands check it
    /// for null and do nothing without it.
    /// </summary>
    private readonly ISelectFile _selectFile;
    private HeliumArtist _artist;
    private HeliumAlbum _selectedAlbum;
    /// <summary>
    /// The discography list; RefreshAsync replaces the instance rather than filling it, so bindings
    /// follow the Albums property notification, and HasAlbums reads this field directly.
    /// </summary>
    private ObservableCollection<HeliumAlbum> _albums = new ObservableCollection<HeliumAlbum>();
    private ObservableCollection<HeliumAlbum> _apperances = new ObservableCollection<HeliumAlbum>();
    private ObservableCollection<HeliumTrack> _allTracksFromArtist = new ObservableCollection<HeliumTrack>();
    private HeliumArtistRelations _artistRelations = new HeliumArtistRelations();
    private string _biography = string.Empty;
    private bool _hasBiography;
    private bool _isArtistDownloading;
    private bool _hasBackgroundImage;
    private bool _isWideLayout;

    /// <summary>
    /// Services come from the service locator rather than the parameters, and every command is
    /// created once here, so the command properties never change and the menu dictionaries and key
    /// bindings always get the same instances.
    /// </summary>
    public ArtistDetailsVm(ISelectionPropagator selectionPropagator, ISelectFile selectFile)
    {
        _selectionPropagator = selectionPropagator;
        _selectFile = selectFile;
        ArtistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
        AlbumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
        TrackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
        EventAggregator = ServiceLocator.Instance.EventAggregator;

        EnqueueNextCommand = new RelayCommand(o =>
        {
            // TracksFromParameter turns an album id, an album or the selection into the tracks of
            // those albums; the play queue is told to refresh only after they are queued.
            ServiceLocator.Instance.PlayQueueBusiness.EnqueueNext(TracksFromParameter(o));
            EventAggregator.Publish(new RefreshPlayqueueEvent());
        });
        EnqueueLastCommand = new RelayCommand(o =>
        {
            ServiceLocator.Instance.PlayQueueBusiness.EnqueueLast(TracksFromParameter(o));
            EventAggregator.Publish(new RefreshPlayqueueEvent());
        });
        AddToPlaylistCommand = new RelayCommand(ExecuteAddToPlaylist);
        // The second delegate is the can-execute check: the tag editor is offered only when the
        // edit-tags tool may start, while RenameAlbumCommand runs the same method without that
        // check.
        TagEditorCommand = new RelayCommand(ExecuteTagEditor, () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false));
        RenameAlbumCommand = new RelayCommand(ExecuteTagEditor);
        ChangePictureCommand = new RelayCommand(ExecuteChangeAlbumPicture);
        ClearPictureCommand = new RelayCommand(o =>
        {
            // Clearing stores an empty picture path for each album; SaveAlbumPicture already
            // redraws and raises AlbumPictureChangedEvent, so every cleared album raises both that
            // event and AlbumPictureClearedEvent.
            foreach (var album in AlbumsFromParameter(o))
            {
                SaveAlbumPicture(album, string.Empty);
                EventAggregator.Publish(new AlbumPictureClearedEvent { AlbumId = album.AlbumId });
            }
        });
        ViewOriginalCommand = new RelayCommand(ExecuteViewOriginal);
        // The picture manager gets all target albums in one call, e.g. three ticked albums in
        // multi-select mode are passed together.
        DownloadAlbumPictureCommand = new RelayCommand(o => Features.NewAlbumPictureManager.NewAlbumPictureManager.ShowAlbumPictureManagerAsync(AlbumsFromParameter(o)));
        SaveAlbumPictureToTagsCommand = new RelayCommand(o => SaveAlbumPictureToTagsWindow.SaveAlbumPictureToTagsMultiple(AlbumsFromParameter(o)));
        LoadAlbumPictureFromTagsCommand = new RelayCommand(ExecuteLoadAlbumPictureFromTags);
        // Passes no value and the single album id from AlbumIdFromParameter; with no id and no
        // selected album that id is 0.
        ExploreFolderCommand = new RelayCommand(async o =>
            await GeneralAppHelpers.HandleAlbumMenuByAction(CustomContextMenuItemAction.BrowseFolderInWindowsExplorer, null, AlbumIdFromParameter(o)));
        BrowseFolderInMeCommand = new RelayCommand(async o =>
        {
            // Only the first target album is browsed, even when several are selected.
            var album = AlbumsFromParameter(o).FirstOrDefault();
            if (album != null) await GeneralAppHelpers.BrowseFolderInMusicExplorer(album);
        });
        // Like the tag editor, delete is gated by a can-execute check, here on the
        // move-rename-delete tool.
        DeleteCommand = new RelayCommand(ExecuteDelete, () => GeneralAppHelpers.CanStartTool(AccessToolTypes.MoveRenameDelete, false));
        EditReviewCommand = new RelayCommand(ExecuteEditReview);
        ToggleMultiselectCommand = new RelayCommand(ExecuteToggleMultiselect);
        // Select all and select none touch only the list currently shown (ActiveAlbums), while
        // SelectedAlbums gathers ticked albums from both lists.
        SelectAllCommand = new RelayCommand(_ => { foreach (var album in ActiveAlbums) album.IsSelected = true; });
        SelectNoneCommand = new RelayCommand(_ => { foreach (var album in ActiveAlbums) album.IsSelected = false; });
        AssignAlbumToVolumeCommand = new RelayCommand(ExecuteAssignToVolume);
        // Clears the volume assignments of every track of the target albums.
        ResetAlbumVolumeCommand = new RelayCommand(async o => await TrackViewBusiness.ClearVolumeForTracksAsync(TracksFromParameter(o)));
        FileSyncCommand = new RelayCommand(o => Features.DeviceSync.DeviceSyncWindow.ShowFileSync(AlbumsFromParameter(o)));
        // The rating always targets SelectedAlbum, or 0 when none is selected; the command
        // parameter is passed on as the rating value, not as an album.
        SetAlbumRatingCommand = new RelayCommand(async o =>
            await GeneralAppHelpers.HandleAlbumMenuByAction(CustomContextMenuItemAction.SetRating, o, SelectedAlbum?.AlbumId ?? 0));
        SetReleaseTypeCommand = new RelayCommand(ExecuteSetReleaseType);
        ExecScriptCommand = new RelayCommand(o =>
        {
            // Parameters other than ScriptExecArgs are ignored.
            if (o is ScriptExecArgs script) Features.Scripting.ScriptProgressWindow.ExecScript(script.Filename);
        });
        ContextMenuHandlerCommand = new RelayCommand(ExecuteContextMenuHandler);
        ChangeArtistPictureCommand = new RelayCommand(ExecuteChangeArtistPicture);
        DownloadArtistPictureCommand = new RelayCommand(ExecuteDownloadArtistPicture);
        ConfigureBgCommand = new RelayCommand(ExecuteConfigureBackground);
    }

    #region Services

    public IArtistViewBusiness ArtistViewBusiness { get; }
    public IAlbumViewBusiness AlbumViewBusiness { get; }
    public ITrackViewBusiness TrackViewBusiness { get; }
    public IEventAggregator EventAggregator { get; }

    #endregion

    #region Actions the page hooks

    /// <summary>Raised when the background picture must be drawn again.</summary>
    public Action UpdateBackgroundPictureAction { get; set; }

    /// <summary>Raised when the album lists must redraw their items.</summary>
    public Action RedrawParentAction { get; set; }

    /// <summary>Raised with the artist's picture after it changed.</summary>
    public Action<string> UpdateImageSourceAction { get; set; }

    /// <summary>The page's way to change the artist picture (the change-picture key).</summary>
    public Action ChangeSelectedPictureAction { get; set; }

    /// <summary>The page's way to download the artist picture (the download-picture key).</summary>
    public Action DownloadSelectedPictureAction { get; set; }

    /// <summary>
    /// Stored by the relations diagram tab while the relation groups load; LoadArtistInsightsAsync takes it and
    /// runs it once the groups are there.
    /// </summary>
    public Action DiagramReadyCallback { get; set; }

    #endregion

    #region Properties

    /// <summary>The discography and appearances lists of the page.</summary>
    public AlbumThumbsUserControl DiscographyControl { get; set; }
    public AlbumThumbsUserControl ApperancesControl { get; set; }

    public HeliumArtist Artist
    {
        get => _artist;
        set
        {
            _artist = value;
            OnPropertyChanged(() => Artist);
        }
    }

    /// <summary>Which album list the page shows; the album menu and selection follow it.</summary>
    public ArtistDetailViewMode ArtistDetailViewMode { get; set; }

    public HeliumAlbum SelectedAlbum
    {
        get => _selectedAlbum;
        set
        {
            _selectedAlbum = value;
            OnPropertyChanged(() => SelectedAlbum);
        }
    }

    /// <summary>The albums whose album artist is the artist.</summary>
    public ObservableCollection<HeliumAlbum> Albums
    {
        get => _albums;
        private set
        {
            // Setting a new collection notifies Albums only; HasAlbums and the grouped view are
            // notified by RefreshAsync.
            _albums = value;
            OnPropertyChanged(() => Albums);
        }
    }

    /// <summary>The other albums the artist has tracks on.</summary>
    public ObservableCollection<HeliumAlbum> Apperances
    {
        get => _apperances;
        private set
        {
            _apperances = value;
            OnPropertyChanged(() => Apperances);
        }
    }

    /// <summary>Albums, grouped by the artist sub-group of the settings.</summary>
    public ICollectionView AlbumsCollection { get; private set; }

    /// <summary>Apperances, grouped by the artist sub-group of the settings.</summary>
    public ICollectionView AppearancesCollection { get; private set; }

    public ObservableCollection<HeliumTrack> AllTracksFromArtist
    {
        get => _allTracksFromArtist;
        set
        {
            // A null value becomes an empty collection, so HasAllTracks never reads null;
            // HasAllTracks is raised here because it depends on this field.
            _allTracksFromArtist = value ?? new ObservableCollection<HeliumTrack>();
            OnPropertyChanged(() => AllTracksFromArtist);
            OnPropertyChanged(() => HasAllTracks);
        }
    }

    /// <summary>
    /// Computed from the fields on each read with no notification of their own, so whoever replaces
    /// a list must raise them, as RefreshAsync does.
    /// </summary>
    public bool HasAlbums => _albums.Count > 0;
    public bool HasAppearances => _apperances.Count > 0;
    public bool HasAllTracks => _allTracksFromArtist.Count > 0;

    /// <summary>The genres of the artist's albums.</summary>
    public List<string> GenresForArtist { get; private set; } = new List<string>();

    public HeliumArtistRelations ArtistRelations
    {
        get => _artistRelations;
        set
        {
            // Null is replaced by an empty relations object, so the property never returns null to
            // bindings.
            _artistRelations = value ?? new HeliumArtistRelations();
            OnPropertyChanged(() => ArtistRelations);
        }
    }

    public string Biography
    {
        get => _biography;
        set
        {
            _biography = value;
            OnPropertyChanged(() => Biography);
        }
    }

    /// <summary>The biography read when the artist was selected; the insights tab shows it.</summary>
    public string CachedBio { get; set; }

    public bool HasBiography
    {
        get => _hasBiography;
        set
        {
            _hasBiography = value;
            OnPropertyChanged(() => HasBiography);
        }
    }

    /// <summary>True while an artist-information download runs; a second one is not started.</summary>
    public bool IsArtistDownloading
    {
        get => _isArtistDownloading;
        set
        {
            _isArtistDownloading = value;
            OnPropertyChanged(() => IsArtistDownloading);
        }
    }

    public bool HasBackgroundImage
    {
        get => _hasBackgroundImage;
        set
        {
            _hasBackgroundImage = value;
            OnPropertyChanged(() => HasBackgroundImage);
        }
    }

    /// <summary>The width of the album area, kept as the page resizes.</summary>
    public double ActiveWidth { get; set; }

    /// <summary>True when the insights tab is wide enough for its wide layout.</summary>
    public bool IsWideLayout
    {
        get => _isWideLayout;
        set
        {
            _isWideLayout = value;
            OnPropertyChanged(() => IsWideLayout);
        }
    }

    /// <summary>The relation groups of the artist (relations, then credits), for the diagram and side panel.</summary>
    public ObservableCollection<ArtistRelationGroup> RelationGroups { get; private set; } = new ObservableCollection<ArtistRelationGroup>();

    /// <summary>True after the relation groups were reset, until the diagram shows the new ones.</summary>
    public bool DiagramNeedsRebuild { get; set; }

    /// <summary>
    /// Guards LoadArtistInsightsAsync against a second concurrent load; it is set and cleared only
    /// there.
    /// </summary>
    public bool InsightsLoadInProgress { get; private set; }

    /// <summary>The albums of the list shown.</summary>
    private IEnumerable<HeliumAlbum> ActiveAlbums =>
        ArtistDetailViewMode == ArtistDetailViewMode.Appearances ? _apperances : _albums;

    /// <summary>The albums the commands act on: the checked ones in multi-select mode, else the selected one.</summary>
    public List<HeliumAlbum> SelectedAlbums
    {
        get
        {
            // Multi-select with nothing ticked falls back to the single selected album: two ticked
            // albums give those two, none ticked gives the selected one, or an empty list when
            // nothing is selected.
            if (HeliumGlobal.Instance.MultiSelectAlbums)
            {
                // Ticked albums are gathered from both lists whichever one is shown, discography
                // first.
                var ticked = _albums.Concat(_apperances).Where(x => x.IsSelected).ToList();
                if (ticked.Count > 0) return ticked;
            }
            return _selectedAlbum != null ? new List<HeliumAlbum> { _selectedAlbum } : new List<HeliumAlbum>();
        }
    }

    /// <summary>
    /// Built anew on each read, so every access queries the tracks of every selected album again.
    /// </summary>
    public IEnumerable<INeonTrack> SelectedNeonTracks => SelectedAlbums.SelectMany(x => AlbumViewBusiness.GetTracksForAlbum(x.AlbumId)).ToList();

    #endregion

    #region Commands

    public RelayCommand EnqueueNextCommand { get; }
    public RelayCommand EnqueueLastCommand { get; }
    public RelayCommand AddToPlaylistCommand { get; }
    public RelayCommand TagEditorCommand { get; }
    public RelayCommand RenameAlbumCommand { get; }
    public RelayCommand ChangePictureCommand { get; }
    public RelayCommand DownloadAlbumPictureCommand { get; }
    public RelayCommand ClearPictureCommand { get; }
    public RelayCommand ViewOriginalCommand { get; }
    public RelayCommand SaveAlbumPictureToTagsCommand { get; }
    public RelayCommand LoadAlbumPictureFromTagsCommand { get; }
    public RelayCommand ExploreFolderCommand { get; }
    public RelayCommand BrowseFolderInMeCommand { get; }
    public RelayCommand DeleteCommand { get; }
    public RelayCommand EditReviewCommand { get; }
    public RelayCommand ToggleMultiselectCommand { get; }
    public RelayCommand SelectAllCommand { get; }
    public RelayCommand SelectNoneCommand { get; }
    public RelayCommand AssignAlbumToVolumeCommand { get; }
    public RelayCommand ResetAlbumVolumeCommand { get; }
    public RelayCommand FileSyncCommand { get; }
    public RelayCommand SetAlbumRatingCommand { get; }
    public RelayCommand SetReleaseTypeCommand { get; }
    public RelayCommand ExecScriptCommand { get; }
    public RelayCommand ContextMenuHandlerCommand { get; }
    public RelayCommand ChangeArtistPictureCommand { get; }
    public RelayCommand DownloadArtistPictureCommand { get; }
    public RelayCommand ConfigureBgCommand { get; }

    #endregion

    #region Loading

    /// <summary>
    /// Loads the artist's albums: those whose album artist it is become the discography, the others the
    /// appearances; both grouped by the artist sub-group of the settings.
    /// </summary>
    public async Task RefreshAsync(HeliumArtist artist)
    {
        // A null artist leaves the page as it was.
        if (artist == null) return;
        // Set before the albums load, so during the await Artist already names the new artist
        // while Albums and Apperances still hold the previous one's albums.
        Artist = artist;

        // The synchronous query runs on the thread pool; the await returns to the calling context
        // before the observable collections are replaced.
        var albums = await Task.Run(() => AlbumViewBusiness.GetAlbumsFromArtistSync(artist));
        // Keyed by whether the album artist equals the artist name, ignoring case under the
        // current culture: "the beatles" on an album of "The Beatles" counts as own, while a null
        // or different album artist makes it an appearance. A lookup yields an empty sequence for
        // a missing key, so isOwn[true] works when there are no own albums.
        var isOwn = albums.ToLookup(x => string.Equals(x.AlbumArtist, artist.ArtistName, StringComparison.CurrentCultureIgnoreCase));
        // Pre-sorted by year, then by name; the grouped view adds its own sort on top.
        Albums = new ObservableCollection<HeliumAlbum>(isOwn[true].OrderBy(x => x.ReleaseYear).ThenBy(x => x.AlbumName));
        Apperances = new ObservableCollection<HeliumAlbum>(isOwn[false].OrderBy(x => x.ReleaseYear).ThenBy(x => x.AlbumName));
        AlbumsCollection = GroupedView(Albums);
        AppearancesCollection = GroupedView(Apperances);

        // A genre field may hold several genres split by ';': "Rock; Pop" and "rock" give Rock and
        // Pop, since entries are trimmed, empty ones dropped and duplicates merged ignoring case,
        // the first spelling kept.
        GenresForArtist = albums.Where(x => !string.IsNullOrEmpty(x.AlbumGenre))
            .SelectMany(x => x.AlbumGenre.Split(';')).Select(x => x.Trim()).Where(x => x.Length > 0)
            .Distinct(StringComparer.OrdinalIgnoreCase).ToList();

        // The collection views and the computed flags have no setter notifications, so they are
        // raised here once every list is in place.
        OnPropertyChanged(() => AlbumsCollection);
        OnPropertyChanged(() => AppearancesCollection);
        OnPropertyChanged(() => HasAlbums);
        OnPropertyChanged(() => HasAppearances);
        OnPropertyChanged(() => GenresForArtist);
        // The page redraws its album lists last, after everything above is set.
        RedrawParentAction?.Invoke();
    }

    private static ICollectionView GroupedView(ObservableCollection<HeliumAlbum> albums)
    {
        // Each call builds a new view from the current sub-group settings, so a change of those
        // settings takes effect on the next RefreshAsync.
        var view = new ListCollectionView(albums);
        var groupProperty = HeliumGlobal.Instance.ArtistSubGroup switch
        {
            ArtistSubGroup.ReleaseYear => nameof(HeliumAlbum.ReleaseYear),
            ArtistSubGroup.Genre => nameof(HeliumAlbum.AlbumGenre),
            ArtistSubGroup.Publisher => nameof(HeliumAlbum.AlbumLabel),
            ArtistSubGroup.PartOfSeries => nameof(HeliumAlbum.PartOfSeries),
            // The other sub-groups are track fields an album does not hold: its release type groups it.
            _ => nameof(HeliumAlbum.ReleaseTypeString)
        };
        view.GroupDescriptions.Add(new PropertyGroupDescription(groupProperty));
        // Sorting by the group property first keeps the groups in order, ascending or descending
        // as the settings say; release year then orders the albums inside each group.
        view.SortDescriptions.Add(new SortDescription(groupProperty,
            HeliumGlobal.Instance.ArtistSubGroupingDescending ? ListSortDirection.Descending : ListSortDirection.Ascending));
        view.SortDescriptions.Add(new SortDescription(nameof(HeliumAlbum.ReleaseYear), ListSortDirection.Ascending));
        return view;
    }

    /// <summary>Forgets the relation groups, so the next load builds them again and the diagram is redrawn.</summary>
    public void ResetInsightsState()
    {
        // Clears the existing collection in place, so bindings to it see it empty at once; the
        // next load replaces it with a new instance.
        RelationGroups.Clear();
        DiagramNeedsRebuild = true;
    }

    /// <summary>
    /// Builds the artist's relation groups (and, with the artist-credits feature, its credit groups), runs the
    /// diagram's waiting callback and publishes ArtistInsightsLoadedEvent. A load for an artist the page left
    /// meanwhile is dropped.
    /// </summary>
    public async Task LoadArtistInsightsAsync(int artistId, bool forceRebuild = false)
    {
        // A load already running makes this call return at once unless forceRebuild is set, which
        // starts a second load beside it; the flag is cleared in finally however a load ends.
        if (InsightsLoadInProgress && !forceRebuild) return;
        InsightsLoadInProgress = true;
        try
        {
            var artistCache = ServiceLocator.Instance.ArtistCache;
            var groups = await BuildRelationGroupsAsync(artistId, artistCache);
            // Credit groups are appended after the relation groups, so relation types come first
            // in the list.
            if (ActiveFeatures.FeatureTogglerValues.ArtistCreditsEnabled)
                groups.AddRange(await BuildCreditGroupsAsync(artistId, artistCache));
            // If the page moved to another artist during the awaits, the results are dropped:
            // RelationGroups, the waiting callback and the event are left untouched.
            if (Artist?.ArtistId != artistId) return;

            // A new collection replaces the old one instead of refilling it, so listeners get a
            // single property change.
            RelationGroups = new ObservableCollection<ArtistRelationGroup>(groups);
            OnPropertyChanged(() => RelationGroups);

            // The callback is taken and cleared before it runs, so it fires once even if another
            // load ends later; it runs through InvokeOnUiThread.
            var callback = DiagramReadyCallback;
            DiagramReadyCallback = null;
            if (callback != null) GeneralAppHelpers.InvokeOnUiThread(callback);

            await EventAggregator.PublishAsync(new ArtistInsightsLoadedEvent { ArtistId = artistId, ForceRebuild = forceRebuild });
        }
        finally
        {
            InsightsLoadInProgress = false;
        }
    }

    /// <summary>One group per relation type the artist has, its artists taken from the artist cache.</summary>
    private async Task<List<ArtistRelationGroup>> BuildRelationGroupsAsync(int artistId, IHeliumArtistCache artistCache)
    {
        // A null relations object yields an empty list and so no groups.
        var relations = await ArtistViewBusiness.GetRelationsForArtistAsync(artistId);
        var groups = new List<ArtistRelationGroup>();
        if (relations == null) return groups;

        // The order of this list is the order of the groups; only types whose flag is set are
        // queried.
        var relationTypes = new List<(HeliumRelationTypes relationType, string title, bool present)>
        {
            (HeliumRelationTypes.GroupMembers, "GROUP MEMBERS", relations.HasGroupMembers),
            (HeliumRelationTypes.MemberOf, "MEMBER OF", relations.HasMemberOf),
            (HeliumRelationTypes.Similar, "SIMILAR ARTISTS", relations.HasSimilar),
            (HeliumRelationTypes.Aka, "ALSO KNOWN AS", relations.HasAkas),
            (HeliumRelationTypes.InfluencedBy, "INFLUENCED BY", relations.HasInfluences),
            (HeliumRelationTypes.Followers, "FOLLOWERS", relations.HasFollowers),
            (HeliumRelationTypes.SeeAlso, "SEE ALSO", relations.HasSeeAlso),
            (HeliumRelationTypes.PerformedSongsBy, "PERFORMED SONGS BY", relations.HasPerformedSongs)
        };

        foreach (var (relationType, title, present) in relationTypes.Where(x => x.present))
        {
            // Ids are queried one relation type at a time, each awaited in turn.
            var ids = await ArtistViewBusiness.SimilarIdsAsync(artistId, relationType);
            // Duplicate ids collapse, so an artist appears once per group; a type whose id list is
            // empty adds no group.
            var items = ids.Distinct().Select(id => RelationItem(id, artistCache, relationType, string.Empty)).ToList();
            if (items.Count == 0) continue;
            groups.Add(new ArtistRelationGroup
            {
                RelationType = relationType,
                Title = title,
                Artists = items.OrderBy(i => i.ArtistName, StringComparer.OrdinalIgnoreCase).ToList()
            });
        }
        return groups;
    }

    /// <summary>
    /// The credits around the artist's tracks (from the artist mappings of the cache): the musicians and the
    /// production people credited on its tracks, and the artists on whose tracks it is credited, each with
    /// the roles.
    /// </summary>
    public Task<List<ArtistRelationGroup>> BuildCreditGroupsAsync(int artistId, IHeliumArtistCache artistCache)
    {
        // Each map goes from a credited artist id to the set of its roles.
        var musicians = new Dictionary<int, HashSet<string>>();
        var production = new Dictionary<int, HashSet<string>>();
        var creditedOn = new Dictionary<int, HashSet<string>>();

        // Each value lists the mapping entries of one track; an entry without a function is a
        // performer, one with a function is a credit.
        foreach (var items in artistCache.ArtistDetailMappings.Values)
        {
            // Only the artist's first entry on a track decides its role there: e.g. a track it
            // performs with B as "Guitar" and C as "Producer" puts B in musicians and C in
            // production.
            var own = items.FirstOrDefault(i => i.ArtistId == artistId);
            // Tracks without the artist are skipped. When its own entry has a function, e.g.
            // "Mixing" on a track performed by D, D is recorded in creditedOn with the role
            // "Mixing".
            if (own == null) continue;
            if (string.IsNullOrEmpty(own.Function))
            {
                // The artist performs the track: the people credited with a function on it.
                foreach (var credit in items.Where(i => i.ArtistId != artistId && !string.IsNullOrEmpty(i.Function)))
                {
                    // IsInstrumentRole splits the roles, so "Backing Vocals" becomes a musician
                    // credit and "Mixing" a production one.
                    var target = IsInstrumentRole(credit.Function) ? musicians : production;
                    AddRole(target, credit.ArtistId, credit.Function);
                }
            }
            else
            {
                // The artist is credited on the track: its performers.
                foreach (var performer in items.Where(i => i.ArtistId != artistId && string.IsNullOrEmpty(i.Function)))
                    AddRole(creditedOn, performer.ArtistId, own.Function);
            }
        }

        // Groups come in the order musicians, production, credited on; an empty map adds no group.
        var groups = new List<ArtistRelationGroup>();
        AddCreditGroup(groups, musicians, HeliumRelationTypes.InstrumentCredit, "InsightsCreditedMusicians", artistCache);
        AddCreditGroup(groups, production, HeliumRelationTypes.ProductionCredit, "InsightsCreditedProduction", artistCache);
        AddCreditGroup(groups, creditedOn, HeliumRelationTypes.TrackCredit, "InsightsCreditedOn", artistCache);
        // All work is synchronous; the result is wrapped in a completed task so callers await it
        // like the relation groups.
        return Task.FromResult(groups);
    }

    /// <summary>Roles naming an instrument or voice (guitar, drums, vocals...) are musician credits.</summary>
    private static bool IsInstrumentRole(string role)
    {
        // Matching is by substring, ignoring case: "Bass Guitar" and "Lead Vocals" count,
        // "Producer" does not, and any role merely containing a word counts too, such as "Bassoon"
        // through "bass".
        var instrumentWords = new[] { "guitar", "bass", "drum", "percussion", "keyboard", "piano", "synth", "organ", "vocal", "voice", "violin", "cello", "viola", "saxophone", "trumpet", "trombone", "horn", "flute", "clarinet", "harp", "strings", "instruments" };
        return instrumentWords.Any(w => role.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
    }

    private static void AddRole(Dictionary<int, HashSet<string>> target, int artistId, string role)
    {
        // Roles merge ignoring case, so "guitar" and "Guitar" for the same artist are kept once,
        // the first spelling winning.
        if (!target.TryGetValue(artistId, out var roles))
            target[artistId] = roles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        roles.Add(role);
    }

    private static void AddCreditGroup(List<ArtistRelationGroup> groups, Dictionary<int, HashSet<string>> credits,
        HeliumRelationTypes relationType, string titleKey, IHeliumArtistCache artistCache)
    {
        // An empty map adds no group, so a missing credit kind leaves no empty heading.
        if (credits.Count == 0) return;
        // The title is looked up as a translation key; each artist's roles are sorted and joined,
        // e.g. Piano and Bass become "Bass, Piano", and the artists are ordered by name ignoring
        // case.
        groups.Add(new ArtistRelationGroup
        {
            RelationType = relationType,
            Title = TranslationHelper.GetString(titleKey),
            Artists = credits.Select(x => RelationItem(x.Key, artistCache, relationType, string.Join(", ", x.Value.OrderBy(r => r))))
                .OrderBy(i => i.ArtistName, StringComparer.OrdinalIgnoreCase).ToList()
        });
    }

    /// <summary>An artist of a group; an id the cache lacks is shown as "Unknown (id)", not in the library.</summary>
    private static ArtistRelationItem RelationItem(int id, IHeliumArtistCache artistCache, HeliumRelationTypes relationType, string roles)
    {
        // Exists is checked before GetById, so an unknown id gives null and the fallbacks below,
        // e.g. id 42 shows as "Unknown (42)" with zero tracks.
        var related = artistCache.Exists(id) ? artistCache.GetById(id) : null;
        // A cached artist with no items keeps its name but counts as not in the library; one with
        // 12 items reads "12 tracks".
        var isInLibrary = related != null && related.TotalItems > 0;
        return new ArtistRelationItem
        {
            ArtistId = id,
            ArtistName = related?.ArtistName ?? $"Unknown ({id})",
            Artist = related,
            IsInLibrary = isInLibrary,
            TrackCount = related?.TotalItems ?? 0,
            ArtistPicturePath = related?.ArtistPicturePath ?? string.Empty,
            Country = related?.Country ?? string.Empty,
            StatusText = isInLibrary ? $"{related.TotalItems} tracks" : "Not in library",
            RelationType = relationType,
            Roles = roles
        };
    }

    /// <summary>The files of the selected albums, else of every album of the list shown.</summary>
    public Task<IMFileList> SelectedFilesAsync()
    {
        // The whole lookup runs on the thread pool, and the task completes with the finished list.
        return Task.Run(() =>
        {
            var albums = SelectedAlbums;
            // An empty selection falls back to every album of the list currently shown, not of
            // both lists.
            if (albums.Count == 0) albums = ActiveAlbums.ToList();
            var fileList = new IMFileList();
            foreach (var track in albums.SelectMany(x => AlbumViewBusiness.GetTracksForAlbum(x.AlbumId)))
                fileList.AddItem(track.FullFilename, track.DetailId);
            return fileList;
        });
    }

    public void BindShortcuts(UIElement element)
    {
        // Maps the page keys to the commands; the two picture keys get new wrapper commands that
        // call the page's actions when they are set and do nothing otherwise.
        KeyMapper.MapCommandToKeys(element, new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            { AvailableKeyCommands.QueueNext, EnqueueNextCommand },
            { AvailableKeyCommands.QueueLast, EnqueueLastCommand },
            { AvailableKeyCommands.AddToPlaylist, AddToPlaylistCommand },
            { AvailableKeyCommands.TagEditor, TagEditorCommand },
            // The picture keys act on the artist's picture, through the page's actions.
            { AvailableKeyCommands.ChangePicture, new RelayCommand(_ => ChangeSelectedPictureAction?.Invoke()) },
            { AvailableKeyCommands.DownloadPicture, new RelayCommand(_ => DownloadSelectedPictureAction?.Invoke()) },
            { AvailableKeyCommands.ExploreInWindowsExplorer, ExploreFolderCommand }
        });
    }

    #endregion

    #region Command helpers

    /// <summary>
    /// A positive int parameter wins; anything else, 0 included, falls back to the selected album's
    /// id, and to 0 when none is selected.
    /// </summary>
    private int AlbumIdFromParameter(object o) => o is int id && id > 0 ? id : SelectedAlbum?.AlbumId ?? 0;

    /// <summary>The album of an id parameter, else the selected albums.</summary>
    private List<HeliumAlbum> AlbumsFromParameter(object o)
    {
        // A positive id resolves through the album cache alone: an id missing there gives an empty
        // list and does not fall back to the selection.
        if (o is int id && id > 0)
        {
            var album = AlbumViewBusiness.AlbumFromCache(id);
            return album != null ? new List<HeliumAlbum> { album } : new List<HeliumAlbum>();
        }
        if (o is HeliumAlbum heliumAlbum) return new List<HeliumAlbum> { heliumAlbum };
        // Any other parameter, null included, targets SelectedAlbums.
        return SelectedAlbums;
    }

    /// <summary>
    /// Tracks are listed album by album, in the order AlbumsFromParameter returns the albums.
    /// </summary>
    private List<HeliumTrack> TracksFromParameter(object o) =>
        AlbumsFromParameter(o).SelectMany(x => AlbumViewBusiness.GetTracksForAlbum(x.AlbumId)).ToList();

    /// <summary>
    /// The album menu: the actions this page has a command for run it on the album under the menu; the others
    /// (rating, release type, browsing, collections, paste...) go to the shared album-menu handler.
    /// </summary>
    private async void ExecuteContextMenuHandler(object parameter)
    {
        // Any parameter other than MenuCommandArgs is ignored.
        if (parameter is not MenuCommandArgs args) return;
        // The album under the menu wins; without one the selected album's id is used, else 0.
        var albumId = args.AlbumId > 0 ? args.AlbumId : SelectedAlbum?.AlbumId ?? 0;

        // Page commands receive the album id as their parameter, so a positive id makes them act
        // on that one album from the cache, while 0 makes them fall back to SelectedAlbums.
        var commands = new Dictionary<CustomContextMenuItemAction, RelayCommand>
        {
            { CustomContextMenuItemAction.EditTags, TagEditorCommand },
            { CustomContextMenuItemAction.TagEditor, TagEditorCommand },
            { CustomContextMenuItemAction.EditAlbumReview, EditReviewCommand },
            { CustomContextMenuItemAction.Rename, RenameAlbumCommand },
            { CustomContextMenuItemAction.QueueNext, EnqueueNextCommand },
            { CustomContextMenuItemAction.QueueLast, EnqueueLastCommand },
            { CustomContextMenuItemAction.AddToPlaylist, AddToPlaylistCommand },
            { CustomContextMenuItemAction.ChangePicture, ChangePictureCommand },
            { CustomContextMenuItemAction.DownloadPicture, DownloadAlbumPictureCommand },
            { CustomContextMenuItemAction.ViewOriginalPicture, ViewOriginalCommand },
            { CustomContextMenuItemAction.RemovePicture, ClearPictureCommand },
            { CustomContextMenuItemAction.SaveAlbumPictureToTags, SaveAlbumPictureToTagsCommand },
            { CustomContextMenuItemAction.LoadAlbumPictureFromTags, LoadAlbumPictureFromTagsCommand },
            { CustomContextMenuItemAction.BrowseFolderInMusicExplorer, BrowseFolderInMeCommand },
            { CustomContextMenuItemAction.BrowseFolderInWindowsExplorer, ExploreFolderCommand },
            { CustomContextMenuItemAction.Remove, DeleteCommand },
            { CustomContextMenuItemAction.AddToSynchronization, FileSyncCommand },
            { CustomContextMenuItemAction.AssignToVolume, AssignAlbumToVolumeCommand },
            { CustomContextMenuItemAction.ClearAssignedVolumes, ResetAlbumVolumeCommand }
        };
        // The selection commands get the action as their parameter and ignore it.
        var selectionCommands = new Dictionary<CustomContextMenuItemAction, RelayCommand>
        {
            { CustomContextMenuItemAction.EnableMultiSelect, ToggleMultiselectCommand },
            { CustomContextMenuItemAction.SelectAll, SelectAllCommand },
            { CustomContextMenuItemAction.SelectNone, SelectNoneCommand }
        };

        // Lookup order: page commands, then selection commands, then scripts, then the shared
        // handler for every other action, such as rating or release type.
        if (commands.TryGetValue(args.Action, out var command))
            command.Execute(albumId);
        else if (selectionCommands.TryGetValue(args.Action, out var selectionCommand))
            selectionCommand.Execute(args.Action);
        else if (args.Action == CustomContextMenuItemAction.Scripts)
        {
            // A scripts entry without ScriptExecArgs does nothing.
            if (args.Value is ScriptExecArgs script) ExecScriptCommand.Execute(script);
        }
        else
            await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, args.Value, albumId);
    }

    private void ExecuteAddToPlaylist(object o)
    {
        // Party mode must be unlocked first; a refusal ends the command before any track is read.
        if (!GeneralAppHelpers.UnlockPartymode()) return;
        var tracks = TracksFromParameter(o);
        // With no tracks, no playlist dialog opens.
        if (tracks.Count == 0) return;
        var playlist = SelectPlaylistWindow.SelectPlaylist();
        if (playlist == null) return;
        // The add is started and not awaited, so the command returns before the tracks are stored.
        _ = ServiceLocator.Instance.Resolve<IPlaylistBusiness>().AddTracksToPlaylistAsync(playlist.PlaylistId, tracks);
    }

    /// <summary>Opens the tag editor on the files of the albums (renaming an album is editing its album tag).</summary>
    private void ExecuteTagEditor(object o)
    {
        var files = new IMFileList();
        // The tracks of all target albums go into one file list, so several albums open in a
        // single StartTagEditor call.
        files.Assign(TracksFromParameter(o));
        if (files.FileList.Count == 0) return;
        Features.TagEditor.NewTagEditorWindow.StartTagEditor(files);
    }

    private void ExecuteChangeAlbumPicture(object o)
    {
        if (!GeneralAppHelpers.UnlockPartymode()) return;
        var album = AlbumsFromParameter(o).FirstOrDefault();
        // Only the first target album changes; without an album or a file dialog service nothing
        // happens.
        if (album == null || _selectFile == null) return;
        // The dialog starts in the album folder, or at an empty path when the album has none.
        var file = _selectFile.SelectFile(album.AlbumPath ?? string.Empty);
        // An empty result ends the command with nothing changed.
        if (string.IsNullOrEmpty(file)) return;
        SelectPictureFileHelper.UpdateAlbumPicture(album, file, null, null);
        RedrawParentAction?.Invoke();
    }

    private void SaveAlbumPicture(HeliumAlbum album, string path)
    {
        // The store is updated before the in-memory album, then the lists redraw and listeners
        // learn of the change; an empty path clears the picture.
        AlbumViewBusiness.UpdateAlbumPicturePath(album.AlbumId, path);
        album.AlbumPicturePath = path;
        RedrawParentAction?.Invoke();
        EventAggregator.Publish(new AlbumPictureChangedEvent { AlbumId = album.AlbumId });
    }

    /// <summary>Takes the first picture embedded in the album's files as the album picture (saved as folder.jpg).</summary>
    private void ExecuteLoadAlbumPictureFromTags(object o)
    {
        if (!GeneralAppHelpers.UnlockPartymode()) return;
        foreach (var album in AlbumsFromParameter(o))
        {
            // Albums without an existing folder are skipped, as are those whose files yield no
            // picture.
            if (string.IsNullOrEmpty(album.AlbumPath) || !Directory.Exists(album.AlbumPath)) continue;
            var path = GeneralAppHelpers.SaveFirstTagPictureToAlbumFolder(album.AlbumId, album.AlbumPath);
            if (string.IsNullOrEmpty(path)) continue;
            SelectPictureFileHelper.UpdateAlbumPicture(album, path, null, null);
            // The lists are redrawn once for each album that got a picture.
            RedrawParentAction?.Invoke();
        }
    }

    private void ExecuteViewOriginal(object o)
    {
        var album = AlbumsFromParameter(o).FirstOrDefault();
        // Opens only an existing picture file, handing it to the shell so the system's default
        // program shows it.
        if (album == null || string.IsNullOrEmpty(album.AlbumPicturePath) || !File.Exists(album.AlbumPicturePath)) return;
        Process.Start(new ProcessStartInfo(album.AlbumPicturePath) { UseShellExecute = true });
    }

    private async void ExecuteDelete(object o)
    {
        var albums = AlbumsFromParameter(o);
        // Nothing is asked when there are no target albums; any answer but Yes cancels.
        if (albums.Count == 0) return;
        if (MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("DeleteAlbumsQuery"), TranslationHelper.GetString("Delete"),
                MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        // Albums are deleted one at a time; whenever DeleteAlbum returns true, playback is
        // force-stopped on the main window.
        foreach (var album in albums)
            if (await AlbumViewBusiness.DeleteAlbum(album.AlbumId, ServiceLocator.Instance.PlayQueueBusiness, ArtistViewBusiness,
                    TrackViewBusiness, false, null, ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IConnectionProps>()))
                GeneralAppHelpers.GetMainWindow.ForceStopPlayback();
        // The page reloads the artist on this event (and goes back when the artist is gone).
        await EventAggregator.PublishAsync(new AlbumsDeletedEvent());
        // The play queue refresh and the track-removal event follow the deletion event, once all
        // albums are gone.
        EventAggregator.Publish(new RefreshPlayqueueEvent());
        await EventAggregator.PublishAsync(new TracksRemovedEvent());
    }

    private async void ExecuteEditReview(object o)
    {
        var albumId = AlbumIdFromParameter(o);
        // Without a positive album id no editor opens; the review is stored only when the editor
        // reports success.
        if (albumId <= 0) return;
        var (review, success) = await NewEditAlbumReviewWindow.EditAlbumReview(albumId);
        if (success) await AlbumViewBusiness.UpdateAlbumReview(albumId, review);
    }

    private void ExecuteToggleMultiselect(object o)
    {
        // The flag is global, so toggling it here changes multi-select for every album view, which
        // the redraw event then asks to refresh.
        HeliumGlobal.Instance.MultiSelectAlbums = !HeliumGlobal.Instance.MultiSelectAlbums;
        StyleHelper.UpdateMultiSelect(HeliumGlobal.Instance.MultiSelectAlbums);
        EventAggregator.Publish(new RedrawAlbumViewEvent());
    }

    private void ExecuteAssignToVolume(object o)
    {
        if (!GeneralAppHelpers.UnlockPartymode()) return;
        var tracks = TracksFromParameter(o);
        if (tracks.Count == 0) return;
        var volumeId = SelectVolumeWindow.SelectVolume();
        // A non-positive volume id from the dialog means no volume was chosen.
        if (volumeId <= 0) return;
        TrackViewBusiness.AssignTracksToVolume(volumeId, tracks);
    }

    /// <summary>Sets the release type (the int parameter) on the selected albums.</summary>
    private async void ExecuteSetReleaseType(object o)
    {
        // The parameter is the release type, never an album, so the targets always come from
        // SelectedAlbums; albums are updated one after another and the lists redraw once at the
        // end.
        if (o is not int releaseType) return;
        foreach (var album in SelectedAlbums)
            await GeneralAppHelpers.HandleAlbumMenuByAction(CustomContextMenuItemAction.SetReleaseType, releaseType, album.AlbumId);
        RedrawParentAction?.Invoke();
    }

    /// <summary>Asks for a picture file (or takes a dropped one) and makes it the artist's picture.</summary>
    private void ExecuteChangeArtistPicture(object o)
    {
        // Needs an artist, a dialog service and unlocked party mode, checked in that order, so the
        // party-mode prompt comes only when the others are present.
        if (Artist == null || _selectFile == null || !GeneralAppHelpers.UnlockPartymode()) return;
        // A dropped file is used directly; otherwise the dialog opens in the folder of the current
        // artist picture, or at an empty path when the artist has none.
        var file = o is DropHelper drop ? drop.Filename : _selectFile.SelectFile(string.IsNullOrEmpty(Artist.ArtistPicturePath) ? string.Empty : Path.GetDirectoryName(Artist.ArtistPicturePath));
        if (string.IsNullOrEmpty(file)) return;
        // The cached artist, which the page reloads from; Artist is a library copy after a rating change or rename.
        var artist = ArtistViewBusiness.GetArtistByIdFromCache(Artist.ArtistId) ?? Artist;
        // The helper returns the path it actually used, and that path, not the chosen file, is
        // handed to the page.
        file = SelectPictureFileHelper.UpdateArtistPicture(artist, file);
        UpdateImageSourceAction?.Invoke(file);
        // The event carries the id of Artist, which is also the id of the cached artist updated
        // above.
        EventAggregator.Publish(new ArtistUpdatedEvent { ArtistId = Artist.ArtistId });
    }

    /// <summary>Opens the artist picture manager on the artist; the page reloads it afterwards.</summary>
    private void ExecuteDownloadArtistPicture(object o)
    {
        if (Artist == null || !GeneralAppHelpers.UnlockPartymode()) return;
        // The manager gets the cached artist when present, else Artist; the update event is
        // published once the call returns.
        Features.NewArtistPictureManager.NewArtistPictureManager.ShowArtistPictureManager(new[] { ArtistViewBusiness.GetArtistByIdFromCache(Artist.ArtistId) ?? Artist });
        EventAggregator.Publish(new ArtistUpdatedEvent { ArtistId = Artist.ArtistId });
    }

    /// <summary>
    /// Offers the background picture modes for this artist's page; the chosen one is stored with the artist and
    /// the page draws its background again.
    /// </summary>
    private void ExecuteConfigureBackground(object o)
    {
        if (Artist == null) return;
        var artistId = Artist.ArtistId;
        // Missing stored options start from a new options object.
        var options = ArtistViewBusiness.GetBackgroundPictureOptions(artistId) ?? new BackgroundPictureOptions();
        var menu = new ContextMenu();
        // One checkable item per background mode, its header translated from the mode's name and
        // the stored mode checked.
        foreach (BackgroundPictureModes mode in Enum.GetValues(typeof(BackgroundPictureModes)))
        {
            var item = new MenuItem
            {
                Header = TranslationHelper.GetString(mode.ToString()),
                IsCheckable = true,
                IsChecked = options.PictureOptions == mode
            };
            // Each handler captures its own mode and the shared options object, sets the mode on
            // it, stores it for the captured artist id and announces the change.
            item.Click += (_, _) =>
            {
                options.PictureOptions = mode;
                ArtistViewBusiness.SaveBackgroundPictureOptions(options, artistId);
                EventAggregator.Publish(new BackgroundOptionsUpdatedEvent());
            };
            menu.Items.Add(item);
        }
        // The menu opens as soon as it is built; nothing is stored unless an item is clicked.
        menu.IsOpen = true;
    }

    #endregion
}
