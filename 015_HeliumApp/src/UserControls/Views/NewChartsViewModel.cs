/*
 * Loads an album, artist or track chart from the statistics service for the selected entity, range
 * and date, and exposes the items, thumbnail objects, totals and a localized title for binding.
 * Each of the three selection setters starts LoadCurrentChartAsync without awaiting it. That
 * method runs one load at a time and folds any changes made meanwhile into a single follow-up
 * load. Each entity loader fetches the items, fills in empty names with translated placeholders,
 * gathers thumbnails from the caches, fetches totals, builds the title and then replaces the bound
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Helium.App.Dal.Repositories;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.UserControls.Views;

public class NewChartsViewModel : ViewModelBase
{
    /// <summary>
    /// The thumbnail loops stop only once the count exceeds this value, so a thumbnail list holds
    /// at most 44 entries: adding the 44th makes the count 44, which is greater than 43.
    /// </summary>
    private const int ThumbnailCount = 43;

    private DateTime _selectedDate = DateTime.Today;
    private ChartEntityType _selectedEntityType;
    private ChartRangeType _selectedRange;
    private string _title = string.Empty;
    private bool _isLoading;
    private string _totalLine1 = string.Empty;
    private string _totalLine2 = string.Empty;
    private string _totalLine3 = string.Empty;
    private bool _hasTotals;
    /// <summary>
    /// This is cleared at the start of every load and set again only when the loader finishes
    /// without throwing, so EnsureLoadedAsync retries after a failed load.
    /// </summary>
    private bool _hasLoaded;
    /// <summary>
    /// This is set when a selection changes while a load is running, and it is consumed in the
    /// finally block of LoadCurrentChartAsync.
    /// </summary>
    private bool _reloadPending;
    /// <summary>
    /// This holds the entity and range captured when the current load started, so the title
    /// reflects the chart that was actually requested and not a selection made during the await.
    /// </summary>
    private ChartEntityType _loadingEntityType;
    private ChartRangeType _loadingRange;

    private ObservableCollection<HeliumAlbum> _albumThumbnails = new();
    private ObservableCollection<AlbumChartItem> _albums = new();
    private ObservableCollection<HeliumArtist> _artistThumbnails = new();
    private ObservableCollection<ArtistChartItem> _artists = new();
    private ObservableCollection<HeliumArtist> _trackThumbnails = new();
    private ObservableCollection<TrackChartItem> _tracks = new();

    public ChartEntityType SelectedEntityType
    {
        get => _selectedEntityType;
        set
        {
            // Setting the same value again raises no notifications and starts no reload.
            if (_selectedEntityType == value) return;
            _selectedEntityType = value;
            OnPropertyChanged(nameof(SelectedEntityType));
            // The three visibility flags are computed from the entity, so their change
            // notifications have to be raised by hand here.
            OnPropertyChanged(nameof(IsAlbumsVisible));
            OnPropertyChanged(nameof(IsArtistsVisible));
            OnPropertyChanged(nameof(IsTracksVisible));
            _ = LoadCurrentChartAsync();
        }
    }

    public ChartRangeType SelectedRange
    {
        get => _selectedRange;
        set
        {
            if (_selectedRange == value) return;
            _selectedRange = value;
            OnPropertyChanged(nameof(SelectedRange));
            OnPropertyChanged(nameof(IsDatePickerVisible));
            _ = LoadCurrentChartAsync();
        }
    }

    /// <summary>
    /// Only these four calendar ranges use SelectedDate. The rolling and overall ranges ignore it,
    /// and the picker is hidden for them.
    /// </summary>
    public bool IsDatePickerVisible => _selectedRange is
        ChartRangeType.Daily or ChartRangeType.Weekly or ChartRangeType.Monthly or ChartRangeType.Yearly;

    public DateTime SelectedDate
    {
        get => _selectedDate;
        set
        {
            if (_selectedDate == value) return;
            _selectedDate = value;
            OnPropertyChanged(nameof(SelectedDate));
            // When a non-calendar range is selected, the new date is only stored. It takes effect
            // on the next load that uses a calendar range.
            if (IsDatePickerVisible)
            {
                _ = LoadCurrentChartAsync();
            }
        }
    }

    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            _isLoading = value;
            OnPropertyChanged(nameof(IsLoading));
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    public bool HasTotals
    {
        get => _hasTotals;
        set
        {
            _hasTotals = value;
            OnPropertyChanged(nameof(HasTotals));
        }
    }

    public string TotalLine1
    {
        get => _totalLine1;
        set
        {
            _totalLine1 = value;
            OnPropertyChanged(nameof(TotalLine1));
        }
    }

    public string TotalLine2
    {
        get => _totalLine2;
        set
        {
            _totalLine2 = value;
            OnPropertyChanged(nameof(TotalLine2));
        }
    }

    public string TotalLine3
    {
        get => _totalLine3;
        set
        {
            _totalLine3 = value;
            OnPropertyChanged(nameof(TotalLine3));
        }
    }

    public ObservableCollection<HeliumAlbum> AlbumThumbnails
    {
        get => _albumThumbnails;
        set
        {
            _albumThumbnails = value;
            OnPropertyChanged(nameof(AlbumThumbnails));
        }
    }

    public ObservableCollection<AlbumChartItem> Albums
    {
        get => _albums;
        set
        {
            _albums = value;
            OnPropertyChanged(nameof(Albums));
        }
    }

    public ObservableCollection<HeliumArtist> ArtistThumbnails
    {
        get => _artistThumbnails;
        set
        {
            _artistThumbnails = value;
            OnPropertyChanged(nameof(ArtistThumbnails));
        }
    }

    public ObservableCollection<ArtistChartItem> Artists
    {
        get => _artists;
        set
        {
            _artists = value;
            OnPropertyChanged(nameof(Artists));
        }
    }

    public ObservableCollection<HeliumArtist> TrackThumbnails
    {
        get => _trackThumbnails;
        set
        {
            _trackThumbnails = value;
            OnPropertyChanged(nameof(TrackThumbnails));
        }
    }

    public ObservableCollection<TrackChartItem> Tracks
    {
        get => _tracks;
        set
        {
            _tracks = value;
            OnPropertyChanged(nameof(Tracks));
        }
    }

    public bool IsAlbumsVisible => _selectedEntityType == ChartEntityType.Albums;
    public bool IsArtistsVisible => _selectedEntityType == ChartEntityType.Artists;
    public bool IsTracksVisible => _selectedEntityType == ChartEntityType.Tracks;

    public RelayCommand BrowseAlbumCommand { get; }
    public RelayCommand BrowseArtistCommand { get; }
    public RelayCommand BrowseTitleCommand { get; }

    public NewChartsViewModel()
    {
        // The command parameter must be a boxed int album id, because the cast throws for any
        // other type or for null.
        BrowseAlbumCommand = new RelayCommand(x => GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails((int)x, true));
        BrowseArtistCommand = new RelayCommand(x =>
        {
            // The artist is resolved by name from the cache, and an unknown name does nothing.
            var artist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByNameFromCache((string)x);
            if (artist != null)
                GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
        });
        BrowseTitleCommand = new RelayCommand(x => GeneralAppHelpers.GetMainWindow.ShowTrackDetails((int)x, true));
    }

    public async Task EnsureLoadedAsync()
    {
        // Once a load has finished, further calls return at once. Later selection changes reload
        // through the setters instead of through this method.
        if (_hasLoaded) return;
        await LoadCurrentChartAsync();
    }

    private async Task LoadCurrentChartAsync()
    {
        // Selection changes during a load are queued as one reload that starts when the load ends.
        if (IsLoading)
        {
            _reloadPending = true;
            return;
        }

        // The flag is raised before any await, so a selection change that arrives during the load
        // sees it and is queued instead of starting a second load.
        IsLoading = true;
        _reloadPending = false;
        // This is reset before loading, so an exception thrown by a loader leaves it false.
        _hasLoaded = false;

        try
        {
            // Entity and range are captured here so the title matches the loaded chart type.
            _loadingEntityType = _selectedEntityType;
            _loadingRange = _selectedRange;
            // The chart type is built from the live selection at this moment. For example, Tracks
            // with Weekly gives TrackWeekly.
            var chartType = BuildChartType(_selectedEntityType, _selectedRange);
            // An entity value outside the three cases loads nothing but is still marked as loaded.
            switch (_selectedEntityType)
            {
                case ChartEntityType.Albums:
                    await LoadAlbumChartAsync(chartType, _selectedDate);
                    break;
                case ChartEntityType.Artists:
                    await LoadArtistChartAsync(chartType, _selectedDate);
                    break;
                case ChartEntityType.Tracks:
                    await LoadTrackChartAsync(chartType, _selectedDate);
                    break;
            }

            _hasLoaded = true;
        }
        finally
        {
            // IsLoading is cleared before the pending check, so the follow-up call is not queued
            // again. The follow-up also runs if this load threw. Because it reads the current
            // selection, several changes made during one load produce exactly one extra load with
            // the latest values.
            IsLoading = false;
            if (_reloadPending)
            {
                _reloadPending = false;
                _ = LoadCurrentChartAsync();
            }
        }
    }

    private async Task LoadAlbumChartAsync(ChartTypes chartType, DateTime date)
    {
        var sb = ServiceLocator.Instance.StatisticsBusiness;

        // The result is enumerated twice below, and the placeholder names are written into the
        // returned items themselves.
        var res = await sb.GetAlbumCharts(chartType, date);

        foreach (var item in res)
        {
            if (string.IsNullOrEmpty(item.Name))
                item.Name = TranslationHelper.GetString("UntitledAlbum");
        }

        var thumbnails = new List<HeliumAlbum>();
        foreach (var item in res)
        {
            // Results with no album in the cache get no thumbnail, so there can be fewer
            // thumbnails than chart entries.
            var album = ServiceLocator.Instance.AlbumCache.GetById(item.Id);
            if (album != null)
            {
                thumbnails.Add(album);
            }
            if (thumbnails.Count > ThumbnailCount) break;
        }

        // The album, artist and track loaders all fetch totals through the same GetArtistTotals
        // call with the chart type.
        var totals = await sb.GetArtistTotals(chartType, date);
        UpdateTotals(totals, chartType);

        Title = ComposeTitle(_loadingEntityType, _loadingRange, date);

        // New collection instances replace the old ones, and the setters raise change
        // notifications so bound lists switch over in one step.
        Albums = new ObservableCollection<AlbumChartItem>(res);
        AlbumThumbnails = new ObservableCollection<HeliumAlbum>(thumbnails);
    }

    private async Task LoadArtistChartAsync(ChartTypes chartType, DateTime date)
    {
        var sb = ServiceLocator.Instance.StatisticsBusiness;

        var res = await sb.GetArtistCharts(chartType, date);

        foreach (var item in res)
        {
            if (string.IsNullOrEmpty(item.Name))
                item.Name = TranslationHelper.GetString("UntitledArtist");
        }

        var thumbnails = new List<HeliumArtist>();
        foreach (var item in res)
        {
            // Names already present are skipped using a case-insensitive comparison in the current
            // culture, so differently cased duplicates give one thumbnail. The cap is checked only
            // after a new name has been looked up.
            if (thumbnails.Find(x => x.ArtistName.Equals(item.Name, StringComparison.CurrentCultureIgnoreCase)) == null)
            {
                // Because empty names were replaced above, the placeholder text is what gets
                // looked up for untitled artists.
                var artist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByNameFromCache(item.Name);
                if (artist != null)
                    thumbnails.Add(artist);
                if (thumbnails.Count > ThumbnailCount) break;
            }
        }

        var totals = await sb.GetArtistTotals(chartType, date);
        UpdateTotals(totals, chartType);

        Title = ComposeTitle(_loadingEntityType, _loadingRange, date);

        Artists = new ObservableCollection<ArtistChartItem>(res);
        ArtistThumbnails = new ObservableCollection<HeliumArtist>(thumbnails);
    }

    private async Task LoadTrackChartAsync(ChartTypes chartType, DateTime date)
    {
        var sb = ServiceLocator.Instance.StatisticsBusiness;

        var res = await sb.GetTrackCharts(chartType, date);

        foreach (var item in res)
        {
            if (string.IsNullOrEmpty(item.Title))
                item.Title = TranslationHelper.GetString("UntitledTrack");
        }

        var thumbnails = new List<HeliumArtist>();
        // Track thumbnails are the artists of the tracks, deduplicated by the track's artist
        // string. Unlike the title, this string was not given a placeholder.
        foreach (var item in res)
        {
            if (thumbnails.Find(x => x.ArtistName.Equals(item.Artist, StringComparison.CurrentCultureIgnoreCase)) == null)
            {
                var artist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByNameFromCache(item.Artist);
                if (artist != null)
                    thumbnails.Add(artist);
                if (thumbnails.Count > ThumbnailCount) break;
            }
        }

        var totals = await sb.GetArtistTotals(chartType, date);
        UpdateTotals(totals, chartType);

        Title = ComposeTitle(_loadingEntityType, _loadingRange, date);

        Tracks = new ObservableCollection<TrackChartItem>(res);
        TrackThumbnails = new ObservableCollection<HeliumArtist>(thumbnails);
    }

    /// <summary>
    /// The three total lines are always filled in. HasTotals is true only for the twelve calendar
    /// chart types (daily, weekly, monthly and yearly for each entity), so totals for rolling and
    /// overall charts are computed but flagged as not shown.
    /// </summary>
    private void UpdateTotals(ChartTotals totals, ChartTypes chartType)
    {
        TotalLine1 = $"{TranslationHelper.GetString("UniqueArtists")}: {totals.UniqueArtists}";
        TotalLine2 = $"{TranslationHelper.GetString("TotalPlays")}: {totals.TotalPlays}";
        TotalLine3 = $"{TranslationHelper.GetString("TotalTracks")}: {totals.TotalTracks}";
        HasTotals = chartType is ChartTypes.ArtistDaily or ChartTypes.ArtistMonthly or
            ChartTypes.ArtistWeekly or ChartTypes.ArtistYearly or ChartTypes.TrackDaily or
            ChartTypes.TrackMonthly or ChartTypes.TrackWeekly or ChartTypes.TrackYearly or
            ChartTypes.AlbumDaily or ChartTypes.AlbumMonthly or ChartTypes.AlbumWeekly or
            ChartTypes.AlbumYearly;
    }

    /// <summary>
    /// This maps each of the 24 entity and range pairs to its chart type. Any other combination
    /// falls back to AlbumRollingThreeMonths.
    /// </summary>
    internal static ChartTypes BuildChartType(ChartEntityType entity, ChartRangeType range)
    {
        return (entity, range) switch
        {
            (ChartEntityType.Albums, ChartRangeType.Rolling3Months) => ChartTypes.AlbumRollingThreeMonths,
            (ChartEntityType.Albums, ChartRangeType.Rolling6Months) => ChartTypes.AlbumRollingSixMonths,
            (ChartEntityType.Albums, ChartRangeType.RollingYearly) => ChartTypes.AlbumRollingYearly,
            (ChartEntityType.Albums, ChartRangeType.Overall) => ChartTypes.AlbumOverall,
            (ChartEntityType.Albums, ChartRangeType.Daily) => ChartTypes.AlbumDaily,
            (ChartEntityType.Albums, ChartRangeType.Weekly) => ChartTypes.AlbumWeekly,
            (ChartEntityType.Albums, ChartRangeType.Monthly) => ChartTypes.AlbumMonthly,
            (ChartEntityType.Albums, ChartRangeType.Yearly) => ChartTypes.AlbumYearly,
            (ChartEntityType.Artists, ChartRangeType.Rolling3Months) => ChartTypes.ArtistRollingThreeMonths,
            (ChartEntityType.Artists, ChartRangeType.Rolling6Months) => ChartTypes.ArtistRollingSixMonths,
            (ChartEntityType.Artists, ChartRangeType.RollingYearly) => ChartTypes.ArtistRollingYearly,
            (ChartEntityType.Artists, ChartRangeType.Overall) => ChartTypes.ArtistOverall,
            (ChartEntityType.Artists, ChartRangeType.Daily) => ChartTypes.ArtistDaily,
            (ChartEntityType.Artists, ChartRangeType.Weekly) => ChartTypes.ArtistWeekly,
            (ChartEntityType.Artists, ChartRangeType.Monthly) => ChartTypes.ArtistMonthly,
            (ChartEntityType.Artists, ChartRangeType.Yearly) => ChartTypes.ArtistYearly,
            (ChartEntityType.Tracks, ChartRangeType.Rolling3Months) => ChartTypes.TrackRollingThreeMonths,
            (ChartEntityType.Tracks, ChartRangeType.Rolling6Months) => ChartTypes.TrackRollingSixMonths,
            (ChartEntityType.Tracks, ChartRangeType.RollingYearly) => ChartTypes.TrackRollingYearly,
            (ChartEntityType.Tracks, ChartRangeType.Overall) => ChartTypes.TrackOverall,
            (ChartEntityType.Tracks, ChartRangeType.Daily) => ChartTypes.TrackDaily,
            (ChartEntityType.Tracks, ChartRangeType.Weekly) => ChartTypes.TrackWeekly,
            (ChartEntityType.Tracks, ChartRangeType.Monthly) => ChartTypes.TrackMonthly,
            (ChartEntityType.Tracks, ChartRangeType.Yearly) => ChartTypes.TrackYearly,
            _ => ChartTypes.AlbumRollingThreeMonths
        };
    }

    private static int GetWeekNumber(DateTime date)
    {
        // Weeks start on Monday, and week 1 is the first week of the year with at least four days
        // in that year, using the current culture's calendar.
        return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
    }

    /// <summary>
    /// Rolling and overall ranges produce the entity name and a range label, while calendar ranges
    /// produce the localized "top ... for" text followed by the date part. For example, Yearly
    /// gives "&lt;TopArtistsFor text&gt;: &lt;year&gt;". A range value that is not listed yields an
    /// empty title.
    /// </summary>
    private static string ComposeTitle(ChartEntityType entity, ChartRangeType range, DateTime date)
    {
        var entityKey = entity switch
        {
            ChartEntityType.Albums => "Albums",
            ChartEntityType.Artists => "Artists",
            ChartEntityType.Tracks => "Tracks",
            _ => "Albums"
        };

        var topKey = entity switch
        {
            ChartEntityType.Albums => "TopAlbumsFor",
            ChartEntityType.Artists => "TopArtistsFor",
            ChartEntityType.Tracks => "TopTracksFor",
            _ => "TopAlbumsFor"
        };

        return range switch
        {
            ChartRangeType.Rolling3Months => $"{TranslationHelper.GetString(entityKey)}: {TranslationHelper.GetString("RollingThreeMonths")}",
            ChartRangeType.Rolling6Months => $"{TranslationHelper.GetString(entityKey)}: {TranslationHelper.GetString("RollingSixMonths")}",
            ChartRangeType.RollingYearly => $"{TranslationHelper.GetString(entityKey)}: {TranslationHelper.GetString("RollingYearly")}",
            ChartRangeType.Overall => $"{TranslationHelper.GetString(entityKey)}: {TranslationHelper.GetString("Overall")}",
            ChartRangeType.Daily => $"{TranslationHelper.GetString(topKey)}: {date.ToShortDateString()}",
            ChartRangeType.Weekly => ComposeTitleWeekly(topKey, date),
            ChartRangeType.Monthly => ComposeTitleMonthly(topKey, date),
            ChartRangeType.Yearly => $"{TranslationHelper.GetString(topKey)}: {date.Year}",
            _ => string.Empty
        };
    }

    /// <summary>
    /// The date range shown spans from the week start returned by FirstDateInWeek to seven days
    /// after it. For example, a start on the 3rd shows an end on the 10th.
    /// </summary>
    private static string ComposeTitleWeekly(string topKey, DateTime date)
    {
        var weekNumber = GetWeekNumber(date);
        var weekStart = date.FirstDateInWeek();
        var weekEnd = weekStart.AddDays(7);
        return $"{TranslationHelper.GetString(topKey)} {TranslationHelper.GetString("week")} {weekNumber}, {weekStart.ToShortDateString()}-{weekEnd.ToShortDateString()}";
    }

    private static string ComposeTitleMonthly(string topKey, DateTime date)
    {
        var monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(date.Month);
        // Only the first character is upper-cased, using the current culture, because some
        // cultures return month names in lowercase; for example, "mars" becomes "Mars".
        var properMonthName = char.ToUpper(monthName[0]) + monthName[1..];
        return $"{TranslationHelper.GetString(topKey)}: {properMonthName}, {date.Year}";
    }
}
