/*
 * Loads, filters and shows the library's albums for several pages, and carries the commands of
 * their album menus. Refresh loads the filter lists when needed, then loads either the cached
 * albums or the similar-album suggestions into _orgAlbums. A filter pass narrows that list by
 * collection, by the global album and volume filter, and by the page filters. ShowAlbums then
 * replaces Albums on the UI thread, asks the page to redraw and reselects StoredAlbumId. Every
 * filter property setter goes through FilterChanged, which does nothing while BlockRefresh is set.
 * Commands find their targets through AlbumsFromParameter: an id or album passed by the menu,
 * otherwise the checked or selected albums.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes;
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
using Helium.Business.Interfaces;
using Helium.Models;
using Telerik.Windows.Controls;
using ZalreLia.Abstractions.Types;

namespace Helium.App.ViewModels;

/// <summary>
/// The albums of the library as the album, genre, year, label, search, similar-albums and tracks pages list them:
/// loaded through the album-view business (its album cache and the album-view repository), filtered by text,
/// favourite, rating, picture, year, release type and collection, and the album commands of their menus.
/// One instance is shared as the application resource "AlbumViewModel"; pages that need their own create one.
/// </summary>
public partial class AlbumViewModel
{
    private static readonly TimeSpan _refreshDebounce = TimeSpan.FromMilliseconds(150);

    private CancellationTokenSource _refreshCts;
    /// <summary>
    /// The unfiltered albums last loaded. Every filter pass starts again from this list, so
    /// clearing a filter brings albums back without reloading.
    /// </summary>
    private List<HeliumAlbum> _orgAlbums = new List<HeliumAlbum>();
    /// <summary>
    /// The albums shown. ShowAlbums replaces the whole collection; delete removes single items in
    /// place.
    /// </summary>
    private ObservableCollection<HeliumAlbum> _albums = new ObservableCollection<HeliumAlbum>();
    private HeliumAlbum _selectedAlbum;
    /// <summary>
    /// Kept in step by the SelectedAlbum setter; 0 when nothing is selected.
    /// </summary>
    private int _selectedAlbumId;
    private string _filterString = string.Empty;
    private bool _isFavourite;
    private double _ratingFilter;
    private PictureFilters _pictureFilter;
    private ViewModes _viewMode;
    private ObservableCollection<AlbumReleaseYear> _years;
    private AlbumReleaseYear _selectedYear;
    private ObservableCollection<AlbumReleaseType> _releaseTypes;
    private AlbumReleaseType _selectedReleaseType;
    private int _selectedCollectionIndex = -1;
    /// <summary>
    /// Starts from the global multi-select setting; the toggle command changes it per instance.
    /// </summary>
    private bool _enableMultiSelect = HeliumGlobal.Instance.MultiSelectAlbums;
    private bool _isGrouped;
    private bool _filterActive;
    private IRefresh _refresh;
    private ISelectFile _selectFile;

    private bool _insightsVisible;
    private bool _insightsLoaded;
    private ObservableCollection<GenreAlbumCount> _topGenres = new ObservableCollection<GenreAlbumCount>();
    private ObservableCollection<DecadeCount> _albumsByDecade = new ObservableCollection<DecadeCount>();
    private List<HeliumAlbum> _insightsAlbums = new List<HeliumAlbum>();
    private Dictionary<int, DateTime> _lastPlayedMap = new Dictionary<int, DateTime>();

    public AlbumViewModel()
    {
        AlbumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
        ArtistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
        EventAggregator = ServiceLocator.Instance.EventAggregator;

        PlayCommand = new RelayCommand(ExecutePlay);
        EnqueueNextCommand = new RelayCommand(o =>
        {
            // Both queue commands add the albums' tracks and then publish a refresh event, so the
            // play-queue view shows them.
            ServiceLocator.Instance.PlayQueueBusiness.EnqueueNext(TracksFromParameter(o));
            EventAggregator.Publish(new RefreshPlayqueueEvent());
        });
        EnqueueLastCommand = new RelayCommand(o =>
        {
            ServiceLocator.Instance.PlayQueueBusiness.EnqueueLast(TracksFromParameter(o));
            EventAggregator.Publish(new RefreshPlayqueueEvent());
        });
        AddToPlaylistCommand = new RelayCommand(ExecuteAddToPlaylist);
        // The tag-editor commands are enabled only while the user may edit tags.
        TagEditorCommand = new RelayCommand(ExecuteTagEditor, () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false));
        DefaultTagEditorCommand = new RelayCommand(ExecuteTagEditor, () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false));
        AteCommand = new RelayCommand(ExecuteTagEditor, () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false));
        // Renaming opens the same tag editor on the album's files.
        RenameAlbumCommand = new RelayCommand(ExecuteTagEditor);
        ChangePictureCommand = new RelayCommand(ExecuteChangePicture);
        ClearPictureCommand = new RelayCommand(o =>
        {
            // Each album gets an empty picture path through SavePicture, plus its own cleared
            // event.
            foreach (var album in AlbumsFromParameter(o))
            {
                SavePicture(album, string.Empty);
                EventAggregator.Publish(new AlbumPictureClearedEvent { AlbumId = album.AlbumId });
            }
        });
        ViewOriginalCommand = new RelayCommand(ExecuteViewOriginal);
        DownloadAlbumPictureCommand = new RelayCommand(o => Features.NewAlbumPictureManager.NewAlbumPictureManager.ShowAlbumPictureManagerAsync(AlbumsFromParameter(o)));
        SaveAlbumPictureToTagsCommand = new RelayCommand(o => SaveAlbumPictureToTagsWindow.SaveAlbumPictureToTagsMultiple(AlbumsFromParameter(o)));
        LoadAlbumPictureFromTagsCommand = new RelayCommand(ExecuteLoadAlbumPictureFromTags);
        ChangeSelectedPictureCommand = new RelayCommand(ExecuteChangeAlbumPictureCommand);
        DownloadSelectedAlbumPictureCommand = new RelayCommand(ExecuteDownloadAlbumPictureCommand);
        ExploreFolderCommand = new RelayCommand(o =>
        {
            var album = AlbumsFromParameter(o).FirstOrDefault();
            // Opens Explorer only for an album whose folder still exists on disk.
            if (album != null && Directory.Exists(album.AlbumPath)) GeneralAppHelpers.OpenWindowsExplorer(album.AlbumPath, true);
        });
        BrowseFolderInMeCommand = new RelayCommand(async o =>
        {
            var album = AlbumsFromParameter(o).FirstOrDefault();
            if (album != null) await GeneralAppHelpers.BrowseFolderInMusicExplorer(album);
        });
        DeleteCommand = new RelayCommand(ExecuteDelete, () => GeneralAppHelpers.CanStartTool(AccessToolTypes.MoveRenameDelete, false));
        // Both names refer to the same command instance, so they share its permission check.
        RemoveSelectedCommand = DeleteCommand;
        EditReviewCommand = new RelayCommand(ExecuteEditReview);
        NewCollectionCommand = new RelayCommand(ExecuteCreateCollection);
        ChangeCollectionCommand = new RelayCommand(o =>
        {
            // A parameter that is not an int selects no collection (-1), and the list is filtered
            // again at once.
            SelectedCollectionIndex = o is int id ? id : -1;
            RefreshWithFilter();
        });
        ToggleMultiselectCommand = new RelayCommand(ExecuteEnableMultiSelectCommand);
        SelectAllCommand = new RelayCommand(ExecuteSelectAll);
        SelectNoneCommand = new RelayCommand(ExecuteDeselctAll);
        AssignAlbumToVolumeCommand = new RelayCommand(ExecuteAssignToVolume);
        ResetAlbumVolumeCommand = new RelayCommand(async o => await ServiceLocator.Instance.TrackViewBusiness.ClearVolumeForTracksAsync(TracksFromParameter(o)));
        FileSyncCommand = new RelayCommand(o => Features.DeviceSync.DeviceSyncWindow.ShowFileSync(AlbumsFromParameter(o)));
        ExecScriptCommand = new RelayCommand(o =>
        {
            if (o is ScriptExecArgs script) Features.Scripting.ScriptProgressWindow.ExecScript(script.Filename);
        });
        BrowseSelectedCommand = new RelayCommand(async _ =>
        {
            // A null parameter takes the checked or selected albums. The list is then reloaded
            // with only those ids and filtered without year, type, collection or global filters.
            var ids = AlbumsFromParameter(null).Select(x => x.AlbumId).ToList();
            await GetAbumsFromAlbumIds(ids);
        });
        ChangeSortOrderCommand = new RelayCommand(async o =>
            await GeneralAppHelpers.HandleAlbumMenuByAction(CustomContextMenuItemAction.ChangeArtistSortOrder, null, AlbumIdFromParameter(o)));
        // Here o carries the rating value, and the selected album is always the target.
        SetAlbumRatingCommand = new RelayCommand(async o =>
            await GeneralAppHelpers.HandleAlbumMenuByAction(CustomContextMenuItemAction.SetRating, o, SelectedAlbumId));
        SetReleaseTypeCommand = new RelayCommand(ExecuteSetNewReleasetypeGenres);
        SelectColumnsCommand = new RelayCommand(_ =>
        {
            // Only a page that set a details grid can pick columns; the columns change only when
            // the dialog returns true.
            if (DetailsGridView == null) return;
            var dialog = new SelectColumns();
            dialog.Populate(ColumnHelpers.GetColumns(DetailsGridView, true));
            dialog.ShowDialog();
            if (dialog.DialogResult is true)
                ColumnHelpers.SetColumns(dialog.GetResult(), DetailsGridView, false);
        });
        MoveToAlbumCommand = new RelayCommand(ExecuteMoveToAlbum);
        PropertiesCommand = new RelayCommand(ExecutePropertiesCommand);
        ContextMenuHandlerCommand = new RelayCommand(ExecuteContextMenuHandlerCommand);
        CustomizeContextMenuCommand = new RelayCommand(_ => ContextMenuBuilderUserControl.ShowContextMenuBuilderDialog(ContextMenuTypes.AlbumView));
        AlbumSelectedCommand = new RelayCommand(ExecuteAlbumSelectedCommand);
        ToggleFavouriteCommand = new RelayCommand(ExecuteToggleFavouriteCommand);
        ScrollToLetterCommand = new RelayCommand(ExecuteScrollToLetter);

        InitInsightsCommands();
        // An insights filter event from elsewhere narrows the list to matching albums from the
        // insights set.
        EventAggregator.Subscribe<AlbumInsightsFilterEvent>(OnAlbumInsightsFilter);
    }

    #region Services

    public IAlbumViewBusiness AlbumViewBusiness { get; }
    public IArtistViewBusiness ArtistViewBusiness { get; }
    public IEventAggregator EventAggregator { get; }

    #endregion

    #region Actions the pages hook

    /// <summary>Raised with true while albums load and with false when they are shown.</summary>
    public Action<bool> SetAnimationState { get; set; }

    /// <summary>Raised with a letter; the page scrolls to the first album starting with it.</summary>
    public Action<string> ScrollToLetterAction { get; set; }

    /// <summary>Raised when the list must be redrawn by its page.</summary>
    public Action<int> RedrawParentAction { get; set; }

    /// <summary>Raised with an album id and its new picture, so the page redraws that item only.</summary>
    public Action<int, string> RedrawItemAction { get; set; }

    /// <summary>Raised when an album picture changed, so the page redraws its background.</summary>
    public Action UpdateBackgroundPicture { get; set; }

    /// <summary>Raised after a refresh with the album that was selected before it.</summary>
    public Action<int> SelectAlbumByIdAction { get; set; }

    /// <summary>Raised to give the album list the keyboard focus.</summary>
    public Action SetFocusToListBoxAction { get; set; }

    #endregion

    #region Properties

    /// <summary>Which list this instance serves (album view, genre, year, search...).</summary>
    public AlbumVmMode AlbumVmMode { get; set; }

    /// <summary>While true, changing a filter does not filter the list again.</summary>
    public bool BlockRefresh { get; set; }

    /// <summary>The album whose id is kept across a refresh (-1: none).</summary>
    public int StoredAlbumId { get; set; } = -1;

    /// <summary>The album whose similar albums are listed on the similar-albums page.</summary>
    public int SimilarAlbumId { get; set; }

    /// <summary>The details grid of the list mode, whose columns the select-columns command edits.</summary>
    public RadGridView DetailsGridView { get; set; }

    public ObservableCollection<HeliumAlbum> Albums
    {
        get => _albums;
        set
        {
            _albums = value;
            // Letters is derived from Albums, so it is announced whenever the collection is
            // replaced.
            OnPropertyChanged(() => Albums);
            OnPropertyChanged(() => Letters);
        }
    }

    /// <summary>The albums grouped by the album group mode of the settings.</summary>
    public ListCollectionView CollectionView { get; private set; }

    public bool IsGrouped
    {
        get => _isGrouped;
        set
        {
            _isGrouped = value;
            OnPropertyChanged(() => IsGrouped);
        }
    }

    /// <summary>The first letters of the shown albums, for the letter navigation.</summary>
    public List<string> Letters => _albums
        .Select(x => string.IsNullOrEmpty(x.AlbumName) ? string.Empty : x.AlbumName.Substring(0, 1).ToUpperInvariant())
        .Where(x => x.Length > 0).Distinct().OrderBy(x => x).ToList();

    public HeliumAlbum SelectedAlbum
    {
        get => _selectedAlbum;
        set
        {
            _selectedAlbum = value;
            // A null album gives id 0, which AlbumIdFromParameter passes on and the review command
            // treats as no album.
            _selectedAlbumId = value?.AlbumId ?? 0;
            OnPropertyChanged(() => SelectedAlbum);
        }
    }

    public int SelectedAlbumId => _selectedAlbumId;

    public bool EnableMultiSelect
    {
        get => _enableMultiSelect;
        set
        {
            _enableMultiSelect = value;
            OnPropertyChanged(() => EnableMultiSelect);
        }
    }

    public string FilterString
    {
        get => _filterString;
        set
        {
            // Null is stored as empty, so the text filter only needs an emptiness check.
            _filterString = value ?? string.Empty;
            OnPropertyChanged(() => FilterString);
            // Like every filter setter, this re-filters through FilterChanged unless BlockRefresh
            // is set.
            FilterChanged();
        }
    }

    public bool IsFavourite
    {
        get => _isFavourite;
        set
        {
            _isFavourite = value;
            OnPropertyChanged(() => IsFavourite);
            FilterChanged();
        }
    }

    /// <summary>The rating filter on the rating control's scale (0 to 5, halves allowed).</summary>
    public double RatingFilter
    {
        get => _ratingFilter;
        set
        {
            _ratingFilter = value;
            OnPropertyChanged(() => RatingFilter);
            FilterChanged();
        }
    }

    public PictureFilters PictureFilter
    {
        get => _pictureFilter;
        set
        {
            _pictureFilter = value;
            OnPropertyChanged(() => PictureFilter);
            FilterChanged();
        }
    }

    public ViewModes ViewMode
    {
        get => _viewMode;
        set
        {
            _viewMode = value;
            OnPropertyChanged(() => ViewMode);
        }
    }

    /// <summary>The release years of the library; the first entry (id 0) means all years.</summary>
    public ObservableCollection<AlbumReleaseYear> Years
    {
        get => _years;
        set
        {
            _years = value;
            OnPropertyChanged(() => Years);
        }
    }

    public AlbumReleaseYear SelectedYear
    {
        get => _selectedYear;
        set
        {
            _selectedYear = value;
            OnPropertyChanged(() => SelectedYear);
            FilterChanged();
        }
    }

    /// <summary>The release types; the first entry (id -1) means all release types.</summary>
    public ObservableCollection<AlbumReleaseType> ReleaseTypes
    {
        get => _releaseTypes;
        set
        {
            _releaseTypes = value;
            OnPropertyChanged(() => ReleaseTypes);
        }
    }

    public AlbumReleaseType SelectedReleaseType
    {
        get => _selectedReleaseType;
        set
        {
            _selectedReleaseType = value;
            OnPropertyChanged(() => SelectedReleaseType);
            FilterChanged();
        }
    }

    /// <summary>The album collection the list is narrowed to (-1: none).</summary>
    public int SelectedCollectionIndex
    {
        get => _selectedCollectionIndex;
        set
        {
            _selectedCollectionIndex = value;
            OnPropertyChanged(() => SelectedCollectionIndex);
        }
    }

    /// <summary>True while any filter narrows the list.</summary>
    public bool FilterActive
    {
        get => _filterActive;
        set
        {
            _filterActive = value;
            OnPropertyChanged(() => FilterActive);
        }
    }

    /// <summary>The albums the commands act on: the checked ones in multi-select mode, else the selected one.</summary>
    public IEnumerable<HeliumAlbum> SelectedAlbums =>
        EnableMultiSelect && _albums.Any(x => x.IsSelected)
            ? _albums.Where(x => x.IsSelected).ToList()
            : _selectedAlbum != null ? new List<HeliumAlbum> { _selectedAlbum } : new List<HeliumAlbum>();

    /// <summary>
    /// Each album's tracks come from AlbumViewBusiness.GetTracksForAlbum, and the result is
    /// materialised at once.
    /// </summary>
    public IEnumerable<INeonTrack> SelectedNeonTracks => SelectedAlbums.SelectMany(x => AlbumViewBusiness.GetTracksForAlbum(x.AlbumId)).ToList();

    /// <summary>The files of the selected albums.</summary>
    public IMFileList SelectedFiles => FileListFromTracks(SelectedAlbums.SelectMany(x => AlbumViewBusiness.GetTracksForAlbum(x.AlbumId)).ToList());

    /// <summary>The files of every album shown.</summary>
    public IMFileList AllFilesInView => FileListFromTracks(_albums.SelectMany(x => AlbumViewBusiness.GetTracksForAlbum(x.AlbumId)).ToList());

    /// <summary>
    /// Runs the per-album track lookups of SelectedFiles on the thread pool.
    /// </summary>
    public Task<IMFileList> SelectedFilesAsync() => Task.Run(() => SelectedFiles);

    #endregion

    #region Commands

    public RelayCommand PlayCommand { get; }
    public RelayCommand EnqueueNextCommand { get; }
    public RelayCommand EnqueueLastCommand { get; }
    public RelayCommand AddToPlaylistCommand { get; }
    public RelayCommand TagEditorCommand { get; }
    public RelayCommand DefaultTagEditorCommand { get; }
    public RelayCommand AteCommand { get; }
    public RelayCommand RenameAlbumCommand { get; }
    public RelayCommand ChangePictureCommand { get; }
    public RelayCommand ClearPictureCommand { get; }
    public RelayCommand ViewOriginalCommand { get; }
    public RelayCommand DownloadAlbumPictureCommand { get; }
    public RelayCommand SaveAlbumPictureToTagsCommand { get; }
    public RelayCommand LoadAlbumPictureFromTagsCommand { get; }
    public RelayCommand ChangeSelectedPictureCommand { get; }
    public RelayCommand DownloadSelectedAlbumPictureCommand { get; }
    public RelayCommand ExploreFolderCommand { get; }
    public RelayCommand BrowseFolderInMeCommand { get; }
    public RelayCommand DeleteCommand { get; }
    public RelayCommand RemoveSelectedCommand { get; }
    public RelayCommand EditReviewCommand { get; }
    public RelayCommand NewCollectionCommand { get; }
    public RelayCommand ChangeCollectionCommand { get; }
    public RelayCommand ToggleMultiselectCommand { get; }
    public RelayCommand SelectAllCommand { get; }
    public RelayCommand SelectNoneCommand { get; }
    public RelayCommand AssignAlbumToVolumeCommand { get; }
    public RelayCommand ResetAlbumVolumeCommand { get; }
    public RelayCommand FileSyncCommand { get; }
    public RelayCommand ExecScriptCommand { get; }
    public RelayCommand BrowseSelectedCommand { get; }
    public RelayCommand ChangeSortOrderCommand { get; }
    public RelayCommand SetAlbumRatingCommand { get; }
    public RelayCommand SetReleaseTypeCommand { get; }
    public RelayCommand SelectColumnsCommand { get; }
    public RelayCommand MoveToAlbumCommand { get; }
    public RelayCommand PropertiesCommand { get; }
    public RelayCommand ContextMenuHandlerCommand { get; }
    public RelayCommand CustomizeContextMenuCommand { get; }
    public RelayCommand AlbumSelectedCommand { get; }
    public RelayCommand ToggleFavouriteCommand { get; }
    public RelayCommand ScrollToLetterCommand { get; }

    #endregion

    #region Loading

    /// <summary>
    /// The page that refreshes after an edit and the one that asks for a picture file.
    /// </summary>
    public void BindInterfaces(IRefresh refresh, ISelectFile selectFile)
    {
        // Either may be null. Without a file picker, the change-picture command does nothing;
        // without a refresh target, the RefreshData calls are skipped.
        _refresh = refresh;
        _selectFile = selectFile;
    }

    /// <summary>
    /// Loads the albums of the library from the album cache (with the years and release types for the filters)
    /// and shows those that pass the filters. On the similar-albums page the suggestions for SimilarAlbumId are
    /// loaded instead.
    /// </summary>
    public async Task Refresh(bool force = false)
    {
        // The page shows its loading state for the whole load, similar-albums branch included.
        SetAnimationState?.Invoke(true);
        // The year and release-type lists load on the first refresh or when forced. Each such load
        // resets both selections to All.
        if (force || Years == null) await LoadFilterListsAsync();
        // Suggestions load only when an album id is set and the similar-albums view is active;
        // otherwise the cache is read on the thread pool.
        if (SimilarAlbumId > 0 && GlobalViewStates.ActiveViewType == ViewTypes.SimilarAlbums)
        {
            await RefreshSimilarAlbums();
        }
        else
        {
            _orgAlbums = await Task.Run(() => AlbumViewBusiness.GetAlbumsFromCacheWithExclusion());
            await RefreshWithFilterAsync();
        }
        SetAnimationState?.Invoke(false);
    }

    private async Task LoadFilterListsAsync()
    {
        var years = await AlbumViewBusiness.YearsAsync();
        // Id 0 stands for All years, which matches ApplyFilters: it filters only on year ids above
        // 0.
        years.Insert(0, new AlbumReleaseYear { Id = 0, DisplayName = TranslationHelper.GetString("AllYears") });
        var releaseTypes = await AlbumViewBusiness.ReleaseTypesAsync();
        // -1 stands for All release types, because ApplyFilters filters on any id of 0 or more.
        releaseTypes.Insert(0, new AlbumReleaseType { Id = -1, DisplayName = TranslationHelper.GetString("AllReleaseTypes") });
        // Setting the two selections would each trigger a filter pass; BlockRefresh suppresses
        // both while the lists are swapped.
        BlockRefresh = true;
        Years = new ObservableCollection<AlbumReleaseYear>(years);
        ReleaseTypes = new ObservableCollection<AlbumReleaseType>(releaseTypes);
        SelectedYear = Years[0];
        SelectedReleaseType = ReleaseTypes[0];
        BlockRefresh = false;
    }

    /// <summary>Loads the albums the album-view repository suggests for SimilarAlbumId.</summary>
    public async Task RefreshSimilarAlbums()
    {
        var album = AlbumViewBusiness.AlbumFromCache(SimilarAlbumId);
        // An album missing from the cache gives an empty list instead of an error.
        if (album == null)
        {
            _orgAlbums = new List<HeliumAlbum>();
        }
        else
        {
            var ids = await Task.Run(() => AlbumViewBusiness.GetSuggestedAlbums(album));
            _orgAlbums = await AlbumViewBusiness.GetAlbumsFromAlbumids(ids);
        }
        RefreshWithFilterSimilar();
    }

    /// <summary>Shows the loaded albums that pass the filters (the debounced refresh of the album view).</summary>
    public void RefreshWithFilter()
    {
        GenericRefreshWithFilterWrapper();
    }

    /// <summary>Filters the similar albums with the same filters, without the collection or global filters.</summary>
    public void RefreshWithFilterSimilar()
    {
        // ApplyFilters gets false here, so the year and release-type selections do not narrow
        // similar albums.
        ShowAlbums(ApplyFilters(_orgAlbums, false));
    }

    /// <summary>Filters the loaded albums by the page filters, the global album filter and the collection.</summary>
    public async Task RefreshWithFilterAsync()
    {
        IEnumerable<HeliumAlbum> albums = _orgAlbums;
        // Collection membership is fetched on every pass; similar-albums mode ignores the
        // collection. Example: collection 4 holding albums 10 and 12 keeps only those two of the
        // loaded list.
        if (SelectedCollectionIndex != -1 && AlbumVmMode != AlbumVmMode.SimilarAlbums)
        {
            var inCollection = (await AlbumViewBusiness.AlbumsInCollectionAsync(SelectedCollectionIndex)).Select(x => x.AlbumId).ToHashSet();
            albums = albums.Where(x => inCollection.Contains(x.AlbumId));
        }

        var activeFilter = HeliumGlobal.Instance.ActiveAlbumFilter;
        var activeLevel = HeliumGlobal.Instance.AlbumVolumeFilter;
        // The global filter narrows only when the album filter or the volume filter is set; the
        // allowed id set is built on the thread pool.
        if (AlbumVmMode != AlbumVmMode.SimilarAlbums && (!string.IsNullOrEmpty(activeFilter) || !string.IsNullOrEmpty(activeLevel)))
        {
            var allowed = await Task.Run(() => NodeFilter.FilteredAlbumIds(activeFilter, activeLevel).ToHashSet());
            albums = albums.Where(x => allowed.Contains(x.AlbumId));
        }

        ShowAlbums(ApplyFilters(albums, true));
    }

    /// <summary>
    /// Chains the page filters lazily and materialises once at the end. FilterActive reports
    /// whether any filter applied. The text matches anywhere in the album name or album artist,
    /// ignoring case.
    /// </summary>
    private List<HeliumAlbum> ApplyFilters(IEnumerable<HeliumAlbum> albums, bool withYearAndType)
    {
        var active = false;
        if (!string.IsNullOrEmpty(FilterString))
        {
            active = true;
            albums = albums.Where(x =>
                (x.AlbumName ?? string.Empty).IndexOf(FilterString, StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                (x.AlbumArtist ?? string.Empty).IndexOf(FilterString, StringComparison.InvariantCultureIgnoreCase) >= 0);
        }
        if (IsFavourite)
        {
            active = true;
            albums = albums.Where(x => x.IsFavourite);
        }
        // 0 means no rating filter. For 3.5, the doubled and rounded value is 7, which is upsized
        // before it is compared with each album's Rating.
        if (RatingFilter > 0)
        {
            active = true;
            // The rating control's scale (0-5) is doubled and stored upsized, as the albums hold it.
            var minRating = TalrofenHelpers.UpsizeRating((int)Math.Round(RatingFilter * 2));
            albums = albums.Where(x => x.Rating >= minRating);
        }
        if (PictureFilter == PictureFilters.Pictures)
        {
            active = true;
            albums = albums.Where(x => x.HasPicture);
        }
        else if (PictureFilter == PictureFilters.NoPictures)
        {
            active = true;
            albums = albums.Where(x => !x.HasPicture);
        }
        // A null selection or id 0 (All years) skips the year filter.
        if (withYearAndType && SelectedYear != null && SelectedYear.Id > 0)
        {
            active = true;
            albums = albums.Where(x => x.ReleaseYear == SelectedYear.Id);
        }
        if (withYearAndType && SelectedReleaseType != null && SelectedReleaseType.Id >= 0)
        {
            active = true;
            albums = albums.Where(x => x.ReleaseType == SelectedReleaseType.Id);
        }
        FilterActive = active;
        return albums.ToList();
    }

    private void ShowAlbums(List<HeliumAlbum> albums)
    {
        // Albums is replaced on the UI thread because the page binds to it. -1 asks the page to
        // redraw the whole list; after that the stored album is reselected if one is kept.
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            Albums = new ObservableCollection<HeliumAlbum>(albums);
            RedrawParentAction?.Invoke(-1);
            if (StoredAlbumId != -1)
                SelectAlbumByIdAction?.Invoke(StoredAlbumId);
        });
    }

    /// <summary>
    /// Builds the grouped view of the albums: grouped by the group mode of the settings and sorted by the
    /// album view's sort fields.
    /// </summary>
    private void ApplyGroupingToStandardListViews()
    {
        // A sort on the group property is added first, so each group stays together before the
        // template's three sort fields apply. The AlbumLetter mode groups by album name through a
        // first-letter converter.
        var view = new ListCollectionView(Albums);
        var groupProperty = HeliumGlobal.Instance.AlbumGroupMode switch
        {
            AlbumGroupModes.AddedDate => "AddedDate",
            AlbumGroupModes.AlbumLetter => "AlbumName",
            AlbumGroupModes.AlbumArtist => "AlbumArtist",
            AlbumGroupModes.Genre => "AlbumGenre",
            AlbumGroupModes.Path => "AlbumPath",
            AlbumGroupModes.PartOfSeries => "PartOfSeries",
            AlbumGroupModes.Label => "AlbumLabel",
            AlbumGroupModes.ReleaseType => "ReleaseTypeString",
            AlbumGroupModes.ReleaseYear => "ReleaseYear",
            AlbumGroupModes.TotalItems => "TotalItems",
            AlbumGroupModes.AlbumVersion => "AlbumVersion",
            AlbumGroupModes.Rating => "Rating",
            _ => null
        };
        if (groupProperty != null)
        {
            view.GroupDescriptions.Add(new PropertyGroupDescription(groupProperty,
                HeliumGlobal.Instance.AlbumGroupMode == AlbumGroupModes.AlbumLetter ? new ArtistViewVm.FirstLetterConverter() : null));
            view.SortDescriptions.Add(new SortDescription(groupProperty,
                HeliumGlobal.Instance.AlbumGroupingDescending ? ListSortDirection.Descending : ListSortDirection.Ascending));
        }
        var template = HeliumGlobal.Instance.AlbumViewTemplate;
        var useSortOrder = HeliumGlobal.Instance.UseSortOrder;
        AddSortField(view.SortDescriptions, template.SortField1, template.DescendingSort1, useSortOrder);
        AddSortField(view.SortDescriptions, template.SortField2, template.DescendingSort2, useSortOrder);
        AddSortField(view.SortDescriptions, template.SortField3, template.DescendingSort3, useSortOrder);
        CollectionView = view;
        OnPropertyChanged(() => CollectionView);
    }

    /// <summary>Narrows the loaded albums to a release year (0: all years).</summary>
    public void SetFilterYear(int year)
    {
        // Without loaded lists nothing changes. A year not in the list falls back to All years,
        // and the setter then filters again.
        if (Years == null) return;
        SelectedYear = Years.FirstOrDefault(x => x.Id == year) ?? Years[0];
    }

    /// <summary>Narrows the loaded albums to a release type.</summary>
    public void SetFilterReleaseType(ReleaseTypes releaseType)
    {
        if (ReleaseTypes == null) return;
        // The enum is cast to int to match the list ids; an unknown type falls back to All.
        SelectedReleaseType = ReleaseTypes.FirstOrDefault(x => x.Id == (int)releaseType) ?? ReleaseTypes[0];
    }

    /// <summary>Redraws the albums whose release type changed.</summary>
    public void RefreshReleaseType(ReleaseTypeChangedEvent data)
    {
        // Only matching items change in place; then the page redraws that album id.
        foreach (var album in _albums.Where(x => x.AlbumId == data.AlbumId))
        {
            album.ReleaseType = (byte)data.NewReleaseType;
        }
        RedrawParentAction?.Invoke(data.AlbumId);
    }

    /// <summary>Forgets the loaded albums (the tracks page loads its own).</summary>
    public void ClearOrgAlbums()
    {
        // Both lists are emptied, so a later filter pass cannot bring the old albums back.
        _orgAlbums = new List<HeliumAlbum>();
        Albums = new ObservableCollection<HeliumAlbum>();
    }

    /// <summary>Shows the albums with these ids.</summary>
    public async Task GetAbumsFromAlbumIds(IEnumerable<int> albumIds)
    {
        // Replaces the loaded list, so later filter changes work on these albums only; year and
        // type do not apply.
        _orgAlbums = await GetAbumsFromAlbumIdsAsList(albumIds);
        ShowAlbums(ApplyFilters(_orgAlbums, false));
    }

    /// <summary>
    /// Duplicate ids are dropped before the lookup.
    /// </summary>
    public Task<List<HeliumAlbum>> GetAbumsFromAlbumIdsAsList(IEnumerable<int> albumIds) =>
        AlbumViewBusiness.GetAlbumsFromAlbumids(albumIds.Distinct().ToList());

    /// <summary>Shows the albums of a genre, narrowed by the genre page's filter and volume filter.</summary>
    public async Task GetAlbumsForGenre(int genreId, string filter = null, string volumeFilter = null)
    {
        var ids = await AlbumViewBusiness.GetAlbumsForGenreAsync(genreId);
        // The ids are narrowed before loading, so only allowed albums are fetched.
        await GetAbumsFromAlbumIds(await NarrowByFilterAsync(ids, filter, volumeFilter));
    }

    /// <summary>Shows the albums of the genres of a style.</summary>
    public async Task GetAlbumsForGenreStyle(int styleId, string filter = null, string volumeFilter = null)
    {
        var ids = await AlbumViewBusiness.GetAlbumsForGenreStyleAsync(styleId);
        await GetAbumsFromAlbumIds(await NarrowByFilterAsync(ids, filter, volumeFilter));
    }

    /// <summary>Shows the albums released in a year.</summary>
    public async Task GetAlbumsFromYear(int year)
    {
        var ids = await AlbumViewBusiness.GetAlbumsFromYearAsync(year);
        // The year page narrows by its own global year and volume filters.
        await GetAbumsFromAlbumIds(await NarrowByFilterAsync(ids, HeliumGlobal.Instance.ActiveYearFilter, HeliumGlobal.Instance.YearVolumeFilter));
    }

    /// <summary>Shows the albums a search expression finds.</summary>
    public async Task GetAlbumsFromExpression(string expression)
    {
        var ids = await AlbumViewBusiness.GetAlbumIdsFromSearchAsync(expression);
        await GetAbumsFromAlbumIds(ids);
    }

    private static async Task<List<int>> NarrowByFilterAsync(List<int> ids, string filter, string volumeFilter)
    {
        // With neither filter set, the ids pass unchanged. Otherwise only ids in the allowed set
        // stay, in their original order.
        if (string.IsNullOrEmpty(filter) && string.IsNullOrEmpty(volumeFilter)) return ids;
        var allowed = await Task.Run(() => NodeFilter.FilteredAlbumIds(filter, volumeFilter).ToHashSet());
        return ids.Where(allowed.Contains).ToList();
    }

    private void FilterChanged()
    {
        if (BlockRefresh) return;
        // Either the active view or this instance's mode routes to the similar-albums filtering,
        // which leaves out year and type.
        if (GlobalViewStates.ActiveViewType == ViewTypes.SimilarAlbums || AlbumVmMode == AlbumVmMode.SimilarAlbums)
            RefreshWithFilterSimilar();
        else
            RefreshWithFilter();
    }

    private void OnAlbumInsightsFilter(AlbumInsightsFilterEvent e)
    {
        // A null result leaves the list as it is. Otherwise only insights albums with matching ids
        // are shown, without the page filters.
        var ids = GetInsightsFilterAlbumIds(e.Filter);
        if (ids == null) return;
        var set = ids.ToHashSet();
        ShowAlbums(_insightsAlbums.Where(x => set.Contains(x.AlbumId)).ToList());
    }

    #endregion

    #region Command helpers

    /// <summary>
    /// An id of 0 or less, or a parameter that is not an int, falls back to the selected album's
    /// id.
    /// </summary>
    private int AlbumIdFromParameter(object o) => o is int id && id > 0 ? id : SelectedAlbumId;

    /// <summary>The album of an id parameter, else the selected albums.</summary>
    private List<HeliumAlbum> AlbumsFromParameter(object o)
    {
        // An id is looked up in the cache and gives an empty list if it is missing. An album
        // object is used as it is. Anything else, null included, takes the checked or selected
        // albums.
        if (o is int id && id > 0)
        {
            var album = AlbumViewBusiness.AlbumFromCache(id);
            return album != null ? new List<HeliumAlbum> { album } : new List<HeliumAlbum>();
        }
        if (o is HeliumAlbum heliumAlbum) return new List<HeliumAlbum> { heliumAlbum };
        return SelectedAlbums.ToList();
    }

    private List<HeliumTrack> TracksFromParameter(object o) =>
        AlbumsFromParameter(o).SelectMany(x => AlbumViewBusiness.GetTracksForAlbum(x.AlbumId)).ToList();

    private static IMFileList FileListFromTracks(List<HeliumTrack> tracks)
    {
        var list = new IMFileList();
        list.Assign(tracks);
        return list;
    }

    /// <summary>The albums' tracks become the play queue and the first one plays.</summary>
    private void ExecutePlay(object o)
    {
        var tracks = TracksFromParameter(o);
        // With no tracks, the queue is left as it is.
        if (tracks.Count == 0) return;
        var playQueue = ServiceLocator.Instance.PlayQueueBusiness;
        playQueue.EnqueueAndPlay(tracks);
        EventAggregator.Publish(new RefreshPlayqueueEvent());
        // Playback starts on the queue's ActiveTrack, read after EnqueueAndPlay has run.
        ServiceLocator.Instance.BassPlayer.PlayTrack(playQueue.ActiveTrack, true);
    }

    private void ExecuteAddToPlaylist(object o)
    {
        // UnlockPartymode must return true; otherwise the command stops here.
        if (!GeneralAppHelpers.UnlockPartymode()) return;
        var tracks = TracksFromParameter(o);
        if (tracks.Count == 0) return;
        var playlist = SelectPlaylistWindow.SelectPlaylist();
        if (playlist == null) return;
        // The add is not awaited, so the command returns while the playlist is being written.
        _ = ServiceLocator.Instance.Resolve<IPlaylistBusiness>().AddTracksToPlaylistAsync(playlist.PlaylistId, tracks);
    }

    /// <summary>Opens the tag editor on the files of the albums (renaming an album is editing its album tag).</summary>
    /// <summary>
    /// The album lists' keys: tag editors, play and queue act on the selected album.
    /// </summary>
    public void BindShortcuts(UIElement element)
    {
        // Maps the album list's key commands onto the element; the tag-editor keys keep the
        // permission checks of their commands.
        KeyMapper.MapCommandToKeys(element, new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            { AvailableKeyCommands.TagEditor, TagEditorCommand },
            { AvailableKeyCommands.AdvancedTagEditor, AteCommand },
            { AvailableKeyCommands.DefaultTagEditor, DefaultTagEditorCommand },
            { AvailableKeyCommands.PlayNow, PlayCommand },
            { AvailableKeyCommands.QueueNext, EnqueueNextCommand },
            { AvailableKeyCommands.QueueLast, EnqueueLastCommand }
        });
    }

    private void ExecuteTagEditor(object o)
    {
        var files = FileListFromTracks(TracksFromParameter(o));
        if (files.FileList.Count == 0) return;
        Features.TagEditor.NewTagEditorWindow.StartTagEditor(files);
    }

    private void ExecuteChangePicture(object o)
    {
        var album = AlbumsFromParameter(o).FirstOrDefault();
        // Needs both an album and the file picker from BindInterfaces. The picker starts in the
        // album folder when the album has one.
        if (album == null || _selectFile == null) return;
        var file = _selectFile.SelectFile(string.IsNullOrEmpty(album.AlbumPath) ? string.Empty : album.AlbumPath);
        if (string.IsNullOrEmpty(file)) return;
        SelectPictureFileHelper.UpdateAlbumPicture(album, file, null, null);
        // The item is redrawn with the path UpdateAlbumPicture left on the album.
        RedrawItemAction?.Invoke(album.AlbumId, album.AlbumPicturePath);
        UpdateBackgroundPicture?.Invoke();
        _refresh?.RefreshData();
    }

    private void SavePicture(HeliumAlbum album, string path)
    {
        // The path is stored first; then the in-memory album is updated and the page and the
        // listeners are told.
        AlbumViewBusiness.UpdateAlbumPicturePath(album.AlbumId, path);
        album.AlbumPicturePath = path;
        RedrawItemAction?.Invoke(album.AlbumId, path);
        UpdateBackgroundPicture?.Invoke();
        EventAggregator.Publish(new AlbumPictureChangedEvent { AlbumId = album.AlbumId });
        _refresh?.RefreshData();
    }

    /// <summary>Takes the first picture embedded in the album's files as the album picture (saved as folder.jpg).</summary>
    private void ExecuteLoadAlbumPictureFromTags(object o)
    {
        if (!GeneralAppHelpers.UnlockPartymode()) return;
        foreach (var album in AlbumsFromParameter(o))
        {
            // Albums without an existing folder, or whose files give no picture, are skipped.
            if (string.IsNullOrEmpty(album.AlbumPath) || !Directory.Exists(album.AlbumPath)) continue;
            var path = GeneralAppHelpers.SaveFirstTagPictureToAlbumFolder(album.AlbumId, album.AlbumPath);
            if (string.IsNullOrEmpty(path)) continue;
            SelectPictureFileHelper.UpdateAlbumPicture(album, path, null, null);
            RedrawItemAction?.Invoke(album.AlbumId, album.AlbumPicturePath);
            UpdateBackgroundPicture?.Invoke();
            _refresh?.RefreshData();
        }
    }

    private void ExecuteViewOriginal(object o)
    {
        var album = AlbumsFromParameter(o).FirstOrDefault();
        if (album == null || string.IsNullOrEmpty(album.AlbumPicturePath) || !File.Exists(album.AlbumPicturePath)) return;
        // The picture opens through the shell, so the system's default viewer shows it.
        Process.Start(new ProcessStartInfo(album.AlbumPicturePath) { UseShellExecute = true });
    }

    private async void ExecuteDelete(object o)
    {
        var albums = AlbumsFromParameter(o);
        if (albums.Count == 0) return;
        // Nothing is deleted unless the user answers Yes.
        if (MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("DeleteAlbumsQuery"), TranslationHelper.GetString("Delete"),
                MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        foreach (var album in albums)
        {
            // A true result from DeleteAlbum stops playback. Each album is then removed from both
            // lists and announced, and the shared refresh events follow once for the whole batch.
            if (await AlbumViewBusiness.DeleteAlbum(album.AlbumId, ServiceLocator.Instance.PlayQueueBusiness, ArtistViewBusiness,
                    ServiceLocator.Instance.TrackViewBusiness, false, null, ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IConnectionProps>()))
                GeneralAppHelpers.GetMainWindow.ForceStopPlayback();
            _orgAlbums.Remove(album);
            _albums.Remove(album);
            EventAggregator.Publish(new AlbumDeletedEvent { AlbumId = album.AlbumId });
        }
        EventAggregator.Publish(new RedrawAlbumViewEvent());
        EventAggregator.Publish(new RefreshPlayqueueEvent());
        EventAggregator.Publish(new TracksRemovedEvent());
    }

    private async void ExecuteEditReview(object o)
    {
        var albumId = AlbumIdFromParameter(o);
        // An id of 0 or less opens no dialog; the review is saved only when the dialog reports
        // success.
        if (albumId <= 0) return;
        var (review, success) = await NewEditAlbumReviewWindow.EditAlbumReview(albumId);
        if (success) await AlbumViewBusiness.UpdateAlbumReview(albumId, review);
    }

    /// <summary>Asks for a name, creates the album collection and puts the albums in it.</summary>
    private async Task ExecuteNewCollection(object o)
    {
        if (!GeneralAppHelpers.UnlockPartymode()) return;
        var albums = AlbumsFromParameter(o);
        var name = ScriptInputDialog.InputDialog(TranslationHelper.GetString("NewCollection"));
        if (string.IsNullOrWhiteSpace(name)) return;
        var collectionId = await AlbumViewBusiness.CreateNewAlbumCollectionAsync(name);
        foreach (var album in albums)
            await AlbumViewBusiness.AddAlbumToCollectionAsync(collectionId, album.AlbumId);
        EventAggregator.Publish(new AlbumCollectionsChangedEvent { AlbumId = albums.FirstOrDefault()?.AlbumId ?? 0 });
    }

    /// <summary>Sets the release type (the int parameter) on the selected albums.</summary>
    private async Task ExecuteSetReleaseType(object o)
    {
        if (o is not int releaseType) return;
        foreach (var album in AlbumsFromParameter(null))
            await GeneralAppHelpers.HandleAlbumMenuByAction(CustomContextMenuItemAction.SetReleaseType, releaseType, album.AlbumId);
    }

    private void ExecuteAssignToVolume(object o)
    {
        // Needs party mode unlocked, at least one track and a picked volume id above 0.
        if (!GeneralAppHelpers.UnlockPartymode()) return;
        var tracks = TracksFromParameter(o);
        if (tracks.Count == 0) return;
        var volumeId = SelectVolumeWindow.SelectVolume();
        if (volumeId <= 0) return;
        ServiceLocator.Instance.TrackViewBusiness.AssignTracksToVolume(volumeId, tracks);
    }

    /// <summary>Moves the tracks of the albums to another album the user picks.</summary>
    private async void ExecuteMoveToAlbum(object o)
    {
        var albums = AlbumsFromParameter(o);
        if (albums.Count == 0) return;
        // The picker receives the source album ids; cancelling it leaves everything unchanged.
        if (!SelectAlbumWindow.SelectAlbum(albums.Select(x => x.AlbumId), out var targetAlbumId)) return;
        var tracks = albums.SelectMany(x => AlbumViewBusiness.GetTracksForAlbum(x.AlbumId)).ToList();
        await ServiceLocator.Instance.TrackViewBusiness.MoveTracksToAlbumAsync(tracks, targetAlbumId);
        // The source and target albums are recached, since their track lists changed. Only then do
        // the event and the full reload follow.
        await AlbumViewBusiness.RecacheAlbumsAsync(albums.Select(x => x.AlbumId).Append(targetAlbumId).ToList());
        await EventAggregator.PublishAsync(new TracksMovedEvent());
        await Refresh();
    }

    #endregion

    /// <summary>One album card of the insights carousels (recently played, rediscover).</summary>
    public class AlbumInsightsItem : Telerik.Windows.Controls.ViewModelBase
    {
        public HeliumAlbum Album { get; init; }
        public string LastPlayedRelative { get; init; } = string.Empty;
        public bool IsNeverPlayed { get; init; }
        public List<HeliumArtistDetailItem> ArtistDetails { get; init; } = new List<HeliumArtistDetailItem>();
        /// <summary>
        /// Read through Album, so RefreshPicture only needs to announce the change for the card to
        /// read the new path.
        /// </summary>
        public string AlbumPicturePath => Album?.AlbumPicturePath;

        /// <summary>Makes the card read the album's picture again after it changed.</summary>
        public void RefreshPicture()
        {
            OnPropertyChanged(nameof(AlbumPicturePath));
            OnPropertyChanged(nameof(Album));
        }
    }
}

/// <summary>How many albums were released in one decade (the insights decade chart).</summary>
public class DecadeCount
{
    public string Decade { get; init; }
    public int Count { get; init; }
}
