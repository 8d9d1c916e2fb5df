/*
 * Computes the track-insights dashboard for the tracks view: library-wide counts and total
 * listening time, decade and genre chart data, a randomly chosen spotlight track with a play
 * summary, and a random set of albums to rediscover. LoadTrackInsightsAsync drives it by copying
 * every non-MixMaster track from the tracks cache into _insightsTracks on a background thread.
 * RefreshKpis, PickRandomSpotlight, RefreshSpotlightDescription and LoadRediscoverTracksAsync all
 * read that list afterwards. The spotlight and the rediscover set are chosen only on the first
 * load that finds tracks; later loads recompute counts and charts but keep both.
 */
using Helium.App.Classes.BassHelpers;
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.App.UserControls.Views;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Binding = System.Windows.Data.Binding;
using Cursors = System.Windows.Input.Cursors;
using DataObject = System.Windows.DataObject;
using DataFormats = System.Windows.DataFormats;
using Helium.Models;


namespace Helium.App.ViewModels
{
    public partial class TracksVm : ViewModelBase, IPlaylistTrackView
    {
        /// <summary>
        /// Set on the first load that finds at least one track, so the spotlight and rediscover
        /// albums are picked once and are not reshuffled on later loads.
        /// </summary>
        private bool _insightsLoaded;
        private bool _isWideLayout;
        private HeliumTrack _spotlightTrack;
        private int _totalTrackCount;
        private int _neverPlayedTrackCount;
        private int _topRatedTrackCount;
        private int _playedThisMonthCount;
        private int _favouriteTrackCount;
        private int _currentViewTrackCount;
        /// <summary>
        /// Both services are taken from the service locator when the instance is constructed, so it
        /// must be set up before a TracksVm is created.
        /// </summary>
        private readonly IBassPlayer _player = ServiceLocator.Instance.BassPlayer;
        private readonly IHeliumTracksCache _heliumTracksCache = ServiceLocator.Instance.TracksCache;
        private bool _genreIsSingleLine;
        private int _selectedRow;
        private bool _isSubtrack;
        /// <summary>
        /// The view opens in album mode unless something changes this field.
        /// </summary>
        private TrackViewModes _trackViewMode = TrackViewModes.Albums;
        private bool _hyperlinksEnabled;
        private bool _isEditing;
        private bool _hasPendingChanges;
        private bool _isBusy;
        private bool _isDirty;
        private bool _showPlaylistChangesPanel;
        private readonly ITracksPage _tracksPage;
        private int _activeTrackId;
        private ObservableCollection<HeliumTrack> _tracks;
        private ObservableCollection<HeliumAlbum> _albumDetails;
        private bool _isFavourite;
        private bool _filterActive;
        private bool _filterDisplayResetButton;
        private bool _simpleFilterDisplayResetButton;
        private double _ratingFilter;
        private ObservableCollection<TrackGenre> _genres;
        private TrackGenre _selectedGenre;
        /// <summary>
        /// A null argument becomes an empty list, so BuildCurrentViewCharts at the end of
        /// LoadTrackInsightsAsync always gets a list.
        /// </summary>
        public void SetInsightsViewTracks(List<HeliumTrack> tracks) => _currentViewTracks = tracks ?? new List<HeliumTrack>();
        public RelayCommand PlaySpotlightTrackCommand { get; private set; }
        public RelayCommand RandomizeSpotlightCommand { get; private set; }
        public RelayCommand NavigateWithFilterCommand { get; private set; }
        public RelayCommand ShuffleRediscoverCommand { get; private set; }
        public RelayCommand NavigateToAlbumCommand { get; private set; }
        public RelayCommand NavigateToGenreCommand { get; private set; }
        public RelayCommand NavigateToSpotlightAlbumCommand { get; private set; }
        public RelayCommand NavigateToSpotlightYearCommand { get; private set; }
        public RelayCommand BrowseInsightArtistCommand { get; private set; }

        public bool IsWideLayout
        {
            get  => _isWideLayout;
            set
            {
                _isWideLayout = value;
                OnPropertyChanged(() => IsWideLayout);
                // RediscoverCardSize is derived from this flag, so its change is raised here as
                // well or bindings would keep the old size.
                OnPropertyChanged(() => RediscoverCardSize);
            }
        }

        /// <summary>
        /// NaN in a WPF size binding means automatic sizing, so cards are fixed at 180 only in the
        /// wide layout and size to their content otherwise.
        /// </summary>
        public double RediscoverCardSize => _isWideLayout ? 180.0 : double.NaN;

        public HeliumTrack SpotlightTrack
        {
            get => _spotlightTrack;
            set
            {
                _spotlightTrack = value;
                OnPropertyChanged(() => SpotlightTrack);
                // SpotlightArtistId and SpotlightTrackRatingByte are computed from the track, so
                // their notifications are raised here; the picture path raises its own through its
                // setter.
                OnPropertyChanged(() => SpotlightArtistId);
                // The path falls back to an empty string when there is no track, when the album
                // cache has no album with that AlbumId, or when the album has no picture path.
                SpotlightAlbumPicturePath = value == null
                    ? string.Empty
                    : ServiceLocator.Instance.AlbumCache
                                    .GetById(value.AlbumId)?.AlbumPicturePath
                      ?? string.Empty;
                OnPropertyChanged(() => SpotlightTrackRatingByte);
            }
        }

        /// <summary>
        /// Uses the first listed artist only; 0 is returned when there is no spotlight track or it
        /// has no artists.
        /// </summary>
        public int SpotlightArtistId =>
            _spotlightTrack?.Artists?.FirstOrDefault()?.ArtistId ?? 0;

        public string SpotlightAlbumPicturePath
        {
            get => _spotlightAlbumPicturePath;
            private set
            {
                _spotlightAlbumPicturePath = value;
                OnPropertyChanged(() => SpotlightAlbumPicturePath);
            }
        }
        /// <summary>
        /// A missing spotlight track gives a rating of 0.
        /// </summary>
        public byte SpotlightTrackRatingByte => (byte)(_spotlightTrack?.Rating ?? 0);

        public int TotalTrackCount
        {
            get => _totalTrackCount;
            set { _totalTrackCount = value; OnPropertyChanged(() => TotalTrackCount); }
        }

        public int NeverPlayedTrackCount
        {
            get => _neverPlayedTrackCount;
            set { _neverPlayedTrackCount = value; OnPropertyChanged(() => NeverPlayedTrackCount); }
        }

        public int TopRatedTrackCount
        {
            get => _topRatedTrackCount;
            set { _topRatedTrackCount = value; OnPropertyChanged(() => TopRatedTrackCount); }
        }

        public string TotalTrackDuration
        {
            get => _totalTrackDuration;
            set { _totalTrackDuration = value; OnPropertyChanged(() => TotalTrackDuration); }
        }

        public int PlayedThisMonthCount
        {
            get => _playedThisMonthCount;
            set { _playedThisMonthCount = value; OnPropertyChanged(() => PlayedThisMonthCount); }
        }

        public int FavouriteTrackCount
        {
            get => _favouriteTrackCount;
            set { _favouriteTrackCount = value; OnPropertyChanged(() => FavouriteTrackCount); }
        }
        public string SpotlightDescriptionText
        {
            get => _spotlightDescriptionText;
            set { _spotlightDescriptionText = value; OnPropertyChanged(() => SpotlightDescriptionText); }
        }

        public ObservableCollection<AlbumViewModel.AlbumInsightsItem> RediscoverTracks
        {
            get => _rediscoverTracks;
            set { _rediscoverTracks = value; OnPropertyChanged(() => RediscoverTracks); }
        }

        public int CurrentViewTrackCount
        {
            get => _currentViewTrackCount;
            set { _currentViewTrackCount = value; OnPropertyChanged(() => CurrentViewTrackCount); }
        }

        public ObservableCollection<TrackBarItem> ByRating
        {
            get => _byRating;
            set { _byRating = value; OnPropertyChanged(() => ByRating); }
        }
        public ObservableCollection<TrackBarItem> ByLength
        {
            get => _byLength;
            set { _byLength = value; OnPropertyChanged(() => ByLength); }
        }
        public ObservableCollection<TrackBarItem> ByReleaseType
        {
            get => _byReleaseType;
            set { _byReleaseType = value; OnPropertyChanged(() => ByReleaseType); }
        }
        public ObservableCollection<GenreAlbumCount> TracksByGenre
        {
            get => _tracksByGenre;
            set { _tracksByGenre = value; OnPropertyChanged(() => TracksByGenre); }
        }
        public ObservableCollection<GenreAlbumCount> TracksByDecade
        {
            get => _tracksByDecade;
            set { _tracksByDecade = value; OnPropertyChanged(() => TracksByDecade); }
        }

        /// <summary>
        /// The two chart builders run one after another on the thread pool, each awaited before the
        /// next starts, after the counts have been set.
        /// </summary>
        public async Task LoadTrackInsightsAsync()
        {
            var all = await Task.Run(() =>
                ServiceLocator.Instance.TracksCache.Data.Values
                    .Where(t => !t.MixMaster)
                    .ToList());

            _insightsTracks = all;
            // With no tracks, nothing below runs: counts, charts, spotlight and current-view
            // charts all keep their previous values and _insightsLoaded stays false.
            if (_insightsTracks.Count == 0)
                return;

            RefreshKpis();

            await Task.Run(BuildDecadeChartData);
            await Task.Run(BuildGenreChartData);

            if (!_insightsLoaded)
            {
                _insightsLoaded = true;
                PickRandomSpotlight();
                // This task is started without being awaited, so the current-view charts below are
                // built while the rediscover albums are still being gathered.
                LoadRediscoverTracksAsync();
            }
            BuildCurrentViewCharts(_currentViewTracks);
        }

        private void RefreshKpis()
        {
            DateTime now = DateTime.Now;
            // These are rolling windows counted back from now, not calendar periods, so "this
            // month" means the last 30 days.
            DateTime cutoffMonth = now.AddDays(-30);
            DateTime cutoff90 = now.AddDays(-90);

            TotalTrackCount =
                _insightsTracks.Count;
            NeverPlayedTrackCount = _insightsTracks.Count(t =>
                t.PlayCounter == 0);
            // A track counts as top rated at a rating of 3 or more.
            TopRatedTrackCount = _insightsTracks.Count(t =>
                t.Rating >= 3);
            FavouriteTrackCount = _insightsTracks.Count(t =>
                t.IsFavourite);
            // A track needs both a nonzero play counter and a last-played time within the window.
            PlayedThisMonthCount = _insightsTracks.Count(t =>
                t.PlayCounter > 0 && t.LastPlayed.HasValue &&
                t.LastPlayed.Value > cutoffMonth);
            // Dividing the summed Songlength by 3600 treats it as seconds: tracks totalling 5400
            // give 1.5 hours before FormatHours turns the value into text.
            double totalHours = _insightsTracks.Sum(t =>
                t.Songlength) / 3600.0;
            TotalTrackDuration = FormatHours(totalHours);

            // The description is refreshed here only when a spotlight already exists; on the first
            // load PickRandomSpotlight sets it afterwards.
            if (SpotlightTrack != null)
            {
                {
                    // This counts entries that share the spotlight's DetailId and were last played
                    // within 90 days, the same figure as RefreshSpotlightDescription.
                    int playsInPeriod = _insightsTracks
                        .Where(t => t.DetailId == SpotlightTrack.DetailId &&
                                    t.LastPlayed.HasValue &&
                                    t.LastPlayed.Value > cutoff90)
                        .Count();
                    // The translated format string takes the 90-day count as its first argument
                    // and the spotlight's total play counter as its second.
                    SpotlightDescriptionText = string.Format(
                        TranslationHelper.GetString(
                            "TrackInsights_PlayedText", StringCasing.Normal),
                        playsInPeriod,
                        SpotlightTrack.PlayCounter);
                }
            }
        }

        /// <summary>
        /// The spotlight is drawn from the 150 most played tracks that have been played at least
        /// once.
        /// </summary>
        private void PickRandomSpotlight()
        {
            if (_insightsTracks.Count == 0) return;

            var pool = _insightsTracks
                .Where(t => t.PlayCounter > 0)
                .OrderByDescending(t => t.PlayCounter)
                .Take(150)
                .ToList();

            // When no track has ever been played, the whole list is used, which is non-empty
            // because of the check above.
            if (pool.Count == 0)
                pool = _insightsTracks;

            // Next(pool.Count) returns an index from 0 to Count minus 1; with a pool of 40 any of
            // the 40 tracks can be chosen.
            SpotlightTrack = pool[_rng.Next(pool.Count)];
            RefreshSpotlightDescription();
        }

        private void RefreshSpotlightDescription()
        {
            // The count runs over _insightsTracks, so it only sees tracks from the last load.
            if (SpotlightTrack == null) return;
            {
                DateTime cutoff90 = DateTime.Now.AddDays(-90);
                int playsInPeriod = _insightsTracks.Count(t =>
                    t.DetailId == SpotlightTrack.DetailId &&
                    t.LastPlayed.HasValue &&
                    t.LastPlayed.Value > cutoff90);
                SpotlightDescriptionText = string.Format(
                    TranslationHelper.GetString(
                        "TrackInsights_PlayedText", StringCasing.Normal),
                    playsInPeriod,
                    SpotlightTrack.PlayCounter);
            }
        }

        /// <summary>
        /// Groups tracks by album, orders the groups by random keys and keeps the first six, so
        /// each album shows up at most once per pick.
        /// </summary>
        private async Task LoadRediscoverTracksAsync()
        {
            await Task.Run(() =>
            {
                var albumCache  = ServiceLocator.Instance.AlbumCache;

                var shuffled = _insightsTracks
                    .GroupBy(t => t.AlbumId)
                    .OrderBy(_ => _rng.Next())
                    .Take(6)
                    .Select(g =>
                    {
                        var album = albumCache?.GetById(g.Key);
                        // Albums missing from the album cache are dropped after the six are taken,
                        // so fewer than six items may be shown.
                        if (album == null) return null;
                        return new AlbumViewModel.AlbumInsightsItem
                        {
                            Album        = album,
                            IsNeverPlayed = g.All(t => t.PlayCounter == 0),
                            ArtistDetails = BuildArtistDetailsForAlbum(album.AlbumId)
                        };
                    })
                    .Where(item => item != null)
                    .ToList();

                // The collection is built and assigned on the UI thread because RediscoverTracks
                // is bound to the view and raises a change notification.
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    var obs = new ObservableCollection<AlbumViewModel.AlbumInsightsItem>();
                    foreach (var item in shuffled)
                        obs.Add(item);
                    RediscoverTracks = obs;
                });
            });
        }

        /// <summary>
        /// Builds a list of HeliumArtistDetailItem for an album by looking up
        /// the artist cache and mapper cache.
        /// </summary>
        private static List<HeliumArtistDetailItem> BuildArtistDetailsForAlbum(int albumId)
        {
            var artistCache = ServiceLocator.Instance.ArtistCache;
            var mapper      = ServiceLocator.Instance.AlbumArtistMapperCache;

            // An empty list is returned if either cache is unavailable or the album has no artist
            // mapping.
            if (artistCache == null || mapper == null)
                return new List<HeliumArtistDetailItem>();

            var result = new List<HeliumArtistDetailItem>();

            if (!mapper.AlbumArtistMapper.TryGetValue(albumId, out var artistIds))
                return result;

            foreach (var artistId in artistIds)
            {
                var artist = artistCache.GetById(artistId);
                // Artist IDs with no entry in the artist cache are skipped rather than added with
                // no name.
                if (artist == null) continue;

                result.Add(new HeliumArtistDetailItem
                {
                    ArtistId = artistId,
                    Name     = artist.ArtistName
                });
            }

            if (mapper.CommandsDictionary.TryGetValue(albumId, out List<string> commands))
            {
                var commandList = commands.ToList();
                // Commands are matched to artists by position, up to the shorter list: three
                // artists and two commands leave the third artist with no Function set here.
                for (int i = 0; i < result.Count && i < commandList.Count; i++)
                    result[i].Function = commandList[i];
            }

            return result;
        }
    }
}
