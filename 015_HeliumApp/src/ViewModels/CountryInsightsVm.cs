/*
 * Builds a country-based insights screen from the album, artist, label and track caches, grouping
 * each album under the trimmed country of its first-mapped (primary) artist.
 * LoadCountryInsightsAsync drives the flow: it loads albums, then RefreshKpis must run first,
 * because it fills _albumsPerCountry and _countryByAlbum, which the list builders, the rank lookup
 * and both random pickers read. Heavy work runs in Task.Run, and results reach bound properties by
 * replacing whole collections through InvokeOnUiThread. Spotlight and rediscover countries are
 * picked automatically on the first load that finds albums, and afterwards only through the
 * commands. Artist picture and artist update events refresh the rediscover cards and the spotlight
 * carousel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.ViewModels
{
    public class CountryInsightsVm : ViewModelBase
    {
        // Shared across all Insights views so rapid re-instantiation
        // does not collide on identical seeds.
        private static readonly Random _insightsRng = new Random();

        /// <summary>
        /// Set on the first load that finds albums, so later reloads refresh KPIs and charts but
        /// keep the current spotlight and rediscover picks.
        /// </summary>
        private bool _insightsLoaded;
        /// <summary>
        /// Albums with a non-empty name, replaced on every load; the source for the country mapping
        /// and the current-month count.
        /// </summary>
        private List<HeliumAlbum> _insightsAlbums = new();
        /// <summary>
        /// Album count per trimmed country, case-insensitive, so "UK", "uk " and "France" artists
        /// give {"UK":2,"France":1} under the first spelling seen. Its keys feed the random picks,
        /// ranking and lists.
        /// </summary>
        private Dictionary<string, int> _albumsPerCountry = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Filled and swapped in together with _albumsPerCountry by RefreshKpis; read by the
        /// current-month count.
        /// </summary>
        private Dictionary<int, string> _countryByAlbum = new(); // albumId → country

        // All artists in current spotlight (up to 6)
        private List<HeliumArtist> _spotlightSourceArtists = new();

        private string _spotlightCountryName = string.Empty;
        /// <summary>
        /// Changing the layout also notifies RediscoverCardSize, because that value is derived from
        /// this flag.
        /// </summary>
        public bool IsWideLayout
        {
            get => _isWideLayout;
            set
            {
                _isWideLayout = value;
                OnPropertyChanged(() => IsWideLayout);
                OnPropertyChanged(() => RediscoverCardSize);
            }
        }

        /// <summary>
        /// In WPF a NaN size means automatic sizing, so cards get a fixed 180 only in the wide
        /// layout.
        /// </summary>
        public double RediscoverCardSize => _isWideLayout ? 180 : double.NaN;
        /// <summary>
        /// Written by PickRandomSpotlightCountry and then read back in the same method for its
        /// album, artist, label and rank lookups.
        /// </summary>
        public string SpotlightCountryName { get => _spotlightCountryName; set { _spotlightCountryName = value; OnPropertyChanged(() => SpotlightCountryName); } }
        private string _spotlightCountrySubtitle = string.Empty;
        public string SpotlightCountrySubtitle { get => _spotlightCountrySubtitle; set { _spotlightCountrySubtitle = value; OnPropertyChanged(() => SpotlightCountrySubtitle); } }

        // All artist images for the carousel
        private ObservableCollection<string> _spotlightArtistImages = new();
        /// <summary>
        /// Replaced with a new collection rather than edited, so bindings see a new instance each
        /// time the carousel changes.
        /// </summary>
        public ObservableCollection<string> SpotlightArtistImages
        {
            get => _spotlightArtistImages;
            set { _spotlightArtistImages = value; OnPropertyChanged(() => SpotlightArtistImages); }
        }

        // KPI counts
        private int _totalCountryCount;
        /// <summary>
        /// Counts distinct trimmed, upper-cased countries across artists and labels, so it can
        /// exceed the number of album-based countries in _albumsPerCountry.
        /// </summary>
        public int TotalCountryCount { get => _totalCountryCount; set { _totalCountryCount = value; OnPropertyChanged(() => TotalCountryCount); } }

        private string _topCountryName = string.Empty;
        public string TopCountryName { get => _topCountryName; set { _topCountryName = value; OnPropertyChanged(() => TopCountryName); } }

        /// <summary>
        /// Integer percentage text such as "31%", set by RefreshKpis.
        /// </summary>
        private string _topCountryPercent = "0%";
        public string TopCountryPercent { get => _topCountryPercent; set { _topCountryPercent = value; OnPropertyChanged(() => TopCountryPercent); } }

        private int _totalArtistsCount;
        public int TotalArtistsCount { get => _totalArtistsCount; set { _totalArtistsCount = value; OnPropertyChanged(() => TotalArtistsCount); } }

        private int _totalAlbumsCount;
        public int TotalAlbumsCount { get => _totalAlbumsCount; set { _totalAlbumsCount = value; OnPropertyChanged(() => TotalAlbumsCount); } }

        private string _growingCountryName = string.Empty;
        public string GrowingCountryName { get => _growingCountryName; set { _growingCountryName = value; OnPropertyChanged(() => GrowingCountryName); } }

        /// <summary>
        /// Text of the form "+N", where N is the number of current-month albums in the top country.
        /// </summary>
        private string _growingCountryValue = "+0";
        public string GrowingCountryValue { get => _growingCountryValue; set { _growingCountryValue = value; OnPropertyChanged(() => GrowingCountryValue); } }

        private string _totalHoursDisplay = "0";
        public string TotalHoursDisplay { get => _totalHoursDisplay; set { _totalHoursDisplay = value; OnPropertyChanged(() => TotalHoursDisplay); } }

        private string _rediscoverCountryTitle = "Rediscover";
        public string RediscoverCountryTitle { get => _rediscoverCountryTitle; set { _rediscoverCountryTitle = value; OnPropertyChanged(() => RediscoverCountryTitle); } }

        private string _rediscoverCountryNameOnly = string.Empty;
        public string RediscoverCountryNameOnly { get => _rediscoverCountryNameOnly; set { _rediscoverCountryNameOnly = value; OnPropertyChanged(() => RediscoverCountryNameOnly); } }

        private ObservableCollection<CountryArtistItem> _rediscoverArtists = new();
        public ObservableCollection<CountryArtistItem> RediscoverArtists { get => _rediscoverArtists; set { _rediscoverArtists = value; OnPropertyChanged(() => RediscoverArtists); } }

        private ObservableCollection<CountryAlbumCount> _countryDistribution = new();
        public ObservableCollection<CountryAlbumCount> CountryDistribution { get => _countryDistribution; set { _countryDistribution = value; OnPropertyChanged(() => CountryDistribution); } }

        private ObservableCollection<TopCountryItem> _topCountries = new();
        public ObservableCollection<TopCountryItem> TopCountries { get => _topCountries; set { _topCountries = value; OnPropertyChanged(() => TopCountries); } }

        private ObservableCollection<LabelCountryCount> _labelsByCountry = new();
        public ObservableCollection<LabelCountryCount> LabelsByCountry { get => _labelsByCountry; set { _labelsByCountry = value; OnPropertyChanged(() => LabelsByCountry); } }

        /// <summary>
        /// All commands are assigned in InitCommands from the constructor; the null-forgiving
        /// initialisers only satisfy nullable analysis until then.
        /// </summary>
        public RelayCommand RandomizeSpotlightCountryCommand { get; private set; } = null!;
        public RelayCommand ShuffleRediscoverCountryCommand { get; private set; } = null!;
        public RelayCommand NavigateToArtistCommand { get; private set; } = null!;
        public RelayCommand NavigateToArtistFromCountryCommand { get; private set; } = null!;
        public RelayCommand NavigateToCountryCommand { get; private set; } = null!;
        public RelayCommand NavigateWithFilterCommand { get; private set; } = null!;
        /// <summary>
        /// Invoked before most navigations leave this view; when it is null, navigation happens
        /// without hiding anything.
        /// </summary>
        public Action? HideInsightsAction { get; set; }
        private bool _isWideLayout;
        /// <summary>
        /// Wires the commands and subscribes to artist events as soon as the view model exists,
        /// before any data is loaded.
        /// </summary>
        public CountryInsightsVm()
        {
            InitCommands();
        }
        private void InitCommands()
        {
            // Runs synchronously and does nothing before a load has filled _albumsPerCountry.
            RandomizeSpotlightCountryCommand = new RelayCommand(_ => PickRandomSpotlightCountry());
            // The returned task is not awaited; the command returns once the method first yields.
            ShuffleRediscoverCountryCommand = new RelayCommand(_ => LoadRediscoverArtistsForRandomCountryAsync());

            NavigateToArtistCommand = new RelayCommand(o =>
            {
                // Only a boxed int parameter navigates; any other parameter is silently ignored.
                if (o is not int artistId) return;
                HideInsightsAction?.Invoke();
                GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artistId, true);
            });

            // Behaves identically to NavigateToArtistCommand.
            NavigateToArtistFromCountryCommand = new RelayCommand(o =>
            {
                if (o is not int artistId) return;
                HideInsightsAction?.Invoke();
                GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artistId, true);
            });

            NavigateToCountryCommand = new RelayCommand(o =>
            {
                // Only a string parameter navigates; other parameters are ignored.
                if (o is not string country) return;
                HideInsightsAction?.Invoke();
                GeneralAppHelpers.GetMainWindow.ShowCountryInsightView(country, true);
            });

            NavigateWithFilterCommand = new RelayCommand(o =>
            {
                // Unknown or non-string parameters fall through without any action.
                if (o is not string param) return;
                switch (param)
                {
                    case "TotalArtists":
                        HideInsightsAction?.Invoke();
                        GeneralAppHelpers.GetMainWindow.ShowArtistsViewNoRefresh();
                        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
                        break;
                    case "TotalAlbums":
                        HideInsightsAction?.Invoke();
                        GeneralAppHelpers.GetMainWindow.ShowAlbumsView(new NavFilterArguments { FilterTypes = NavFilterTypes.None }, true);
                        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
                        break;
                    // Unlike the other two cases, this one does not invoke HideInsightsAction
                    // before navigating.
                    case "Countries":
                        GeneralAppHelpers.GetMainWindow.ShowCountryInsightsView(true);
                        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
                        break;
                }
            });
            // The handlers keep the rediscover cards and carousel in step with artist changes made
            // elsewhere.
            ServiceLocator.Instance.EventAggregator.Subscribe<ArtistPictureChangedEvent>(OnInsightsArtistPictureChanged);
            ServiceLocator.Instance.EventAggregator.Subscribe<ArtistUpdatedEvent>(OnInsightsArtistUpdated);
        }
        /// <summary>
        /// Reacts to any artist's picture change: every rediscover card re-reads its picture path,
        /// and the carousel is rebuilt from the current spotlight artists, all on the UI thread.
        /// </summary>
        private void OnInsightsArtistPictureChanged(ArtistPictureChangedEvent e)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                // Update rediscover cards in place
                foreach (var item in RediscoverArtists)
                    item.RefreshPicture();

                // Update spotlight carousel mirror
                if (_spotlightSourceArtists.Count > 0)
                {
                    // A fresh collection is assigned so the bound carousel re-reads every path.
                    var pool = new System.Collections.ObjectModel.ObservableCollection<string>();
                    foreach (var img in _spotlightSourceArtists.Select(a => a.ArtistPicturePath))
                        pool.Add(img);
                    SpotlightArtistImages = pool;
                }
            });
        }
        /// <summary>
        /// Replaces the matching spotlight entry with the cached artist on the calling thread, then
        /// on the UI thread refreshes only matching rediscover cards and rebuilds the carousel only
        /// if that artist is in the spotlight.
        /// </summary>
        private void OnInsightsArtistUpdated(ArtistUpdatedEvent e)
        {
            var fresh = ServiceLocator.Instance.ArtistCache.GetById(e.ArtistId);
            // An artist missing from the cache leaves the view untouched.
            if (fresh == null) return;

            // Update in source list
            for (int i = 0; i < _spotlightSourceArtists.Count; i++)
            {
                // Stops at the first match; the spotlight list is built from distinct cache
                // values.
                if (_spotlightSourceArtists[i].ArtistId == e.ArtistId)
                {
                    _spotlightSourceArtists[i] = fresh;
                    break;
                }
            }

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                foreach (var item in RediscoverArtists.Where(x => x.Artist.ArtistId == e.ArtistId))
                    item.RefreshPicture();

                if (_spotlightSourceArtists.Any(a => a.ArtistId == e.ArtistId))
                {
                    var pool = new System.Collections.ObjectModel.ObservableCollection<string>();
                    foreach (var img in _spotlightSourceArtists.Select(a => a.ArtistPicturePath))
                        pool.Add(img);
                    SpotlightArtistImages = pool;
                }
            });
        }
        /// <summary>
        /// Loads albums and recomputes everything in a fixed order; the automatic spotlight and
        /// rediscover picks happen only on the first load that finds albums.
        /// </summary>
        public async Task LoadCountryInsightsAsync()
        {
            var albumBusiness = ServiceLocator.Instance.AlbumViewBusiness;

            // Albums with a null or empty name are dropped on a background thread before any
            // counting.
            _insightsAlbums = await Task.Run(() =>
                albumBusiness.GetAlbumsFromCacheWithExclusion()
                    .Where(a => !string.IsNullOrEmpty(a.AlbumName))
                    .ToList());

            // With no albums, returns early and leaves the previous KPIs, lists and picks
            // unchanged.
            if (_insightsAlbums.Count == 0) return;

            // Each step is awaited in turn, so the builders below read the dictionaries that
            // RefreshKpis has just swapped in.
            await Task.Run(() => RefreshKpis());
            await Task.Run(() => BuildTopCountriesList());
            await Task.Run(() => BuildCountryDistributionChart());
            await Task.Run(() => BuildLabelsByCountryChart());

            if (!_insightsLoaded)
            {
                _insightsLoaded = true;
                // Picks the spotlight synchronously, then awaits the independent rediscover pick,
                // which may land on the same country.
                PickRandomSpotlightCountry();
                await LoadRediscoverArtistsForRandomCountryAsync();
            }
        }
        /// <summary>
        /// Computes every KPI property and rebuilds the per-country album maps that the rest of the
        /// view model depends on.
        /// </summary>
        private void RefreshKpis()
        {
            var artistCache = ServiceLocator.Instance.ArtistCache;
            var labelCache = ServiceLocator.Instance.LabelCache;
            var albumArtistMapper = ServiceLocator.Instance.AlbumArtistMapperCache.AlbumArtistMapper;

            // Countries: from artists + labels
            var artistCountries = artistCache.Data.Values
                .Where(a => !string.IsNullOrWhiteSpace(a.Country))
                .Select(a => a.Country.Trim().ToUpperInvariant());
            // Label countries are normalised the same way, so an artist country and a label
            // country match regardless of case and spacing.
            var labelCountries = labelCache.Data.Values
                .Where(l => !string.IsNullOrWhiteSpace(l.Country))
                .Select(l => l.Country.Trim().ToUpperInvariant());
            // Example: artist countries "UK" and "uk" plus a label in "France" give a count of 2.
            TotalCountryCount = artistCountries.Union(labelCountries).Distinct().Count();

            // Albums per country (based on primary artist's country)
            var albumsPerCountry = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            // Built locally and assigned to the fields only when complete, so readers see either
            // the old maps or the new ones.
            var countryByAlbum = new Dictionary<int, string>();
            foreach (var album in _insightsAlbums)
            {
                // Albums without an artist mapping are not counted; the first mapped id is the
                // primary artist, and an empty id list yields 0, which is looked up like any other
                // id.
                if (!albumArtistMapper.TryGetValue(album.AlbumId, out var artistIds)) continue;
                var primaryArtistId = artistIds.FirstOrDefault();
                var artist = artistCache.GetById(primaryArtistId);
                if (artist == null || string.IsNullOrWhiteSpace(artist.Country)) continue;
                // Trimmed but not case-folded; the dictionary comparer merges casings under the
                // first spelling seen.
                var country = artist.Country.Trim();
                countryByAlbum[album.AlbumId] = country;
                if (albumsPerCountry.ContainsKey(country))
                    albumsPerCountry[country]++;
                else
                    albumsPerCountry[country] = 1;
            }
            // The swap must happen before the top-country and current-month steps below, which
            // read the fields.
            _countryByAlbum = countryByAlbum;
            _albumsPerCountry = albumsPerCountry;

            // Top country
            var topCountry = _albumsPerCountry.OrderByDescending(kv => kv.Value).FirstOrDefault();
            TopCountryName = topCountry.Key ?? string.Empty;
            // Only albums with a mapped country count, so this sum, which also becomes
            // TotalAlbumsCount, can be below _insightsAlbums.Count.
            var totalInsightsAlbums = _albumsPerCountry.Values.Sum();
            // Example: 37 of 120 albums gives 30.83, shown as "31%"; Math.Round uses banker's
            // rounding, so 12.5 becomes 12.
            TopCountryPercent = totalInsightsAlbums > 0
                ? $"{(int)Math.Round(topCountry.Value * 100.0 / totalInsightsAlbums)}%"
                : "0%";

            // Generic country-filtered artists
            TotalArtistsCount = artistCache.Data.Values
                .Count(a => !string.IsNullOrWhiteSpace(a.Country));

            // Generic country-filtered albums (only albums with country)
            TotalAlbumsCount = totalInsightsAlbums;

            // Albums added this month in top country
            var now = DateTime.Now;
            // The "growing" country is simply the top country by album count; this counts its
            // albums whose AddedDate falls in the current local calendar month.
            var topCountryForMonth = TopCountryName;
            int newAlbumsInCountry = 0;
            if (!string.IsNullOrEmpty(topCountryForMonth))
            {
                newAlbumsInCountry = _insightsAlbums.Count(a =>
                {
                    // Both year and month are compared, so the same month of an earlier year is
                    // excluded.
                    if (a.AddedDate.Year != now.Year || a.AddedDate.Month != now.Month) return false;
                    return _countryByAlbum.TryGetValue(a.AlbumId, out var cc)
                        && string.Equals(cc, topCountryForMonth, StringComparison.OrdinalIgnoreCase);
                });
            }
            GrowingCountryValue = $"+{newAlbumsInCountry}";
            // With no countries at all, the name falls back to a fixed English phrase rather than
            // a translated one.
            GrowingCountryName = string.IsNullOrEmpty(topCountryForMonth) ? "no country growing" : topCountryForMonth;

            // Total hours — only from tracks whose album's primary artist has a country
            double totalSeconds = 0;
            // Applies the same primary-artist country rule as the album count; Songlength is
            // summed as seconds, since the total is divided by 3600.
            foreach (var track in ServiceLocator.Instance.TracksCache.Data.Values)
            {
                if (!albumArtistMapper.TryGetValue(track.AlbumId, out var artistIds)) continue;
                var primaryArtistId = artistIds.FirstOrDefault();
                var artist = artistCache.GetById(primaryArtistId);
                if (artist != null && !string.IsNullOrWhiteSpace(artist.Country))
                    totalSeconds += (double)track.Songlength;
            }
            // Example: 4,500,000 seconds is 1250 hours, shown as "1.2k".
            TotalHoursDisplay = FormatInsightHours(totalSeconds / 3600.0);
        }
        /// <summary>
        /// Picks a uniformly random country key, builds its subtitle from album, artist and label
        /// counts plus its rank, and fills the carousel with up to six random artists that have a
        /// picture.
        /// </summary>
        private void PickRandomSpotlightCountry()
        {
            var countries = _albumsPerCountry.Keys.ToList();
            if (countries.Count == 0) return;
            SpotlightCountryName = countries[_insightsRng.Next(countries.Count)];

            // The lookup cannot miss, because the name was just taken from the keys; 0 is only a
            // fallback.
            int albumCount = _albumsPerCountry.TryGetValue(SpotlightCountryName, out var ac) ? ac : 0;
            // Artists match by trimmed, case-insensitive country, so this count can include
            // artists whose albums were not counted.
            var artistsInCountry = ServiceLocator.Instance.ArtistCache.Data.Values
                .Where(a => string.Equals(a.Country?.Trim(), SpotlightCountryName, StringComparison.OrdinalIgnoreCase))
                .ToList();
            int artistCount = artistsInCountry.Count;

            int labelCount = ServiceLocator.Instance.LabelCache.Data.Values
                .Where(a => string.Equals(a.Country?.Trim(), SpotlightCountryName, StringComparison.OrdinalIgnoreCase))
                .ToList().Count;

            int countryRank = GetCountryRank(SpotlightCountryName);
            // The translated "CountryRank" text receives the 1-based rank as its first format
            // argument.
            string rankText = string.Format(TranslationHelper.GetString("CountryRank"), countryRank);
            SpotlightCountrySubtitle =
                $"{albumCount} {TranslationHelper.GetString("albums").ToLowerInvariant()} · {artistCount} {TranslationHelper.GetString("artists").ToLowerInvariant()} · {labelCount} {TranslationHelper.GetString("labels").ToLowerInvariant()} · {rankText}";

            // Ordering by random numbers shuffles the list, and Take(6) caps the carousel at six
            // artists.
            _spotlightSourceArtists = artistsInCountry
                .Where(a => !string.IsNullOrEmpty(a.ArtistPicturePath))
                .OrderBy(_ => _insightsRng.Next())
                .Take(6)
                .ToList();

            // Paths are copied into a list before dispatching, so the UI update uses the values
            // from this pick.
            var images = _spotlightSourceArtists.Select(a => a.ArtistPicturePath).ToList();
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                var pool = new System.Collections.ObjectModel.ObservableCollection<string>();
                foreach (var img in images) pool.Add(img);
                SpotlightArtistImages = pool;
            });
        }
        /// <summary>
        /// Returns the 1-based position in descending album-count order, or 0 when there is no data
        /// or no match; for {"UK":5,"France":9,"Japan":2}, France is 1, UK 2 and Japan 3.
        /// </summary>
        private int GetCountryRank(string country)
        {
            var sorted = _albumsPerCountry.OrderByDescending(kv => kv.Value).ToList();
            if (sorted.Count == 0) return 0;
            var pos = sorted.FindIndex(kv => string.Equals(kv.Key?.Trim(), country?.Trim(), StringComparison.OrdinalIgnoreCase));
            return pos < 0 ? 0 : pos + 1;
        }

        /// <summary>
        /// Chooses its own random country, sets the title immediately on the UI thread, then on a
        /// background thread picks up to six named artists from that country in random order.
        /// </summary>
        private async Task LoadRediscoverArtistsForRandomCountryAsync()
        {
            var countries = _albumsPerCountry.Keys.ToList();
            if (countries.Count == 0) return;

            var pickedCountry = countries[_insightsRng.Next(countries.Count)];

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                RediscoverCountryTitle = $"Rediscover: {pickedCountry}";
                RediscoverCountryNameOnly = pickedCountry;
            });

            await Task.Run(() =>
            {
                var artistsInCountry = ServiceLocator.Instance.ArtistCache.Data.Values
                    .Where(a => string.Equals(a.Country?.Trim(), pickedCountry, StringComparison.OrdinalIgnoreCase))
                    .ToList();

                // Artists with no name are skipped; AlbumCount is always 0 for these cards.
                var picked = artistsInCountry
                    .Where(a => !string.IsNullOrEmpty(a.ArtistName))
                    .OrderBy(_ => _insightsRng.Next())
                    .Take(6)
                    .Select(a => new CountryArtistItem { Artist = a, AlbumCount = 0 })
                    .ToList();

                // The finished collection is swapped in on the UI thread in one assignment, so
                // bindings never see a partly filled list.
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    var collection = new System.Collections.ObjectModel.ObservableCollection<CountryArtistItem>();
                    foreach (var item in picked) collection.Add(item);
                    RediscoverArtists = collection;
                });
            });
        }
        /// <summary>
        /// Lists the ten countries with the most albums, scaling BarWidth to 150 for the leader;
        /// with a leader of 40, a country with 10 gets 37.5.
        /// </summary>
        private void BuildTopCountriesList()
        {
            var sorted = _albumsPerCountry
                .OrderByDescending(kv => kv.Value)
                .Take(10)
                .ToList();
            // With no countries, the previous list stays in place.
            if (sorted.Count == 0) return;

            int maxCount = sorted[0].Value;
            var items = sorted.Select((kv, i) => new TopCountryItem
            {
                Position = i + 1,
                Country = kv.Key,
                AlbumCount = kv.Value,
                BarWidth = maxCount > 0 ? (double)kv.Value / maxCount * 150.0 : 0.0
            }).ToList();

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                var collection = new System.Collections.ObjectModel.ObservableCollection<TopCountryItem>();
                foreach (var item in items) collection.Add(item);
                TopCountries = collection;
            });
        }
        /// <summary>
        /// Excludes the top country and shows up to ten of the rest chosen at random, not the next
        /// largest, scaling BarWidth to 0.9 of the largest shown; counts 12, 6 and 3 give 0.9, 0.45
        /// and 0.225.
        /// </summary>
        private void BuildCountryDistributionChart()
        {
            // Uses the same ordering as RefreshKpis to find the top country to exclude.
            var topCountryName = _albumsPerCountry.OrderByDescending(x => x.Value).FirstOrDefault().Key ?? string.Empty;
            var topCountries = _albumsPerCountry
                .Where(kv => !string.Equals(kv.Key, topCountryName, StringComparison.OrdinalIgnoreCase))
                .OrderBy(_ => _insightsRng.Next())
                .Take(10)
                .ToList();
            // If only the top country exists, nothing remains and the chart keeps its previous
            // items.
            if (topCountries.Count == 0) return;

            int max = topCountries.Max(kv => kv.Value);
            var items = topCountries.Select(kv => new CountryAlbumCount
            {
                Country = kv.Key,
                Count = kv.Value,
                BarWidth = max > 0 ? (double)kv.Value / max * 0.9 : 0.0
            }).ToList();

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                var collection = new System.Collections.ObjectModel.ObservableCollection<CountryAlbumCount>();
                foreach (var item in items) collection.Add(item);
                CountryDistribution = collection;
            });
        }
        /// <summary>
        /// Groups labels by trimmed, case-insensitive country, shows the first label's spelling,
        /// keeps the ten countries with the most labels, and scales bars exactly as the album chart
        /// does.
        /// </summary>
        private void BuildLabelsByCountryChart()
        {
            var items = ServiceLocator.Instance.LabelCache.Data.Values
                .Where(l => !string.IsNullOrWhiteSpace(l.Country))
                .GroupBy(l => l.Country.Trim(), StringComparer.OrdinalIgnoreCase)
                .Select(g => new { Country = g.First().Country.Trim(), Count = g.Count() })
                .OrderByDescending(x => x.Count)
                .Take(10)
                .ToList();
            if (items.Count == 0) return;

            int max = items.Max(x => x.Count);
            var chartItems = items.Select(x => new LabelCountryCount
            {
                Country = x.Country,
                Count = x.Count,
                BarWidth = max > 0 ? (double)x.Count / max * 0.9 : 0.0
            }).ToList();

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                var collection = new System.Collections.ObjectModel.ObservableCollection<LabelCountryCount>();
                foreach (var item in chartItems) collection.Add(item);
                LabelsByCountry = collection;
            });
        }
        /// <summary>
        /// Example: 1234.5 hours becomes "1.2k" and 12.4 becomes "12"; 999.6 stays below the
        /// threshold but rounds to "1000".
        /// </summary>
        private static string FormatInsightHours(double hours) => hours >= 1000 ? $"{hours / 1000.0:0.#}k" : $"{hours:0}";
        /// <summary>
        /// Card wrapper that reads its values through the wrapped artist; only the picture path
        /// ever raises a change notification.
        /// </summary>
        public class CountryArtistItem : INotifyPropertyChanged
        {
            public HeliumArtist Artist { get; init; } = null!;
            public int AlbumCount { get; init; }
            public string ArtistName => Artist?.ArtistName ?? string.Empty;
            public string ArtistPicturePath => Artist?.ArtistPicturePath ?? string.Empty;
            public string Country => Artist?.Country ?? string.Empty;
            public bool IsFavourite => Artist?.IsFavourite ?? false;
            public int Rating => Artist?.Rating ?? 0;

            /// <summary>
            /// Notifying ArtistPicturePath makes bindings re-read the wrapped artist's current
            /// picture path.
            /// </summary>
            public void RefreshPicture() => OnPropertyChanged(nameof(ArtistPicturePath));

            public event PropertyChangedEventHandler? PropertyChanged;
            private void OnPropertyChanged([CallerMemberName] string? name = null) =>
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// One ranked row of the top-countries list; BarWidth is a pixel length of at most 150.
        /// </summary>
        public class TopCountryItem
        {
            public int Position { get; init; }
            public string Country { get; init; } = null!;
            public int AlbumCount { get; init; }
            public double BarWidth { get; set; }
            /// <summary>
            /// Shows only the album count, despite the property name.
            /// </summary>
            public string AlbumAndHoursString => $"{AlbumCount} albums";
        }
        /// <summary>
        /// Bar row where BarWidth and RemainderWidth add up to 1.0, so a bar of 0.45 leaves 0.55 of
        /// the row empty.
        /// </summary>
        public class CountryAlbumCount : IInsightsBarItem
        {
            public string Country { get; init; } = null!;
            public int Count { get; init; }
            public double BarWidth { get; set; }   // 0–0.9, set after max known
            public double RemainderWidth => 1.0 - BarWidth;
            public string Label => Country;
            public string Subtitle => $"{Count} albums";
        }
        /// <summary>
        /// Same bar scheme as CountryAlbumCount, but Count holds labels per country.
        /// </summary>
        public class LabelCountryCount : IInsightsBarItem
        {
            public string Country { get; init; } = null!;
            public int Count { get; init; }
            public double BarWidth { get; set; }
            public double RemainderWidth => 1.0 - BarWidth;
            public string Label => Country;
            public string Subtitle => $"{Count} labels";
        }
    }
}
