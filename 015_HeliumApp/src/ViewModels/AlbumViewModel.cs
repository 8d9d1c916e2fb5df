/*
 * Backs the album view's insights panel and a set of album-list helper commands. LoadInsightsAsync
 * builds a filtered album list and a last-played map off the UI thread, and every KPI count,
 * chart, genre bar, spotlight pick and carousel is then derived from those two shared fields, so
 * they must be loaded before any of those readers run. Heavy list work runs in Task.Run, and the
 * finished ObservableCollections are handed back through InvokeOnUiThread because the view binds
 * to them. Insight commands either navigate the main window or publish events, and the helper
 * commands toggle selection, favourites and multi-select state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Enumeration;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Types;
using Helium.App.Dal.Interfaces;
using Helium.Business.Interfaces;
using Helium.Core;
using OpenTK.Mathematics;
using SpotifyAPI.Web;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Controls.GridView;
using Helium.Models;

namespace Helium.App.ViewModels;

public partial class AlbumViewModel : Telerik.Windows.Controls.ViewModelBase
{
    /// <summary>
    /// One shared generator, used both for the spotlight pick and as the random sort key when
    /// shuffling the rediscover carousel.
    /// </summary>
    private static readonly Random _rng = new();

    #region Properties

    // --- Insights panel ---

    /// <summary>True when the "Explore This Collection" panel is visible.</summary>
    public bool InsightsVisible
    {
        get => _insightsVisible;
        // Raises the change notification on every assignment, even when the value is unchanged.
        set
        {
            _insightsVisible = value;
            OnPropertyChanged(() => InsightsVisible);
        }
    }

    // --- Columnar KPI data ---

    public ObservableCollection<GenreAlbumCount> TopGenres
    {
        get => _topGenres;
        set { _topGenres = value; OnPropertyChanged(() => TopGenres); }
    }

    public ObservableCollection<DecadeCount> AlbumsByDecade
    {
        get => _albumsByDecade;
        set { _albumsByDecade = value; OnPropertyChanged(() => AlbumsByDecade); }
    }

    #endregion

    #region Insights commands & init

    private void InitInsightsCommands()
    {
        // The spotlight commands do nothing while no spotlight album has been picked, which
        // happens when the insights album list is empty.
        PlaySpotlightCommand = new RelayCommand(_ =>
        {
            if (SpotlightAlbum != null)
            {
                GeneralAppHelpers.PlayAlbum(SpotlightAlbum.AlbumId);
            }
        });

        NavigateToSpotlightCommand = new RelayCommand(_ =>
        {
            if (SpotlightAlbum != null)
            {
                GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(SpotlightAlbum.AlbumId, true);
            }
        });

        RandomizeSpotlightCommand = new RelayCommand(_ =>
        {
            PickRandomSpotlight();
        });

        // Albums with no known release year (zero or below) are ignored, so the years view is
        // never opened for an invalid year.
        NavigateToSpotlightYearCommand = new RelayCommand(async _ =>
        {
            if (SpotlightAlbum == null || SpotlightAlbum.ReleaseYear <= 0)
            {
                return;
            }

            await GeneralAppHelpers.GetMainWindow.ShowYearsView(SpotlightAlbum.ReleaseYear, true);
        });

        // The command parameter is an enum member name as a string; a non-string or an unknown
        // name is ignored without error.
        NavigateWithFilterCommand = new RelayCommand(o =>
        {
            if (o is not string filterName)
            {
                return;
            }

            if (!Enum.TryParse<AlbumInsightsFilter>(filterName, out var filter))
            {
                return;
            }

            // TotalAlbums card — just close panel and show all without refresh
            if (filter == AlbumInsightsFilter.TotalAlbums)
            {
                InsightsVisible = false;
                GeneralAppHelpers.GetMainWindow.ShowAlbumsViewNoRefresh();
                return;
            }

            ApplyInsightsFilter(filter);
        });

        ShuffleRediscoverCommand = new RelayCommand(_ =>
        {
            _ = LoadRediscoverAlbumsAsync();
        });

        NavigateToAlbumCommand = new RelayCommand(o =>
        {
            if (o is not int albumId)
            {
                return;
            }

            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(albumId, true);
        });

        NavigateToGenreCommand = new RelayCommand(async o =>
        {
            if (o is not string genre)
            {
                return;
            }

            await GeneralAppHelpers.BrowseGenreInGenreView(genre);
        });

        BrowseInsightArtistCommand = new RelayCommand(ExecuteBrowseInsightArtist);

        // Keep thumbnail carousels in sync with art changes
        ServiceLocator.Instance.EventAggregator
            .Subscribe<AlbumPictureChangedEvent>(OnInsightsAlbumPictureChanged);
    }

    /// <summary>
    /// Runs on the UI thread because the carousels are bound collections. It matches on album id in
    /// both carousels, and re-raises SpotlightAlbum so bindings re-read the spotlight's picture.
    /// </summary>
    private void OnInsightsAlbumPictureChanged(AlbumPictureChangedEvent e)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            // Refresh rediscover carousel
            foreach (var item in RediscoverAlbums)
            {
                if (item.Album.AlbumId == e.AlbumId)
                {
                    item.RefreshPicture();
                }
            }

            // Refresh recently played carousel
            foreach (var item in RecentlyPlayedAlbums)
            {
                if (item.Album.AlbumId == e.AlbumId)
                {
                    item.RefreshPicture();
                }
            }

            // Refresh spotlight card's album picture
            if (SpotlightAlbum?.AlbumId == e.AlbumId)
            {
                OnPropertyChanged(() => SpotlightAlbum);
            }
        });
    }

    /// <summary>Loads insights data asynchronously and populates KPI properties.</summary>
    public async Task LoadInsightsAsync()
    {
        // Albums with an empty name are dropped. When either the global album filter or the volume
        // filter is set, only ids returned by NodeFilter for both values are kept, so the panel
        // reflects the same filtering as the album list.
        _insightsAlbums = await Task.Run(() =>
        {
            var albums = AlbumViewBusiness.GetAlbumsFromCacheWithExclusion()
                .Where(a => a.AlbumName != "").ToList();

            var activeFilter = HeliumGlobal.Instance.ActiveAlbumFilter;
            var activeLevel = HeliumGlobal.Instance.AlbumVolumeFilter;
            if (!string.IsNullOrEmpty(activeFilter) || !string.IsNullOrEmpty(activeLevel))
            {
                var allowed = NodeFilter.FilteredAlbumIds(activeFilter, activeLevel).ToHashSet();
                albums = [.. albums.Where(a => allowed.Contains(a.AlbumId))];
            }

            return albums;
        });

        // With no albums, every KPI keeps its previous value and _insightsLoaded stays false, so
        // the first-load block runs on a later call.
        if (_insightsAlbums.Count == 0)
        {
            return;
        }

        _lastPlayedMap = await AlbumViewBusiness.GetLastPlayedPerAlbumAsync();

        // Get genres once — derive both count and details from the same result
        var genreResult = await AlbumViewBusiness.GetGenreInsightsAsync(10);
        UniqueGenreCount = genreResult.TotalCount;
        BuildGenreBarWidths(genreResult.TopGenres);

        var hours = await AlbumViewBusiness.GetTotalHoursListenedAsync();
        TotalHoursListened = FormatHours(hours);
        FavouriteAlbumCount = _insightsAlbums.Count(a => a.IsFavourite);

        RefreshInsightsKpis();

        // Chart data is computed off the UI thread then published to the chart.
        await Task.Run(BuildDecadeChartData);

        // The spotlight, recently played and rediscover lists are built only on the first
        // successful load. The two list loads are started without being awaited.
        if (!_insightsLoaded)
        {
            _insightsLoaded = true;
            PickRandomSpotlight();
            _ = LoadInsightsListsAsync();
            _ = LoadRediscoverAlbumsAsync();
        }
    }

    /// <summary>Updates all KPI counts from the already-loaded _insightsAlbums list.</summary>
    private void RefreshInsightsKpis()
    {
        // Each cutoff is fixed once per call, so every count uses the same moment. An album with
        // no last-played entry counts only as never played. An album last played between 90 days
        // and a year ago falls into neither of the two dated counts.
        var now = DateTime.Now;
        var cutoff90 = now.AddDays(-90);
        var cutoff365 = now.AddYears(-1);

        TotalAlbumCount = _insightsAlbums.Count;
        NeverPlayedCount = _insightsAlbums.Count(a => !_lastPlayedMap.ContainsKey(a.AlbumId));
        PlayedLast90DaysCount = _insightsAlbums.Count(a => _lastPlayedMap.TryGetValue(a.AlbumId, out var d) && d > cutoff90);
        NotPlayedLastYearCount = _insightsAlbums.Count(a => _lastPlayedMap.TryGetValue(a.AlbumId, out var d) && d < cutoff365);
        MissingCoverArtCount = _insightsAlbums.Count(a => string.IsNullOrEmpty(a.AlbumPicturePath));
        // Top rated means a stored rating at or above the value TalrofenHelpers.UpsizeRating
        // returns for 9.
        TopRatedCount = _insightsAlbums.Count(a => a.Rating >= TalrofenHelpers.UpsizeRating(9));
    }

    /// <summary>Picks a random album for the spotlight.</summary>
    private void PickRandomSpotlight()
    {
        if (_insightsAlbums.Count == 0) { return; }

        // Next(Count) yields an index from 0 to Count - 1. For example, with 250 albums any index
        // from 0 to 249 can be picked.
        SpotlightAlbum = _insightsAlbums[_rng.Next(_insightsAlbums.Count)];
        SpotlightArtistDetails = BuildArtistDetailsForAlbum(SpotlightAlbum.AlbumId);
        // Falls back to 0 when the album has no resolvable artists.
        SpotlightArtistId = SpotlightArtistDetails.FirstOrDefault()?.ArtistId ?? 0;
    }

    /// <summary>
    /// Builds artist entries from the album-to-artist mapper. It returns an empty list when either
    /// cache is unavailable or the album is unmapped, and skips artist ids that the artist cache
    /// cannot resolve.
    /// </summary>
    private static List<HeliumArtistDetailItem> BuildArtistDetailsForAlbum(int albumId)
    {
        var artistCache = ServiceLocator.Instance.ArtistCache;
        var albumArtistCache = ServiceLocator.Instance.AlbumArtistMapperCache;

        if (artistCache == null || albumArtistCache == null)
        {
            return [];
        }

        var result = new List<HeliumArtistDetailItem>();
        if (!albumArtistCache.AlbumArtistMapper.TryGetValue(albumId, out var artistIds))
        {
            return result;
        }

        foreach (var artistId in artistIds)
        {
            var artist = artistCache.GetById(artistId);
            if (artist != null)
            {
                result.Add(new HeliumArtistDetailItem { ArtistId = artistId, Name = artist.ArtistName });
            }
        }

        // Functions are assigned to the collected artists by position. The loop stops at the
        // shorter of the two lists, so extra artists keep no function and extra functions are
        // ignored.
        if (albumArtistCache.CommandsDictionary.TryGetValue(albumId, out var functions))
        {
            var fnList = functions.ToList();
            for (var i = 0; i < result.Count && i < fnList.Count; i++)
            {
                result[i].Function = fnList[i];
            }
        }

        return result;
    }

    /// <summary>Builds the list for the recently-played carousel.</summary>
    private async Task LoadInsightsListsAsync()
    {
        var cutoff90 = DateTime.Now.AddDays(-90);

        // Takes at most the six most recently played albums from the last 90 days, newest first.
        // Each is labelled with a relative time such as "3 days ago".
        await Task.Run(() =>
        {
            var recent = _insightsAlbums
                .Where(a => _lastPlayedMap.TryGetValue(a.AlbumId, out var d) && d > cutoff90)
                .OrderByDescending(a => _lastPlayedMap[a.AlbumId])
                .Take(6)
                .Select(a => new AlbumInsightsItem
                {
                    Album = a,
                    LastPlayedRelative = FormatRelativeDate(_lastPlayedMap[a.AlbumId]),
                    ArtistDetails = BuildArtistDetailsForAlbum(a.AlbumId)
                })
                .ToList();

            // The finished collection replaces the property in one assignment, so the bound
            // carousel receives a single change notification.
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                var recentCollection = new ObservableCollection<AlbumInsightsItem>();
                foreach (var item in recent)
                {
                    recentCollection.Add(item);
                }
                RecentlyPlayedAlbums = recentCollection;
            });
        });
    }

    /// <summary>Computes decade chart data off the UI thread and publishes it back to the chart.</summary>
    private void BuildDecadeChartData()
    {
        // Integer division truncates the year to its decade: 1987 / 10 * 10 = 1980, which is
        // labelled "1980s". Albums without a release year are left out. The labels are sorted as
        // strings, which matches numeric order for four-digit years.
        var grouped = _insightsAlbums
            .Where(a => a.ReleaseYear > 0)
            .GroupBy(a => a.ReleaseYear / 10 * 10)
            .Select(g => new DecadeCount { Decade = $"{g.Key}s", Count = g.Count() })
            .OrderBy(d => d.Decade)
            .ToList();

        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            var decadeCollection = new ObservableCollection<DecadeCount>();
            foreach (var item in grouped)
            {
                decadeCollection.Add(item);
            }
            AlbumsByDecade = decadeCollection;
        });
    }

    /// <summary>Applies an insights filter by navigating the albums view to show only matching albums.</summary>
    private void ApplyInsightsFilter(AlbumInsightsFilter filter)
    {
        // Hides the panel and publishes the chosen filter as an event instead of changing the list
        // directly.
        InsightsVisible = false;

        EventAggregator.Publish(new AlbumInsightsFilterEvent { Filter = filter });
    }

    /// <summary>Returns the album IDs matching the given insights filter.</summary>
    public IEnumerable<int> GetInsightsFilterAlbumIds(AlbumInsightsFilter filter)
    {
        // Sequences are lazy and read _insightsAlbums and _lastPlayedMap when enumerated. For a
        // filter not listed here, including TotalAlbums, the method returns null rather than an
        // empty sequence.
        var now = DateTime.Now;

        return filter switch
        {
            AlbumInsightsFilter.NeverPlayed =>
                _insightsAlbums.Where(a => !_lastPlayedMap.ContainsKey(a.AlbumId))
                    .Select(a => a.AlbumId),
            AlbumInsightsFilter.PlayedLast90Days =>
                _insightsAlbums.Where(a => _lastPlayedMap.TryGetValue(a.AlbumId, out var d) && d > now.AddDays(-90))
                    .Select(a => a.AlbumId),
            AlbumInsightsFilter.NotPlayedLastYear =>
                _insightsAlbums.Where(a => _lastPlayedMap.TryGetValue(a.AlbumId, out var d) && d < now.AddYears(-1))
                    .Select(a => a.AlbumId),
            AlbumInsightsFilter.RecentlyPlayed =>
                _insightsAlbums.Where(a => _lastPlayedMap.ContainsKey(a.AlbumId))
                    .OrderByDescending(a => _lastPlayedMap[a.AlbumId])
                    .Select(a => a.AlbumId),
            _ => null
        };
    }

    /// <summary>Populates genre data from a pre-fetched result — no extra DB call.</summary>
    private void BuildGenreBarWidths(List<GenreAlbumCount> genres)
    {
        if (genres.Count == 0)
        {
            return;
        }

        // Example: with 500 albums and top-ten counts summing to 420, an "Other" bar of 80 is
        // added. When the sum reaches or exceeds the album count, no "Other" bar appears.
        var topTen = genres.Take(10).ToList();

        var topTenTotal = topTen.Sum(g => g.Count);
        // "Other" is whatever the album count leaves after the top ten. It is added only when that
        // remainder is positive.
        var otherCount = _insightsAlbums.Count - topTenTotal;
        var all = new List<GenreAlbumCount>(topTen);
        if (otherCount > 0)
        {
            all.Add(new GenreAlbumCount { Genre = "Other", Count = otherCount });
        }

        // Bars are scaled against the largest count, including "Other", and capped at 0.9 of the
        // full width. For example, with a maximum of 120, a genre with 60 albums gets 60 / 120 *
        // 0.9 = 0.45.
        var max = all.Max(g => g.Count);
        foreach (var g in all)
        {
            g.BarWidth = max > 0 ? ((double)g.Count / max) * 0.9 : 0;
        }

        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            var collection = new ObservableCollection<GenreAlbumCount>();
            foreach (var item in all)
            {
                collection.Add(item);
            }
            TopGenres = collection;
        });
    }

    /// <summary>Opens the details of the artist with the given name.</summary>
    private async void ExecuteBrowseInsightArtist(object parameter)
    {
        if (parameter is not string artistName)
        {
            return;
        }

        // Looks the artist up by name; when no artist is found, nothing is opened.
        var artist = await ArtistViewBusiness.GetSpecificArtist(artistName);
        if (artist != null)
        {
            GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
        }
    }

    private async Task LoadRediscoverAlbumsAsync()
    {
        await Task.Run(() =>
        {
            // Sorting by a random key shuffles the list, and the first six are kept. Each item is
            // flagged as never played when it has no last-played entry.
            var shuffled = _insightsAlbums
                .OrderBy(_ => _rng.Next())
                .Take(6)
                .Select(a => new AlbumInsightsItem
                {
                    Album = a,
                    IsNeverPlayed = !_lastPlayedMap.ContainsKey(a.AlbumId),
                    ArtistDetails = BuildArtistDetailsForAlbum(a.AlbumId)
                })
                .ToList();

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                var rediscovered = new ObservableCollection<AlbumInsightsItem>();
                foreach (var item in shuffled)
                {
                    rediscovered.Add(item);
                }
                RediscoverAlbums = rediscovered;
            });
        });
    }

    private static string FormatHours(double hours)
    {
        // Values of 1000 and above are shown in thousands with at most one decimal: 1234 becomes
        // "1.2k", and 87.4 stays "87.4".
        return hours >= 1000 ? $"{hours / 1000:0.#}k" : $"{hours:0.#}";
    }

    /// <summary>
    /// Each bucket truncates toward zero. For example, 20 days gives 20 / 7 = "2 weeks ago", 75
    /// days gives 75 / 30 = "2 months ago", and anything from 24 to 48 hours is "Yesterday".
    /// </summary>
    private static string FormatRelativeDate(DateTime lastPlayed)
    {
        var diff = DateTime.Now - lastPlayed;

        if (diff.TotalMinutes < 60)
        {
            return $"{(int)diff.TotalMinutes} min ago";
        }

        if (diff.TotalHours < 24)
        {
            return $"{(int)diff.TotalHours} hours ago";
        }

        if (diff.TotalDays < 2)
        {
            return "Yesterday";
        }

        if (diff.TotalDays < 7)
        {
            return $"{(int)diff.TotalDays} days ago";
        }

        if (diff.TotalDays < 30)
        {
            return $"{(int)(diff.TotalDays / 7)} weeks ago";
        }

        if (diff.TotalDays < 365)
        {
            return $"{(int)(diff.TotalDays / 30)} months ago";
        }

        return $"{(int)(diff.TotalDays / 365)} years ago";
    }

    #endregion

    #region Helper

    /// <summary>
    ///     Executes the changing albumpicture
    /// </summary>
    private void ExecuteChangeAlbumPictureCommand(object a)
    {
        // Picture changes are blocked unless UnlockPartymode allows them. The command runs only
        // when a selected album is set, and it passes _selectedAlbumId.
        if (!GeneralAppHelpers.UnlockPartymode())
        {
            return;
        }

        if (_selectedAlbum != null)
        {
            ChangePictureCommand.Execute(_selectedAlbumId);
        }
    }

    /// <summary>
    ///     Executes the download
    /// </summary>
    private void ExecuteDownloadAlbumPictureCommand(object a)
    {
        if (!GeneralAppHelpers.UnlockPartymode())
        {
            return;
        }

        if (_selectedAlbum != null)
        {
            DownloadAlbumPictureCommand.Execute(_selectedAlbumId);
        }
    }

    /// <summary>
    /// Flips multi-select and mirrors the new state to HeliumGlobal and the styles, then publishes
    /// a redraw so the album view picks it up.
    /// </summary>
    private void ExecuteEnableMultiSelectCommand(object a)
    {
        EnableMultiSelect = !EnableMultiSelect;
        HeliumGlobal.Instance.MultiSelectAlbums = EnableMultiSelect;
        StyleHelper.UpdateMultiSelect(EnableMultiSelect);

        EventAggregator.Publish(new RedrawAlbumViewEvent());
    }

    /// <summary>
    /// Selects all Albums that where found
    /// </summary>
    private void ExecuteSelectAll(object a)
    {
        // Marks every album in _albums, not only those currently visible.
        foreach (var album in _albums)
        {
            album.IsSelected = true;
        }
    }

    /// <summary>
    /// Deselects all Albums
    /// </summary>
    private void ExecuteDeselctAll(object a)
    {
        foreach (var album in _albums)
        {
            album.IsSelected = false;
        }
    }

    private async void ExecuteCreateCollection(object o)
    {
        await ExecuteNewCollection(o);
    }

    private async void ExecuteSetNewReleasetypeGenres(object o)
    {
        await ExecuteSetReleaseType(o);
    }

    /// <summary>
    ///     Executed when a scroll-to-letter item is clicked
    /// </summary>
    private void ExecuteScrollToLetter(object o)
    {
        // The parameter must be the letter as a string; it is cast directly.
        ScrollToLetterAction.Invoke((string)o);
    }

    /// <summary>
    ///     Executed when an album is selected
    /// </summary>
    private async void ExecuteAlbumSelectedCommand(object o)
    {
        // When the parameter is not a grid row, or the row has no album, the id falls back to 0
        // before the cover lighting is updated.
        var grid = o as GridViewRow;
        _selectedAlbumId = ((HeliumAlbum)grid?.DataContext)?.AlbumId ?? 0;

        await GeneralAppHelpers.GetMainWindow.UpdateCoverSelectLightEarly(_selectedAlbumId);
    }

    /// <summary>
    ///     Executed when favourite button changes
    /// </summary>
    private void ExecuteToggleFavouriteCommand(object o)
    {
        if (!GeneralAppHelpers.UnlockPartymode())
        {
            return;
        }

        // The parameter is cast directly to SetFavouriteHolder, which carries the album id and the
        // new favourite state.
        var parameters = (SetFavouriteHolder)o;

        AlbumViewBusiness.SetAlbumFavourite(parameters.Id, parameters.State);

        // Notify other views
        EventAggregator.PublishAsync(new AlbumFavouriteChangedSoftEvent
        {
            AlbumId = parameters.Id,
            IsFavourite = parameters.State
        });
    }
    #endregion
}
