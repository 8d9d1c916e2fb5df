using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Helium.App.Dialogs;
using Helium.App.Features.EditArtist;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Models;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels;

/// <summary>
/// The artists of the library as the artist page, the genre page and the search results list them: loaded through
/// the artist-view business, filtered by text, favourite, rating, picture and album-artist flags.
/// </summary>
public class ArtistViewVm : Telerik.Windows.Controls.ViewModelBase
{
    private List<HeliumArtist> _allArtists = new List<HeliumArtist>();
    private ObservableCollection<HeliumArtist> _artists = new ObservableCollection<HeliumArtist>();
    private string _filterString = string.Empty;
    private bool _isFavourite;
    private bool _isAlbumArtist;
    private double _ratingFilter;
    private PictureFilters _pictureFilter;
    private ViewModes _viewMode;
    private IRefresh _refresh;
    private ISelectFile _selectFile;
    private HeliumArtist _selectedArtist;
    private HeliumCountry _selectedCountry;
    private HeliumArtistGroupContainer _selectedArtistGroup;
    private List<HeliumArtistGroupContainer> _artistGroups;
    private bool _isBusy;
    private bool _isGrouped;
    private bool _filterActive;
    private bool _showAdvancedFilter;
    private string _selectedAlphabet;
    private List<int> _detailIds = new List<int>();
    private Dictionary<int, DateTime> _lastPlayedPerArtist = new Dictionary<int, DateTime>();
    private Dictionary<int, DateTime> _firstAddedPerArtist = new Dictionary<int, DateTime>();

    public ArtistViewVm()
    {
        ChangeArtistPictureCommand = new RelayCommand(ExecuteChangeArtistPicture);
        ClearArtistPictureCommand = new RelayCommand(ExecuteClearArtistPicture);
        ViewOriginalCommand = new RelayCommand(ExecuteViewOriginal);
        EditArtistCommand = new RelayCommand(ExecuteEditArtist);
        RenameArtistCommand = new RelayCommand(ExecuteRenameArtist);
        DownloadArtistPictureCommand = new RelayCommand(ExecuteDownloadArtistPicture);
        ChangeSelectedArtistPictureCommand = new RelayCommand(_ => ChangeArtistPictureCommand.Execute(SelectedArtist));
        DownloadSelectedArtistPictureCommand = new RelayCommand(_ => DownloadArtistPictureCommand.Execute(SelectedArtist));
        SelectAllArtistsCommand = new RelayCommand(_ => { foreach (var artist in _artists) artist.IsSelected = true; });
        SelectNoneArtistsCommand = new RelayCommand(_ => { foreach (var artist in _artists) artist.IsSelected = false; });
        ToggleMultiSelectCommand = new RelayCommand(async _ =>
        {
            HeliumGlobal.Instance.MultiSelectArtists = !HeliumGlobal.Instance.MultiSelectArtists;
            StyleHelper.UpdateMultiSelectArtist(HeliumGlobal.Instance.MultiSelectArtists);
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new RedrawArtistViewEvent());
        });
    }

    /// <summary>
    /// Raised with true while the artists load and with false when they are shown.
    /// </summary>
    public event Action<bool> SetAnimationState;

    /// <summary>
    /// Raised with a letter; the page scrolls to the first artist starting with it.
    /// </summary>
    public Action<string> ScrollToLetterAction { get; set; }

    /// <summary>
    /// Raised with an artist name; the page scrolls to that artist.
    /// </summary>
    public Action<string> ScrollToArtistAction { get; set; }

    /// <summary>
    /// Raised when an artist's picture changed, so the page redraws it.
    /// </summary>
    public Action UpdateBackgroundPictureAction { get; set; }

    /// <summary>
    /// Raised with the new picture of the selected artist (or an empty text) so the page redraws its items.
    /// </summary>
    public Action<string> UpdateItemSourceAction { get; set; }

    /// <summary>
    /// Raised so the page gives its artist list the keyboard focus again.
    /// </summary>
    public Action SetFocusToListBoxAction { get; set; }

    /// <summary>
    /// While true, changing a filter does not filter the list again (the page resets several filters at once).
    /// </summary>
    public bool BlockRefresh { get; set; }

    public ObservableCollection<HeliumArtist> Artists
    {
        get => _artists;
        set
        {
            _artists = value;
            OnPropertyChanged(nameof(Artists));
            if (IsGrouped) BuildCollectionView();
        }
    }

    public string FilterString
    {
        get => _filterString;
        set
        {
            _filterString = value ?? string.Empty;
            OnPropertyChanged(nameof(FilterString));
            FilterChanged();
        }
    }

    public bool IsFavourite
    {
        get => _isFavourite;
        set
        {
            _isFavourite = value;
            OnPropertyChanged(nameof(IsFavourite));
            FilterChanged();
        }
    }

    public bool IsAlbumArtist
    {
        get => _isAlbumArtist;
        set
        {
            _isAlbumArtist = value;
            OnPropertyChanged(nameof(IsAlbumArtist));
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
            OnPropertyChanged(nameof(RatingFilter));
            FilterChanged();
        }
    }

    public PictureFilters PictureFilter
    {
        get => _pictureFilter;
        set
        {
            _pictureFilter = value;
            OnPropertyChanged(nameof(PictureFilter));
            FilterChanged();
        }
    }

    public ViewModes ViewMode
    {
        get => _viewMode;
        set
        {
            _viewMode = value;
            OnPropertyChanged(nameof(ViewMode));
        }
    }

    public HeliumArtist SelectedArtist
    {
        get => _selectedArtist;
        set
        {
            _selectedArtist = value;
            OnPropertyChanged(nameof(SelectedArtist));
        }
    }

    /// <summary>True while the artists load.</summary>
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    /// <summary>The first letters of the shown artists, for the letter navigation.</summary>
    public List<string> Letters => _artists
        .Select(x => string.IsNullOrEmpty(x.ArtistName) ? string.Empty : x.ArtistName.Substring(0, 1).ToUpperInvariant())
        .Where(x => x.Length > 0).Distinct().OrderBy(x => x).ToList();

    /// <summary>The letter chosen in the letter navigation: the page scrolls to it.</summary>
    public string SelectedAlphabet
    {
        get => _selectedAlphabet;
        set
        {
            _selectedAlphabet = value;
            OnPropertyChanged(nameof(SelectedAlphabet));
            if (!string.IsNullOrEmpty(value)) ScrollToLetterAction?.Invoke(value);
        }
    }

    /// <summary>The countries of the library; the first entry (id 0) means all countries.</summary>
    public List<HeliumCountry> Countries { get; private set; }

    public HeliumCountry SelectedCountry
    {
        get => _selectedCountry;
        set
        {
            _selectedCountry = value;
            OnPropertyChanged(nameof(SelectedCountry));
            FilterChanged();
        }
    }

    /// <summary>
    /// All artists (id 0), persons (id 1) or groups (id 2); built on first use, once the texts of the language
    /// are loaded (this view model is an application resource, made before them).
    /// </summary>
    public List<HeliumArtistGroupContainer> ArtistGroups => _artistGroups ??= new List<HeliumArtistGroupContainer>
    {
        new HeliumArtistGroupContainer { Id = 0, DisplayName = TranslationHelper.GetString("AllArtistGroups") },
        new HeliumArtistGroupContainer { Id = 1, DisplayName = TranslationHelper.GetString("Artists") },
        new HeliumArtistGroupContainer { Id = 2, DisplayName = TranslationHelper.GetString("Groups") }
    };

    public HeliumArtistGroupContainer SelectedArtistGroup
    {
        get => _selectedArtistGroup;
        set
        {
            _selectedArtistGroup = value;
            OnPropertyChanged(nameof(SelectedArtistGroup));
            FilterChanged();
        }
    }

    /// <summary>True while any filter narrows the list.</summary>
    public bool FilterActive
    {
        get => _filterActive;
        set
        {
            _filterActive = value;
            OnPropertyChanged(nameof(FilterActive));
        }
    }

    public bool ShowAdvancedFilter
    {
        get => _showAdvancedFilter;
        set
        {
            _showAdvancedFilter = value;
            OnPropertyChanged(nameof(ShowAdvancedFilter));
        }
    }

    /// <summary>True when the artists are shown grouped by the artist group mode of the settings.</summary>
    public bool IsGrouped
    {
        get => _isGrouped;
        set
        {
            _isGrouped = value;
            OnPropertyChanged(nameof(IsGrouped));
        }
    }

    /// <summary>The grouped view of the artists (UpdateGroupedMode builds it).</summary>
    public ICollectionView CollectionView { get; private set; }

    public RelayCommand ChangeArtistPictureCommand { get; }
    public RelayCommand ClearArtistPictureCommand { get; }
    public RelayCommand ViewOriginalCommand { get; }
    public RelayCommand EditArtistCommand { get; }
    public RelayCommand RenameArtistCommand { get; }
    public RelayCommand DownloadArtistPictureCommand { get; }
    public RelayCommand ChangeSelectedArtistPictureCommand { get; }
    public RelayCommand DownloadSelectedArtistPictureCommand { get; }
    public RelayCommand SelectAllArtistsCommand { get; }
    public RelayCommand SelectNoneArtistsCommand { get; }
    public RelayCommand ToggleMultiSelectCommand { get; }

    /// <summary>
    /// The page that refreshes after an edit and the one that asks for a picture file.
    /// </summary>
    public void BindInterfaces(IRefresh refresh, ISelectFile selectFile)
    {
        _refresh = refresh;
        _selectFile = selectFile;
    }

    /// <summary>
    /// Loads all artists of the library and shows those that pass the filters.
    /// </summary>
    public async Task Refresh()
    {
        SetAnimationState?.Invoke(true);
        IsBusy = true;
        if (Countries == null)
        {
            var countries = await ServiceLocator.Instance.ArtistViewBusiness.CountriesAsync();
            countries.Insert(0, new HeliumCountry { Id = 0, DisplayName = TranslationHelper.GetString("AllCountries") });
            Countries = countries;
            OnPropertyChanged(nameof(Countries));
        }
        _allArtists = await ServiceLocator.Instance.ArtistViewBusiness.GetAllArtists() ?? new List<HeliumArtist>();
        RefreshWithFilter();
        IsBusy = false;
        SetAnimationState?.Invoke(false);
    }

    /// <summary>
    /// Shows the loaded artists that pass the text, favourite, rating, picture and album-artist filters.
    /// </summary>
    public void RefreshWithFilter()
    {
        IEnumerable<HeliumArtist> query = _allArtists;
        if (!string.IsNullOrEmpty(FilterString))
            query = query.Where(x => x.ArtistName != null && x.ArtistName.IndexOf(FilterString, StringComparison.InvariantCultureIgnoreCase) >= 0);
        if (IsFavourite)
            query = query.Where(x => x.IsFavourite);
        if (IsAlbumArtist)
            query = query.Where(x => x.IsAlbumArtist);
        if (RatingFilter > 0)
        {
            // The rating control's scale (0-5) is doubled and stored upsized, as the artists hold it.
            var minRating = TalrofenHelpers.UpsizeRating((int)Math.Round(RatingFilter * 2));
            query = query.Where(x => x.Rating >= minRating);
        }
        if (PictureFilter == PictureFilters.Pictures)
            query = query.Where(x => !string.IsNullOrEmpty(x.ArtistPicturePath));
        else if (PictureFilter == PictureFilters.NoPictures)
            query = query.Where(x => string.IsNullOrEmpty(x.ArtistPicturePath));
        if (SelectedCountry != null && SelectedCountry.Id > 0)
            query = query.Where(x => x.CountryId == SelectedCountry.Id);
        if (SelectedArtistGroup != null && SelectedArtistGroup.Id > 0)
            query = query.Where(x => x.IsArtist == (SelectedArtistGroup.Id == 1));
        FilterActive = !string.IsNullOrEmpty(FilterString) || IsFavourite || IsAlbumArtist || RatingFilter > 0 ||
                       PictureFilter != PictureFilters.None || SelectedCountry?.Id > 0 || SelectedArtistGroup?.Id > 0;
        Artists = new ObservableCollection<HeliumArtist>(query);
        OnPropertyChanged(nameof(Letters));
    }

    /// <summary>
    /// Lists the artists of the tracks with these detail ids (artist mappings of the cache), narrowed by the
    /// filters; the ids are kept for RefreshWithFilterUsingDetailIdsAsync.
    /// </summary>
    public async Task GetArtistIdsFromDetailIds(IEnumerable<int> detailIds)
    {
        _detailIds = detailIds.ToList();
        await RefreshWithFilterUsingDetailIdsAsync();
    }

    /// <summary>Lists the artists of the detail ids given last again, narrowed by the current filters.</summary>
    public async Task RefreshWithFilterUsingDetailIdsAsync()
    {
        var mappings = ServiceLocator.Instance.ArtistCache.ArtistDetailMappings;
        var business = ServiceLocator.Instance.ArtistViewBusiness;
        var detailIds = _detailIds;
        _allArtists = await Task.Run(() => detailIds
            .SelectMany(id => mappings.TryGetValue(id, out var items) ? items.Select(i => i.ArtistId) : Enumerable.Empty<int>())
            .Distinct().Select(business.GetArtistByIdFromCache).Where(a => a != null)
            .OrderBy(a => a.ArtistSortOrder ?? a.ArtistName).ToList());
        RefreshWithFilter();
    }

    /// <summary>Lists the cached artists whose name holds the search text.</summary>
    public Task GetArtistsFromExpression(string expression)
    {
        SetAnimationState?.Invoke(true);
        _allArtists = ServiceLocator.Instance.ArtistViewBusiness.GetArtistsFromCache(expression)
            .OrderBy(a => a.ArtistSortOrder ?? a.ArtistName).ToList();
        RefreshWithFilter();
        SetAnimationState?.Invoke(false);
        return Task.CompletedTask;
    }

    /// <summary>Shows the advanced filter when the settings ask for it.</summary>
    public void UpdateAdvancedFilterState()
    {
        ShowAdvancedFilter = HeliumGlobal.Instance.ShowAdvancedFilters;
    }

    /// <summary>
    /// Groups the list by the artist group mode of the settings (the list then shows CollectionView, rebuilt with
    /// each new artist list), else shows the artists ungrouped.
    /// </summary>
    public void UpdateGroupedMode(RadListBox listBox)
    {
        IsGrouped = !string.IsNullOrEmpty(Views.ArtistViewHelpers.GetGroupingField());
        BuildCollectionView();
        listBox.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty,
            new Binding(IsGrouped ? nameof(CollectionView) : nameof(Artists)) { Source = this });
    }

    private void BuildCollectionView()
    {
        var field = Views.ArtistViewHelpers.GetGroupingField();
        if (!IsGrouped || string.IsNullOrEmpty(field))
        {
            CollectionView = null;
            OnPropertyChanged(nameof(CollectionView));
            return;
        }

        var view = new ListCollectionView(Artists);
        var direction = HeliumGlobal.Instance.ArtistGroupingDescending ? ListSortDirection.Descending : ListSortDirection.Ascending;
        if (field == "ArtistLetter")
        {
            view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(HeliumArtist.ArtistName), new FirstLetterConverter()));
            view.SortDescriptions.Add(new SortDescription(nameof(HeliumArtist.ArtistName), direction));
        }
        else
        {
            view.GroupDescriptions.Add(new PropertyGroupDescription(field));
            view.SortDescriptions.Add(new SortDescription(field, direction));
            view.SortDescriptions.Add(new SortDescription(nameof(HeliumArtist.ArtistName), ListSortDirection.Ascending));
        }
        CollectionView = view;
        OnPropertyChanged(nameof(CollectionView));
    }

    /// <summary>The first letter of a name, upper case, as the artist-letter and album-letter group.</summary>
    internal sealed class FirstLetterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is string name && name.Length > 0 ? name.Substring(0, 1).ToUpperInvariant() : string.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    /// <summary>
    /// The insights of the artist page: when each artist's tracks were last played and first added (track
    /// cache), for the insights filters; the library's artists are loaded when none are.
    /// </summary>
    public async Task LoadArtistInsightsAsync()
    {
        if (_allArtists.Count == 0) await Refresh();
        var tracks = ServiceLocator.Instance.TracksCache.Data.Values;
        await Task.Run(() =>
        {
            var lastPlayed = new Dictionary<int, DateTime>();
            var firstAdded = new Dictionary<int, DateTime>();
            foreach (var track in tracks.Where(t => t.Artists != null))
            {
                foreach (var artistId in track.Artists.Select(a => a.ArtistId).Distinct())
                {
                    if (track.LastPlayed.HasValue && (!lastPlayed.TryGetValue(artistId, out var played) || track.LastPlayed.Value > played))
                        lastPlayed[artistId] = track.LastPlayed.Value;
                    if (!firstAdded.TryGetValue(artistId, out var added) || track.AddedDate < added)
                        firstAdded[artistId] = track.AddedDate;
                }
            }
            _lastPlayedPerArtist = lastPlayed;
            _firstAddedPerArtist = firstAdded;
        });
    }

    /// <summary>
    /// The artists an insights tile stands for: never played, added this month or all; null (favourites, which
    /// the favourite filter shows) leaves the list as it is.
    /// </summary>
    public List<int> GetInsightsFilterArtistIds(ArtistInsightsFilter filter)
    {
        var monthStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        return filter switch
        {
            ArtistInsightsFilter.NeverPlayed => _allArtists.Where(a => !_lastPlayedPerArtist.ContainsKey(a.ArtistId)).Select(a => a.ArtistId).ToList(),
            ArtistInsightsFilter.NewThisMonth => _allArtists.Where(a => _firstAddedPerArtist.TryGetValue(a.ArtistId, out var added) && added >= monthStart)
                .Select(a => a.ArtistId).ToList(),
            ArtistInsightsFilter.TotalArtists => _allArtists.Select(a => a.ArtistId).ToList(),
            _ => null
        };
    }

    public void BindShortcuts(UIElement element)
    {
        KeyMapper.MapCommandToKeys(element, new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            { AvailableKeyCommands.EditArtist, new RelayCommand(_ => EditArtistCommand.Execute(SelectedArtist)) },
            { AvailableKeyCommands.ChangePicture, ChangeSelectedArtistPictureCommand },
            { AvailableKeyCommands.DownloadPicture, DownloadSelectedArtistPictureCommand },
            { AvailableKeyCommands.DownloadArtistPictures, DownloadSelectedArtistPictureCommand }
        });
    }

    /// <summary>
    /// Lists the artists of the tracks that carry the genre, narrowed to the albums the genre page's filter and
    /// volume filter allow.
    /// </summary>
    public async Task GetArtistsFromGenre(int genreId, string filter = null, string volumeFilter = null)
    {
        SetAnimationState?.Invoke(true);
        var tracks = await ServiceLocator.Instance.TrackViewBusiness.GetTracksForGenre(genreId);
        await ShowArtistsOfTracksAsync(tracks, filter, volumeFilter);
        SetAnimationState?.Invoke(false);
    }

    /// <summary>Lists the artists of the tracks of the style's genres, narrowed as GetArtistsFromGenre.</summary>
    public async Task GetArtistsFromGenreStyle(int styleId, string filter = null, string volumeFilter = null)
    {
        SetAnimationState?.Invoke(true);
        var tracks = await ServiceLocator.Instance.TrackViewBusiness.GetTracksForGenreStyle(styleId);
        await ShowArtistsOfTracksAsync(tracks, filter, volumeFilter);
        SetAnimationState?.Invoke(false);
    }

    private async Task ShowArtistsOfTracksAsync(List<HeliumTrack> tracks, string filter, string volumeFilter)
    {
        IEnumerable<HeliumTrack> shown = tracks;
        if (!string.IsNullOrEmpty(filter) || !string.IsNullOrEmpty(volumeFilter))
        {
            var allowed = await Task.Run(() => Types.NodeFilter.FilteredAlbumIds(filter, volumeFilter).ToHashSet());
            shown = tracks.Where(t => allowed.Contains(t.AlbumId));
        }
        var business = ServiceLocator.Instance.ArtistViewBusiness;
        var artistIds = shown.Where(t => t.Artists != null).SelectMany(t => t.Artists).Select(a => a.ArtistId).Distinct();
        _allArtists = artistIds.Select(business.GetArtistByIdFromCache).Where(a => a != null).OrderBy(a => a.ArtistSortOrder ?? a.ArtistName).ToList();
        RefreshWithFilter();
    }

    private void FilterChanged()
    {
        if (!BlockRefresh) RefreshWithFilter();
    }

    private HeliumArtist ArtistFromParameter(object parameter)
    {
        if (parameter is HeliumArtist artist) return artist;
        return parameter is int artistId ? ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache(artistId) : null;
    }

    private void ExecuteChangeArtistPicture(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null || _selectFile == null) return;
        var file = _selectFile.SelectFile(string.IsNullOrEmpty(artist.ArtistPicturePath) ? string.Empty : Path.GetDirectoryName(artist.ArtistPicturePath));
        if (string.IsNullOrEmpty(file)) return;
        SavePicture(artist, file);
    }

    private void ExecuteClearArtistPicture(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null) return;
        SavePicture(artist, string.Empty);
    }

    private void SavePicture(HeliumArtist artist, string path)
    {
        path = string.IsNullOrEmpty(path) ? SelectPictureFileHelper.RemoveArtistPicture(artist) : SelectPictureFileHelper.UpdateArtistPicture(artist, path);
        artist.ArtistImage = path;
        UpdateBackgroundPictureAction?.Invoke();
        UpdateItemSourceAction?.Invoke(path);
        _refresh?.RefreshData();
    }

    /// <summary>Opens the artist editor; after a saved edit the artists are loaded again.</summary>
    private async void ExecuteEditArtist(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null || !GeneralAppHelpers.UnlockPartymode()) return;
        var dlg = new NewEditArtistWindow();
        await dlg.Populate(artist.ArtistId);
        if (dlg.ShowDialog() != true) return;
        await Refresh();
        UpdateItemSourceAction?.Invoke(dlg.ResultingImage ?? string.Empty);
        UpdateBackgroundPictureAction?.Invoke();
        SetFocusToListBoxAction?.Invoke();
        ScrollToArtistAction?.Invoke(artist.ArtistName);
        await ServiceLocator.Instance.EventAggregator.PublishAsync(new ArtistUpdatedEvent { ArtistId = artist.ArtistId });
    }

    /// <summary>Asks for the artist's new name and renames it in the library.</summary>
    private async void ExecuteRenameArtist(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null || !GeneralAppHelpers.UnlockPartymode()) return;
        var newName = ScriptInputDialog.InputDialog(TranslationHelper.GetString("Rename"), artist.ArtistName);
        if (string.IsNullOrWhiteSpace(newName) || newName == artist.ArtistName) return;
        ServiceLocator.Instance.ArtistViewBusiness.RenameArtist(artist.ArtistId, newName.Trim());
        await ServiceLocator.Instance.EventAggregator.PublishAsync(new ArtistNameChangedEvent { ArtistId = artist.ArtistId });
        await Refresh();
        ScrollToArtistAction?.Invoke(newName.Trim());
    }

    /// <summary>Opens the artist picture manager on the artist; the page redraws its picture afterwards.</summary>
    private void ExecuteDownloadArtistPicture(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null || !GeneralAppHelpers.UnlockPartymode()) return;
        Features.NewArtistPictureManager.NewArtistPictureManager.ShowArtistPictureManager(new[] { artist });
        var updated = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache(artist.ArtistId);
        UpdateItemSourceAction?.Invoke(updated?.ArtistPicturePath ?? string.Empty);
        UpdateBackgroundPictureAction?.Invoke();
    }

    private void ExecuteViewOriginal(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null || string.IsNullOrEmpty(artist.ArtistPicturePath) || !File.Exists(artist.ArtistPicturePath)) return;
        Process.Start(new ProcessStartInfo(artist.ArtistPicturePath) { UseShellExecute = true });
    }
}
