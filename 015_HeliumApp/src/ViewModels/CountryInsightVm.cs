/*
 * Builds country statistics for an insights panel from in-memory caches reached through
 * ServiceLocator. It selects the artists whose Country matches, then the albums whose first mapped
 * artist is one of them, and derives labels, track counts, genres and decades from those.
 * LoadInsightsAsync fills every bound collection in one pass, stores the album pool, and then
 * awaits ShuffleReleasesAsync. That method draws up to six random albums on a worker thread and
 * assigns Releases through the UI-thread helper. The id and name lists saved by a load feed the
 * three "all" commands. The per-item commands call HideInsightsAction before asking the main
 * window to show details.
 */
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Types;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.ViewModels;

/// <summary>
/// All counts and breakdowns describe only the country passed to the most recent LoadInsightsAsync
/// call; nothing recomputes when the caches change afterwards.
/// </summary>
public class CountryInsightVm : ViewModelBase
{
    private string _countryName = string.Empty;
    private int _totalAlbums;
    private int _totalArtists;
    private int _totalLabels;
    private string _topGenreName = string.Empty;
    private bool _isWideLayout;
    private ObservableCollection<CountryArtistItem> _topArtists;
    private ObservableCollection<CountryArtistBarItem> _topArtistsBreakdown;
    private ObservableCollection<CountryLabelItem> _labelsBreakdown;
    private ObservableCollection<CountryGenreItem> _genreBreakdown;
    private ObservableCollection<CountryDecadeItem> _decadesBreakdown;
    private ObservableCollection<CountryInsightAlbumItem> _releases;
    private ObservableCollection<string> _spotlightAlbumImages = new();
    private string _spotlightSubtitle = string.Empty;
    /// <summary>
    /// These three lists are read by the "all" navigation commands. Each load assigns new list
    /// objects rather than mutating them, so an event published earlier keeps the lists it was
    /// given.
    /// </summary>
    private List<int> _countryArtistIds = new();
    private List<int> _countryAlbumIds = new();
    private List<string> _countryLabelNames = new();
    /// <summary>
    /// Pool for ShuffleReleasesAsync; it stays empty until a load runs, so an earlier shuffle
    /// produces an empty Releases collection.
    /// </summary>
    private List<HeliumAlbum> _countryAlbums = new();
    /// <summary>
    /// Shared by every shuffle; LoadInsightsAsync uses its own local Random for the spotlight
    /// images instead.
    /// </summary>
    private readonly Random _rng = new();

    public string CountryName
    {
        get => _countryName;
        set
        {
            _countryName = value;
            OnPropertyChanged(() => CountryName);
        }
    }
    public int TotalAlbums
    {
        get => _totalAlbums;
        set
        {
            _totalAlbums = value;
            OnPropertyChanged(() => TotalAlbums);
        }
    }
    public int TotalArtists
    {
        get => _totalArtists;
        set
        {
            _totalArtists = value;
            OnPropertyChanged(() => TotalArtists);
        }
    }
    public int TotalLabels
    {
        get => _totalLabels;
        set
        {
            _totalLabels = value;
            OnPropertyChanged(() => TotalLabels);
        }
    }
    public string TopGenreName
    {
        get => _topGenreName;
        set
        {
            _topGenreName = value;
            OnPropertyChanged(() => TopGenreName);
        }
    }
    public bool IsWideLayout
    {
        get => _isWideLayout;
        set
        {
            _isWideLayout = value;
            OnPropertyChanged(() => IsWideLayout);
            // ArtistCardSize is derived from this flag, so its change is raised here as well,
            // otherwise bindings would keep the old size.
            OnPropertyChanged(() => ArtistCardSize);
        }
    }
    /// <summary>
    /// 180 in wide layout, otherwise double.NaN, which WPF treats as Auto when bound to a Width or
    /// Height.
    /// </summary>
    public double ArtistCardSize => _isWideLayout ? 180 : double.NaN;

    public ObservableCollection<CountryArtistItem> TopArtists
    {
        get => _topArtists;
        set { _topArtists = value; OnPropertyChanged(() => TopArtists); }
    }
    public ObservableCollection<CountryArtistBarItem> TopArtistsBreakdown
    {
        get => _topArtistsBreakdown;
        set { _topArtistsBreakdown = value; OnPropertyChanged(() => TopArtistsBreakdown); }
    }
    public ObservableCollection<CountryLabelItem> LabelsBreakdown
    {
        get => _labelsBreakdown;
        set { _labelsBreakdown = value; OnPropertyChanged(() => LabelsBreakdown); }
    }
    public ObservableCollection<CountryGenreItem> GenreBreakdown
    {
        get => _genreBreakdown;
        set { _genreBreakdown = value; OnPropertyChanged(() => GenreBreakdown); }
    }
    public ObservableCollection<CountryDecadeItem> DecadesBreakdown
    {
        get => _decadesBreakdown;
        set { _decadesBreakdown = value; OnPropertyChanged(() => DecadesBreakdown); }
    }
    public ObservableCollection<CountryInsightAlbumItem> Releases
    {
        get => _releases;
        set { _releases = value; OnPropertyChanged(() => Releases); }
    }
    public ObservableCollection<string> SpotlightAlbumImages
    {
        get => _spotlightAlbumImages;
        set { _spotlightAlbumImages = value; OnPropertyChanged(() => SpotlightAlbumImages); }
    }
    public string SpotlightSubtitle
    {
        get => _spotlightSubtitle;
        set
        {
            _spotlightSubtitle = value;
            OnPropertyChanged(() => SpotlightSubtitle);
        }
    }

    public RelayCommand NavigateToArtistCommand { get; private set; }
    public RelayCommand NavigateToLabelCommand { get; private set; }
    public RelayCommand NavigateToGenreCommand { get; private set; }
    public RelayCommand NavigateToAlbumCommand { get; private set; }
    public RelayCommand NavigateToAllAlbumsCommand { get; private set; }
    public RelayCommand NavigateToAllArtistsCommand { get; private set; }
    public RelayCommand NavigateToAllLabelsCommand { get; private set; }
    public RelayCommand NavigateToTopGenreCommand { get; private set; }
    public RelayCommand ShuffleReleasesCommand { get; private set; }

    /// <summary>
    /// Optional callback supplied by the owner and invoked just before navigating to a detail view;
    /// when null, navigation proceeds without hiding anything.
    /// </summary>
    public Action? HideInsightsAction { get; set; }

    public CountryInsightVm()
    {
        // Accepts an int artist id or an artist name. A name is resolved by a case-insensitive
        // scan of ArtistCache, and the first match wins. An unknown name or any other parameter
        // type returns before the panel is hidden.
        NavigateToArtistCommand = new RelayCommand(o =>
        {
            int artistId;
            if (o is int id) artistId = id;
            else if (o is string name)
            {
                var artist = ServiceLocator.Instance.ArtistCache.Data.Values.FirstOrDefault(a =>
                    a.ArtistName.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (artist == null) return;
                artistId = artist.ArtistId;
            }
            else return;
            HideInsightsAction?.Invoke();
            GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artistId, true);
        });

        NavigateToLabelCommand = new RelayCommand(o =>
        {
            // Labels are looked up by name only. When no cached label matches, neither the hide
            // callback nor navigation runs.
            if (o is not string labelName) return;
            var label = ServiceLocator.Instance.LabelCache.Data.Values
                .FirstOrDefault(l => l.LabelName.Equals(labelName, StringComparison.OrdinalIgnoreCase));
            if (label != null)
            {
                HideInsightsAction?.Invoke();
                GeneralAppHelpers.GetMainWindow.ShowLabelDetails(label.LabelId, true);
            }
        });

        NavigateToGenreCommand = new RelayCommand(async o =>
        {
            // A non-string parameter is ignored; a string is passed on to the genres view
            // unchecked.
            if (o is not string genre) return;
            HideInsightsAction?.Invoke();
            await GeneralAppHelpers.GetMainWindow.ShowGenresView(genre, true);
        });

        NavigateToAlbumCommand = new RelayCommand(o =>
        {
            // Only a boxed int is accepted, so a bound album id of another numeric type does
            // nothing.
            if (o is not int albumId) return;
            HideInsightsAction?.Invoke();
            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(albumId, true);
        });

        NavigateToAllAlbumsCommand = new RelayCommand(_ =>
        {
            // The albums view is created before the filter event is published, so it exists when
            // the event goes out. TargetView selects which view the filter is meant for. Unlike
            // the item commands, these three "all" commands do not call HideInsightsAction.
            ServiceLocator.Instance.NavigationService.EnsureAlbumViewCreated();
            ServiceLocator.Instance.EventAggregator.Publish(new CountryFilterEvent
            {
                Country = CountryName,
                AlbumIds = _countryAlbumIds,
                ArtistIds = _countryArtistIds,
                LabelNames = _countryLabelNames,
                TargetView = CountryFilterTargetView.Albums
            });
        });

        NavigateToAllArtistsCommand = new RelayCommand(_ =>
        {
            // Same filter payload as the albums command, aimed at the artists view.
            ServiceLocator.Instance.NavigationService.EnsureArtistViewCreated();
            ServiceLocator.Instance.EventAggregator.Publish(new CountryFilterEvent
            {
                Country = CountryName,
                AlbumIds = _countryAlbumIds,
                ArtistIds = _countryArtistIds,
                LabelNames = _countryLabelNames,
                TargetView = CountryFilterTargetView.Artists
            });
        });

        NavigateToAllLabelsCommand = new RelayCommand(_ =>
        {
            // Same filter payload again, aimed at the labels view.
            ServiceLocator.Instance.NavigationService.EnsureLabelViewCreated();
            ServiceLocator.Instance.EventAggregator.Publish(new CountryFilterEvent
            {
                Country = CountryName,
                AlbumIds = _countryAlbumIds,
                ArtistIds = _countryArtistIds,
                LabelNames = _countryLabelNames,
                TargetView = CountryFilterTargetView.Labels
            });
        });

        NavigateToTopGenreCommand = new RelayCommand(async o =>
        {
            // A string parameter takes priority, otherwise the last computed TopGenreName is used.
            // An empty result does nothing, which is the case before any load found a genre.
            var genre = o as string ?? TopGenreName;
            if (string.IsNullOrEmpty(genre)) return;
            HideInsightsAction?.Invoke();
            await GeneralAppHelpers.GetMainWindow.ShowGenresView(genre, true);
        });

        // The returned task is discarded, so the command returns immediately while the shuffle
        // runs.
        ShuffleReleasesCommand = new RelayCommand(_ => _ = ShuffleReleasesAsync());
    }

    /// <summary>
    /// Resolves an album's artists through the album-artist mapper in mapper order. Ids missing
    /// from ArtistCache are skipped, and an unmapped album yields an empty list.
    /// CountryInsightAlbumItem.PrimaryArtistId relies on the first entry.
    /// </summary>
    private static List<HeliumArtistDetailItem> BuildArtistDetailsForAlbum(int albumId)
    {
        var result = new List<HeliumArtistDetailItem>();

        if (!ServiceLocator.Instance.AlbumArtistMapperCache.AlbumArtistMapper.TryGetValue(albumId, out var artistIds))
            return result;

        foreach (var artistId in artistIds)
        {
            var artist = ServiceLocator.Instance.ArtistCache.GetById(artistId);
            if (artist != null)
                result.Add(new HeliumArtistDetailItem { ArtistId = artist.ArtistId, Name = artist.ArtistName });
        }

        return result;
    }

    public async Task LoadInsightsAsync(string country)
    {
        // Country matching below is ordinal and case-insensitive, so "france" and "France" select
        // the same artists.
        CountryName = country;

        var artistCache = ServiceLocator.Instance.ArtistCache;
        var labelCache = ServiceLocator.Instance.LabelCache;
        var albumCache = ServiceLocator.Instance.AlbumCache;
        var mapperCache = ServiceLocator.Instance.AlbumArtistMapperCache.AlbumArtistMapper;
        var trackCache = ServiceLocator.Instance.TracksCache;

        var countryArtists = artistCache.Data.Values
            .Where(a => string.Equals(a.Country, country, StringComparison.OrdinalIgnoreCase))
            .ToList();

        // The set gives constant-time membership tests in the album and track scans below.
        var artistIds = new HashSet<int>(countryArtists.Select(a => a.ArtistId));
        TotalArtists = countryArtists.Count;
        _countryArtistIds = artistIds.ToList();

        // An album belongs to the country only when it has a name and its first mapped artist is a
        // country artist; artists later in the mapped list do not qualify it. An empty mapped list
        // yields id 0 from FirstOrDefault.
        var countryAlbums = albumCache.Data.Values
            .Where(a => !string.IsNullOrEmpty(a.AlbumName)
                && mapperCache.TryGetValue(a.AlbumId, out var mappedIds)
                && artistIds.Contains(mappedIds.FirstOrDefault()))
            .ToList();

        var albumIds = countryAlbums.Select(a => a.AlbumId).ToList();
        TotalAlbums = countryAlbums.Count;
        _countryAlbumIds = albumIds;

        // Distinct uses the default ordinal, case-sensitive string comparison, so "Abc" and "abc"
        // count as two labels here and in Top Labels.
        var distinctLabelNames = countryAlbums
            .Select(a => a.AlbumLabel)
            .Where(l => !string.IsNullOrEmpty(l))
            .Distinct()
            .ToList();
        TotalLabels = distinctLabelNames.Count;
        _countryLabelNames = distinctLabelNames;

        var rng = new Random();
        // Six random albums that have a picture path; fewer are taken when the country has fewer.
        var imagePathCandidates = countryAlbums
            .Where(a => !string.IsNullOrEmpty(a.AlbumPicturePath))
            .OrderBy(_ => rng.Next())
            .Take(6)
            .Select(a => a.AlbumPicturePath)
            .ToList();

        SpotlightAlbumImages = new ObservableCollection<string>(
            YearPageVm.NormalizeSpotlightImages(imagePathCandidates));

        // With 12 albums, 5 artists and 3 labels, this reads "12 albums · 5 artists · 3 labels".
        SpotlightSubtitle = $"{TotalAlbums} albums · {TotalArtists} artists · {TotalLabels} labels";

        // --- Shared pre-computation for Top Artists and Top Genres ---
        var artistAlbumCounts = mapperCache
            .SelectMany(m => m.Value.Distinct())
            .Where(id => artistIds.Contains(id))
            .GroupBy(id => id)
            .ToDictionary(g => g.Key, g => g.Count());

        var trackBusiness = ServiceLocator.Instance.TrackViewBusiness;
        // When enabled, tracks whose Remix text contains a country artist's name are also credited
        // to that artist.
        bool mergeEnabled = HeliumGlobal.Instance.IncludeRemixesInAllTracks;
        // Keyed by a track artist id; each entry lists further ids credited with that artist's
        // tracks.
        var groupIdsByArtistId = trackBusiness.GetGroupArtistIdsForMembers(artistIds);
        // Lower-cased names map to the first artist with that name, so several artists sharing a
        // name collapse onto one id for remix matching.
        Dictionary<string, int> nameToLeadArtistId = mergeEnabled
            ? countryArtists
                .GroupBy(a => a.ArtistName.ToLowerInvariant())
                .ToDictionary(g => g.Key, g => g.First().ArtistId)
            : new Dictionary<string, int>();

        // --- Top Artists ---
        var ownTrackCountByArtistId = new Dictionary<int, int>(artistIds.Count);
        // ownTrackCountByArtistId counts only direct credits of country artists and decides who
        // can appear in Top Artists. trackCountByArtistId adds group and remix credits and
        // de-duplicates by DetailId to give the ranked number.
        var trackCountByArtistId = new Dictionary<int, int>(artistIds.Count);
        var distinctTrackIdsByArtistId = new Dictionary<int, HashSet<int>>(artistIds.Count);

        foreach (var track in trackCache.Data.Values)
        {
            // Per-track sets ensure an artist listed twice on one track, or credited both directly
            // and via a group, is counted once for that track.
            var creditedArtistIdsForTrack = new HashSet<int>();
            var ownerArtistIdsForTrack = new HashSet<int>();

            if (track.Artists is not null)
            {
                foreach (var ai in track.Artists)
                {
                    if (artistIds.Contains(ai.ArtistId))
                    {
                        creditedArtistIdsForTrack.Add(ai.ArtistId);
                        ownerArtistIdsForTrack.Add(ai.ArtistId);
                    }

                    // Group ids are added whether or not the track artist or the group belongs to
                    // this country. Non-country ids only collect counts that Top Artists never
                    // reads.
                    if (groupIdsByArtistId.TryGetValue(ai.ArtistId, out var groupIds))
                    {
                        foreach (var groupId in groupIds)
                            creditedArtistIdsForTrack.Add(groupId);
                    }
                }
            }

            if (mergeEnabled && !string.IsNullOrEmpty(track.Remix))
            {
                // Plain substring matching, so any country artist name appearing anywhere inside
                // the remix text credits that artist.
                var remixLower = track.Remix.ToLowerInvariant();
                foreach (var kv in nameToLeadArtistId)
                    if (remixLower.Contains(kv.Key))
                        creditedArtistIdsForTrack.Add(kv.Value);
            }

            foreach (var ownerArtistId in ownerArtistIdsForTrack)
            {
                ownTrackCountByArtistId.TryGetValue(ownerArtistId, out var ownCount);
                ownTrackCountByArtistId[ownerArtistId] = ownCount + 1;
            }

            foreach (var creditedArtistId in creditedArtistIdsForTrack)
            {
                if (!distinctTrackIdsByArtistId.TryGetValue(creditedArtistId, out var trackIdSet))
                {
                    trackIdSet = new HashSet<int>();
                    distinctTrackIdsByArtistId[creditedArtistId] = trackIdSet;
                }

                // A DetailId already seen for this artist is not counted again, so tracks sharing
                // a DetailId add one to the total.
                if (trackIdSet.Add(track.DetailId))
                {
                    trackCountByArtistId.TryGetValue(creditedArtistId, out var totalCount);
                    trackCountByArtistId[creditedArtistId] = totalCount + 1;
                }
            }
        }

        // Only artists with at least one direct credit qualify. They are ranked by the wider
        // credited count and cut to eight, and the stable sort keeps countryArtists order among
        // ties.
        var topArtists = countryArtists
            .Where(a => ownTrackCountByArtistId.GetValueOrDefault(a.ArtistId) > 0)
            .Select(a => new CountryArtistItem
            {
                Artist = a,
                AlbumCount = artistAlbumCounts.TryGetValue(a.ArtistId, out var ac) ? ac : 0,
                TrackCount = trackCountByArtistId.TryGetValue(a.ArtistId, out var tc) ? tc : 0
            })
            .OrderByDescending(a => a.TrackCount)
            .Take(8)
            .ToList();

        TopArtists = new ObservableCollection<CountryArtistItem>(topArtists);

        // --- Top Artists Breakdown ---
        var barArtistItems = topArtists
            .Select(a => new CountryArtistBarItem
            {
                ArtistId = a.Artist.ArtistId,
                ArtistName = a.Artist.ArtistName,
                TrackCount = a.TrackCount
            })
            .ToList();

        // Widths are fractions of the largest count scaled to 0.9. With a maximum of 40, an artist
        // with 10 tracks gets 10/40*0.9 = 0.225, and the leader gets 0.9 with a RemainderWidth of
        // 0.1.
        if (barArtistItems.Count > 0)
        {
            var barArtistMax = barArtistItems.Max(a => a.TrackCount);
            foreach (var item in barArtistItems)
                item.BarWidth = barArtistMax > 0 ? (double)item.TrackCount / barArtistMax * 0.9 : 0;
        }

        TopArtistsBreakdown = new ObservableCollection<CountryArtistBarItem>(barArtistItems);

        // --- Top Labels ---
        var topLabels = countryAlbums
            .Where(a => !string.IsNullOrEmpty(a.AlbumLabel))
            .GroupBy(a => a.AlbumLabel)
            .Select(g => new { LabelName = g.Key, Count = g.Count() })
            .OrderByDescending(x => x.Count)
            .Take(8)
            .Select(x => new CountryLabelItem { LabelName = x.LabelName, Count = x.Count })
            .ToList();

        if (topLabels.Any())
        {
            // The list is sorted descending, so its first element already holds the maximum count.
            var maxCount = topLabels.First().Count;
            foreach (var item in topLabels)
                item.BarWidth = maxCount > 0 ? (double)item.Count / maxCount * 0.9 : 0;
        }

        LabelsBreakdown = new ObservableCollection<CountryLabelItem>(topLabels);

        // --- Top Genres ---
        var albumIdSet = new HashSet<int>(albumIds);
        // Genre fields are split on ';', trimmed, and stripped of empty entries. Grouping ignores
        // case and keeps the first spelling met as the key. Count is distinct albums, not tracks:
        // two tracks of album 3 tagged "Rock; Pop" and "rock" give Rock 1 and Pop 1.
        var topGenres = trackCache.Data.Values
            .Where(t => albumIdSet.Contains(t.AlbumId))
            .Where(t => !string.IsNullOrEmpty(t.Genre))
            .SelectMany(t => t.Genre.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(g => (Genre: g, AlbumId: t.AlbumId)))
            .GroupBy(x => x.Genre, StringComparer.OrdinalIgnoreCase)
            .Select(g => new { Genre = g.Key, Count = g.Select(x => x.AlbumId).Distinct().Count() })
            .Where(x => x.Count > 0)
            .OrderByDescending(x => x.Count)
            .Take(8)
            .Select(x => new CountryGenreItem { GenreName = x.Genre, Count = x.Count })
            .ToList();

        if (topGenres.Any())
        {
            // TopGenreName is assigned only when some genre exists, so a country without genres
            // keeps the value from the previous load.
            TopGenreName = topGenres.First().GenreName;
            var maxGenreCount = topGenres.First().Count;
            foreach (var item in topGenres)
                item.BarWidth = maxGenreCount > 0 ? (double)item.Count / maxGenreCount * 0.9 : 0;
        }

        GenreBreakdown = new ObservableCollection<CountryGenreItem>(topGenres);

        // --- Decades ---
        var topDecades = countryAlbums
            .Where(a => a.ReleaseYear > 1900)
            .GroupBy(a => a.ReleaseYear / 10 * 10)
            .Select(g => new { Decade = g.Key, Count = g.Count() })
            .OrderByDescending(x => x.Count)
            .Take(8)
            .Select(x => new CountryDecadeItem { DecadeName = $"{x.Decade}s", Count = x.Count })
            .ToList();

        if (topDecades.Any())
        {
            var maxDecadeCount = topDecades.First().Count;
            foreach (var item in topDecades)
                item.BarWidth = maxDecadeCount > 0 ? (double)item.Count / maxDecadeCount * 0.9 : 0;
        }

        DecadesBreakdown = new ObservableCollection<CountryDecadeItem>(topDecades);

        // Stored before shuffling so that ShuffleReleasesCommand can redraw from the same pool
        // later.
        _countryAlbums = countryAlbums;
        await ShuffleReleasesAsync();
    }

    /// <summary>
    /// The sample is built on the thread pool, and Releases is assigned through
    /// GeneralAppHelpers.InvokeOnUiThread because its setter raises a bound change notification.
    /// With fewer than six albums, all of them appear in random order.
    /// </summary>
    private async Task ShuffleReleasesAsync()
    {
        await Task.Run(() =>
        {
            var releaseItems = _countryAlbums
                .OrderBy(_ => _rng.Next())
                .Take(6)
                .Select(a => new CountryInsightAlbumItem
                {
                    Album = a,
                    ArtistDetails = BuildArtistDetailsForAlbum(a.AlbumId)
                })
                .ToList();

            GeneralAppHelpers.InvokeOnUiThread(() =>
                Releases = new ObservableCollection<CountryInsightAlbumItem>(releaseItems));
        });
    }

    /// <summary>
    /// Wraps a cached artist with precomputed counts. The display properties read through to the
    /// artist and fall back to empty values when Artist is null.
    /// </summary>
    public class CountryArtistItem : INotifyPropertyChanged
    {
        public HeliumArtist Artist { get; init; }
        public int AlbumCount { get; init; }
        public int TrackCount { get; init; }

        public string ArtistName => Artist?.ArtistName ?? string.Empty;
        public string ArtistPicturePath => Artist?.ArtistPicturePath ?? string.Empty;
        public string Country => Artist?.Country ?? string.Empty;
        public bool IsFavourite => Artist?.IsFavourite ?? false;
        public int Rating => Artist?.Rating ?? 0;

        /// <summary>
        /// Raises a change for ArtistPicturePath so bindings re-read it from the underlying artist.
        /// </summary>
        public void RefreshPicture()
            => OnPropertyChanged(nameof(ArtistPicturePath));

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// BarWidth is set by LoadInsightsAsync as a fraction from 0 to 0.9. RemainderWidth is its
    /// complement, so the two together always span 1.0.
    /// </summary>
    public class CountryLabelItem : IInsightsBarItem
    {
        public string LabelName { get; init; }
        public int Count { get; init; }
        public double BarWidth { get; set; }
        public double RemainderWidth => 1.0 - BarWidth;

        public string Label => LabelName;
        public string Subtitle => $"{Count} albums";
    }

    /// <summary>
    /// Count is the number of distinct country albums carrying the genre, matching the "albums"
    /// subtitle.
    /// </summary>
    public class CountryGenreItem : IInsightsBarItem
    {
        public string GenreName { get; init; }
        public int Count { get; init; }
        public double BarWidth { get; set; }
        public double RemainderWidth => 1.0 - BarWidth;

        public string Label => GenreName;
        public string Subtitle => $"{Count} albums";
    }

    /// <summary>
    /// Count is the number of country albums released in the decade.
    /// </summary>
    public class CountryDecadeItem : IInsightsBarItem
    {
        public string DecadeName { get; init; }
        public int Count { get; init; }
        public double BarWidth { get; set; }
        public double RemainderWidth => 1.0 - BarWidth;

        public string Label => DecadeName;
        public string Subtitle => $"{Count} releases";
    }

    /// <summary>
    /// Count mirrors TrackCount so the shared bar interface sees the credited track total.
    /// </summary>
    public class CountryArtistBarItem : IInsightsBarItem
    {
        public int ArtistId { get; init; }
        public string ArtistName { get; init; }
        public int TrackCount { get; init; }
        public int Count => TrackCount;
        public double BarWidth { get; set; }
        public double RemainderWidth => 1.0 - BarWidth;
        public string Label => ArtistName;
        public string Subtitle => $"{TrackCount} tracks";
    }

    /// <summary>
    /// Wraps a cached album for the releases strip. ArtistDetails comes from
    /// BuildArtistDetailsForAlbum, and IsNeverPlayed stays false unless set by an initializer.
    /// </summary>
    public class CountryInsightAlbumItem : INotifyPropertyChanged
    {
        public HeliumAlbum Album { get; init; }
        public List<HeliumArtistDetailItem> ArtistDetails { get; init; } = new();
        public bool IsNeverPlayed { get; init; }

        public string AlbumName => Album?.AlbumName ?? string.Empty;
        public string AlbumArtist => Album?.AlbumArtist ?? string.Empty;
        public string AlbumPicturePath => Album?.AlbumPicturePath ?? string.Empty;
        public bool IsFavourite => Album?.IsFavourite ?? false;
        public int Rating => Album?.Rating ?? 0;
        /// <summary>
        /// Returns the first resolved artist's id, or 0 when the album had no mapped artists found
        /// in the cache.
        /// </summary>
        public int PrimaryArtistId => ArtistDetails?.FirstOrDefault()?.ArtistId ?? 0;
        public Visibility IsNotVariousArtistsVisible => Album?.IsNotVariousArtistsVisible ?? Visibility.Collapsed;
        public Visibility IsVariousArtistsVisible => Album?.IsVariousArtistsVisible ?? Visibility.Collapsed;

        /// <summary>
        /// Raises a change for AlbumPicturePath so bindings re-read it from the underlying album.
        /// </summary>
        public void RefreshPicture()
            => OnPropertyChanged(nameof(AlbumPicturePath));

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
