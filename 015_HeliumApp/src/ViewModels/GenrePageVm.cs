using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Classes;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.Models;

namespace Helium.App.ViewModels;

/// <summary>
/// The genre page: the genres of the library (genre-view business), the selected genre and its tracks (track-view
/// business); the page's shared album and artist view models list the genre's albums and artists.
/// </summary>
public class GenrePageVm : Telerik.Windows.Controls.ViewModelBase
{
    private ObservableCollection<HeliumGenre> _genres;
    private ObservableCollection<HeliumTrack> _tracks = new ObservableCollection<HeliumTrack>();
    private GenreStyleUiItem _selectedItem;
    private ObservableCollection<GenreStyleUiItem> _genreStyleUiItems = new ObservableCollection<GenreStyleUiItem>();
    private int _insightGenreId = -1;
    private GenreView _activeView = GenreView.Artists;
    private bool _isBusy;
    private string _filterString = string.Empty;

    /// <summary>
    /// The page that shows this view model.
    /// </summary>
    public GenrePageVm(IStatusbar page) : this()
    {
        Page = page;
    }

    public GenrePageVm()
    {
        ChangeSelectedPictureCommand = new RelayCommand(_ => ChangeSelectedPictureAction?.Invoke());
        DownloadSelectedPictureCommand = new RelayCommand(_ => DownloadSelectedPictureAction?.Invoke());
        ExploreFolderCommand = new RelayCommand(_ => ExploreSelectedAlbumFolder());
    }

    /// <summary>
    /// Set by the page: changes or downloads the picture of what its visible tab has selected.
    /// </summary>
    public event Action ChangeSelectedPictureAction;
    public event Action DownloadSelectedPictureAction;

    /// <summary>
    /// Set by the page: gives its filter box the focus back after the list was filtered.
    /// </summary>
    public Action RestoreFilterFocusAction { get; set; }

    public RelayCommand ChangeSelectedPictureCommand { get; }
    public RelayCommand DownloadSelectedPictureCommand { get; }
    public RelayCommand ExploreFolderCommand { get; }

    /// <summary>
    /// The genres and then the styles of the library that pass the text filter.
    /// </summary>
    public ObservableCollection<GenreStyleUiItem> GenreStyleUiItems
    {
        get => _genreStyleUiItems;
        set
        {
            _genreStyleUiItems = value;
            OnPropertyChanged(nameof(GenreStyleUiItems));
        }
    }

    /// <summary>
    /// The album selected in the genre's album list, -1 when none is.
    /// </summary>
    public int SelectedAlbumId => SelectedAlbum?.AlbumId ?? -1;

    /// <summary>
    /// The connections of the selected genre, filled by <see cref="LoadGenreConnectionsAsync"/>.
    /// </summary>
    public GenreConnectionsGraph ConnectionsGraph { get; } = new GenreConnectionsGraph();

    public IStatusbar Page { get; }

    /// <summary>
    /// Raised with true while a genre loads and with false when it is shown.
    /// </summary>
    public event Action<bool> SetAnimationState;

    public ObservableCollection<HeliumGenre> Genres
    {
        get => _genres;
        set
        {
            _genres = value;
            OnPropertyChanged(nameof(Genres));
        }
    }

    public ObservableCollection<HeliumTrack> Tracks
    {
        get => _tracks;
        set
        {
            _tracks = value;
            OnPropertyChanged(nameof(Tracks));
        }
    }

    public GenreStyleUiItem SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged(nameof(SelectedItem));
        }
    }

    public HeliumAlbum SelectedAlbum { get; set; }

    public GenreView ActiveView
    {
        get => _activeView;
        set
        {
            _activeView = value;
            OnPropertyChanged(nameof(ActiveView));
        }
    }


    private bool _isWideLayout;
    private bool _isGenreInsightWideLayout;

    /// <summary>
    /// Set by the genres insights view from its width (above 1240 is wide).
    /// </summary>
    public bool IsWideLayout
    {
        get => _isWideLayout;
        set
        {
            _isWideLayout = value;
            OnPropertyChanged(nameof(IsWideLayout));
        }
    }

    /// <summary>
    /// Set by the insight view of the selected genre from its width (above 1240 is wide).
    /// </summary>
    public bool IsGenreInsightWideLayout
    {
        get => _isGenreInsightWideLayout;
        set
        {
            _isGenreInsightWideLayout = value;
            OnPropertyChanged(nameof(IsGenreInsightWideLayout));
        }
    }
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
            SetAnimationState?.Invoke(value);
        }
    }

    public string FilterString
    {
        get => _filterString;
        set
        {
            _filterString = value ?? string.Empty;
            OnPropertyChanged(nameof(FilterString));
        }
    }

    /// <summary>
    /// Loads the genres of the library and shows those that pass the filter.
    /// </summary>
    public void Refresh() => RefreshWithFilter();

    /// <summary>
    /// Shows the genres whose name contains the filter text.
    /// </summary>
    public void RefreshWithFilter()
    {
        var business = ServiceLocator.Instance.GenreViewBusiness;
        var genres = business.GetGenres().AsEnumerable();
        var styles = business.GetStyles().AsEnumerable();
        if (!string.IsNullOrEmpty(FilterString))
        {
            genres = genres.Where(x => x.Genre.IndexOf(FilterString, StringComparison.InvariantCultureIgnoreCase) >= 0);
            styles = styles.Where(x => x.Style.IndexOf(FilterString, StringComparison.InvariantCultureIgnoreCase) >= 0);
        }
        Genres = new ObservableCollection<HeliumGenre>(genres);
        GenreStyleUiItems = new ObservableCollection<GenreStyleUiItem>(
            Genres.OrderBy(g => g.Genre)
                .Select(g => new GenreStyleUiItem { Id = g.Id, Name = g.Genre, ItemType = GenreStyleItemType.Genre })
                .Concat(styles.OrderBy(x => x.Style)
                    .Select(x => new GenreStyleUiItem { Id = x.Id, Name = x.Style, ItemType = GenreStyleItemType.Style })));
    }

    public Task RefreshAsync()
    {
        RefreshWithFilter();
        return Task.CompletedTask;
    }

    public Task RefreshWithFilterAsync()
    {
        RefreshWithFilter();
        RestoreFilterFocusAction?.Invoke();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The insight of one genre: its tracks, read again only for another genre or after the cache was
    /// invalidated.
    /// </summary>
    public async Task LoadGenreInsightAsync(int genreId, string genreName)
    {
        if (_insightGenreId == genreId) return;
        IsBusy = true;
        var tracks = await ServiceLocator.Instance.TrackViewBusiness.GetTracksForGenre(genreId);
        Tracks = new ObservableCollection<HeliumTrack>(tracks);
        _insightGenreId = genreId;
        IsBusy = false;
    }

    public void InvalidateGenreInsightCache()
    {
        _insightGenreId = -1;
    }

    /// <summary>
    /// The genre's connections: the artists, labels and years of its tracks, the most frequent first
    /// (at most twelve each), with the library's ids and pictures where it holds them.
    /// </summary>
    public async Task LoadGenreConnectionsAsync(int genreId, string genreName)
    {
        IsBusy = true;
        var tracks = await ServiceLocator.Instance.TrackViewBusiness.GetTracksForGenre(genreId);

        var artists = ServiceLocator.Instance.ArtistCache.Data.Values
            .GroupBy(a => a.ArtistName ?? string.Empty, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
        var labels = ServiceLocator.Instance.LabelCache.Data.Values
            .GroupBy(l => l.LabelName ?? string.Empty, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
        var albumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;

        var groups = new List<GenreConnectionGroup>
        {
            Group(GenreConnectionType.Artist, "Artists", tracks.Select(t => t.Artist), (name, count) =>
            {
                artists.TryGetValue(name, out var artist);
                return new GenreConnectionItem
                {
                    ConnectionType = GenreConnectionType.Artist, DisplayName = name, TrackCount = count,
                    ArtistId = artist?.ArtistId ?? -1, ArtistPicturePath = artist?.ArtistPicturePath
                };
            }),
            Group(GenreConnectionType.Label, "Labels", tracks.Select(t => albumViewBusiness.AlbumFromCache(t.AlbumId)?.AlbumLabel), (name, count) =>
            {
                labels.TryGetValue(name, out var label);
                return new GenreConnectionItem
                {
                    ConnectionType = GenreConnectionType.Label, DisplayName = name, TrackCount = count,
                    LabelId = label?.LabelId ?? -1, LabelPicturePath = label?.LabelPicturePath
                };
            }),
            Group(GenreConnectionType.Year, "Years",
                tracks.Select(t => albumViewBusiness.AlbumFromCache(t.AlbumId)?.ReleaseYear ?? 0).Where(y => y > 0).Select(y => y.ToString()),
                (name, count) => new GenreConnectionItem
                {
                    ConnectionType = GenreConnectionType.Year, DisplayName = name, TrackCount = count, Year = int.Parse(name)
                })
        };

        ConnectionsGraph.SetData(genreId, genreName, groups);
        IsBusy = false;
    }

    private static GenreConnectionGroup Group(GenreConnectionType type, string title, IEnumerable<string> names,
        Func<string, int, GenreConnectionItem> item)
    {
        var counted = names
            .Where(n => !string.IsNullOrEmpty(n))
            .GroupBy(n => n, StringComparer.OrdinalIgnoreCase)
            .OrderByDescending(g => g.Count())
            .ToList();
        var items = counted.Take(12).Select(g => item(g.Key, g.Count())).ToList();
        return new GenreConnectionGroup { ConnectionType = type, Title = title, Items = items, TotalCount = counted.Count };
    }

    /// <summary>
    /// Opens the folder of the selected album in the file explorer.
    /// </summary>
    private void ExploreSelectedAlbumFolder()
    {
        var path = SelectedAlbum?.AlbumPath;
        if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return;
        Process.Start(new ProcessStartInfo("explorer.exe", $"\"{path}\"") { UseShellExecute = true });
    }

    /// <summary>
    /// The genres insights page: the key figures read the genres of the library, listed here when the
    /// page is shown before the genres page listed them.
    /// </summary>
    public Task LoadGenreInsightsAsync()
    {
        if (Genres == null)
            RefreshWithFilter();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Loads the tracks of the selected genre.
    /// </summary>
    public async Task SelectItem()
    {
        if (SelectedItem == null) return;
        var tracks = SelectedItem.ItemType == GenreStyleItemType.Style
            ? await ServiceLocator.Instance.TrackViewBusiness.GetTracksForGenreStyle(SelectedItem.Id)
            : await ServiceLocator.Instance.TrackViewBusiness.GetTracksForGenre(SelectedItem.Id);
        Tracks = new ObservableCollection<HeliumTrack>(tracks);
    }
}
