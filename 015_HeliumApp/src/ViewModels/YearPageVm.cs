using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Models;

namespace Helium.App.ViewModels;

/// <summary>
/// The years page: the years of the library (year-view business), the selected year and its tracks (track-view
/// business); the page's shared album view model lists the year's albums.
/// </summary>
public class YearPageVm : Telerik.Windows.Controls.ViewModelBase
{
    private ObservableCollection<HeliumYear> _years;
    private ObservableCollection<HeliumTrack> _tracks = new ObservableCollection<HeliumTrack>();
    private HeliumYear _selectedItem;
    private YearView _activeView = YearView.Albums;
    private bool _isBusy;

    /// <summary>
    /// The page that shows this view model.
    /// </summary>
    public YearPageVm(IStatusbar page) : this()
    {
        Page = page;
    }

    /// <summary>
    /// The years page's view model; a changed option may switch between the simple and the advanced
    /// filter, so the page is told to show the right one.
    /// </summary>
    public YearPageVm()
    {
        ServiceLocator.Instance.EventAggregator.Subscribe<OptionsUpdatedEvent>(_ => ToggleFilterAction?.Invoke());
    }

    /// <summary>
    /// Raised when the page must show or hide its advanced filter again.
    /// </summary>
    public event Action ToggleFilterAction;

    private string _filterString = string.Empty;
    private int _insightYear = -1;

    /// <summary>
    /// The text the years are filtered by (part of the year's number).
    /// </summary>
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
    /// The album selected in the year's album list, -1 when none is.
    /// </summary>
    public int SelectedAlbumId => SelectedAlbum?.AlbumId ?? -1;

    /// <summary>
    /// The connections of the selected year, filled by <see cref="LoadYearConnectionsAsync"/>.
    /// </summary>
    public YearConnectionsGraph ConnectionsGraph { get; } = new YearConnectionsGraph();

    public IStatusbar Page { get; }

    /// <summary>
    /// Raised with true while a year loads and with false when it is shown.
    /// </summary>
    public event Action<bool> SetAnimationState;

    public ObservableCollection<HeliumYear> Years
    {
        get => _years;
        set
        {
            _years = value;
            OnPropertyChanged(nameof(Years));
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

    public HeliumYear SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged(nameof(SelectedItem));
        }
    }

    public HeliumAlbum SelectedAlbum { get; set; }

    public YearView ActiveView
    {
        get => _activeView;
        set
        {
            _activeView = value;
            OnPropertyChanged(nameof(ActiveView));
        }
    }


    private bool _isWideLayout;
    private bool _isYearInsightWideLayout;

    /// <summary>
    /// Set by the years insights view from its width (above 1240 is wide).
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
    /// Set by the insight view of the selected year from its width (above 1240 is wide).
    /// </summary>
    public bool IsYearInsightWideLayout
    {
        get => _isYearInsightWideLayout;
        set
        {
            _isYearInsightWideLayout = value;
            OnPropertyChanged(nameof(IsYearInsightWideLayout));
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

    /// <summary>
    /// Loads the years of the library; the bound list fills when they arrive.
    /// </summary>
    public async Task Refresh()
    {
        var years = await ServiceLocator.Instance.Resolve<IYearViewBusiness>().GetYearsAsync();
        if (!string.IsNullOrEmpty(FilterString))
            years = years.Where(y => y.Year.ToString().Contains(FilterString)).ToList();
        Years = new ObservableCollection<HeliumYear>(years);
    }

    public Task RefreshAsync() => Refresh();

    public Task RefreshWithFilterAsync() => Refresh();

    /// <summary>
    /// The insight of one year: its tracks, read again only for another year or after the cache
    /// was invalidated.
    /// </summary>
    public async Task LoadYearInsightAsync(int year)
    {
        if (_insightYear == year) return;
        IsBusy = true;
        var tracks = await ServiceLocator.Instance.TrackViewBusiness.GetTracksForYear(year);
        Tracks = new ObservableCollection<HeliumTrack>(tracks);
        _insightYear = year;
        IsBusy = false;
    }

    public void InvalidateYearInsightCache()
    {
        _insightYear = -1;
    }

    /// <summary>
    /// The year's connections: the artists, genres and labels of its tracks, the most frequent first
    /// (at most twelve each), with the library's ids and pictures where it holds them.
    /// </summary>
    public async Task LoadYearConnectionsAsync(int year)
    {
        IsBusy = true;
        var tracks = await ServiceLocator.Instance.TrackViewBusiness.GetTracksForYear(year);

        var artists = ServiceLocator.Instance.ArtistCache.Data.Values
            .GroupBy(a => a.ArtistName ?? string.Empty, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
        var labels = ServiceLocator.Instance.LabelCache.Data.Values
            .GroupBy(l => l.LabelName ?? string.Empty, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
        var genres = ServiceLocator.Instance.GenreViewBusiness.GetGenres()
            .GroupBy(g => g.Genre ?? string.Empty, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
        var albumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;

        var groups = new List<YearConnectionGroup>
        {
            Group(YearConnectionType.Artist, "Artists", tracks.Select(t => t.Artist), (name, count) =>
            {
                artists.TryGetValue(name, out var artist);
                return new YearConnectionItem
                {
                    ConnectionType = YearConnectionType.Artist, DisplayName = name, TrackCount = count,
                    ArtistId = artist?.ArtistId ?? -1, ArtistPicturePath = artist?.ArtistPicturePath
                };
            }),
            Group(YearConnectionType.Genre, "Genres", tracks.Select(t => t.Genre), (name, count) =>
            {
                genres.TryGetValue(name, out var genre);
                return new YearConnectionItem
                {
                    ConnectionType = YearConnectionType.Genre, DisplayName = name, TrackCount = count, GenreId = genre?.Id ?? -1
                };
            }),
            Group(YearConnectionType.Label, "Labels", tracks.Select(t => albumViewBusiness.AlbumFromCache(t.AlbumId)?.AlbumLabel), (name, count) =>
            {
                labels.TryGetValue(name, out var label);
                return new YearConnectionItem
                {
                    ConnectionType = YearConnectionType.Label, DisplayName = name, TrackCount = count,
                    LabelId = label?.LabelId ?? -1, LabelPicturePath = label?.LabelPicturePath
                };
            })
        };

        ConnectionsGraph.SetData(year, groups);
        IsBusy = false;
    }

    private static YearConnectionGroup Group(YearConnectionType type, string title, IEnumerable<string> names,
        Func<string, int, YearConnectionItem> item)
    {
        var counted = names
            .Where(n => !string.IsNullOrEmpty(n))
            .GroupBy(n => n, StringComparer.OrdinalIgnoreCase)
            .OrderByDescending(g => g.Count())
            .ToList();
        var items = counted.Take(12).Select(g => item(g.Key, g.Count())).ToList();
        return new YearConnectionGroup { ConnectionType = type, Title = title, Items = items, TotalCount = counted.Count };
    }

    /// <summary>
    /// The years insights page: the key figures read the years of the library, loaded here when the
    /// page is shown before the years page loaded them.
    /// </summary>
    public async Task LoadYearInsightsAsync()
    {
        if (Years != null) return;
        IsBusy = true;
        await Refresh();
        IsBusy = false;
    }

    /// <summary>
    /// The covers a spotlight composition shows: existing files only, each once, at most four (the
    /// composition's two by two grid).
    /// </summary>
    public static IEnumerable<string> NormalizeSpotlightImages(IEnumerable<string> imagePaths)
    {
        return imagePaths
            .Where(p => !string.IsNullOrEmpty(p) && File.Exists(p))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Take(4)
            .ToList();
    }

    /// <summary>
    /// Loads the tracks of the selected year.
    /// </summary>
    public async Task SelectItem()
    {
        if (SelectedItem == null) return;
        var tracks = await ServiceLocator.Instance.TrackViewBusiness.GetTracksForYear(SelectedItem.Year);
        Tracks = new ObservableCollection<HeliumTrack>(tracks);
    }
}
