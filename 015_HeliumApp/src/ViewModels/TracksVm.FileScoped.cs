/*
 * Builds the track insights dashboard from the tracks cache. LoadTrackInsightsAsync snapshots
 * every non-MixMaster track into _insightsTracks, which the KPI counts, the spotlight pick, the
 * rediscover cards and the decade and genre chart builders then read. The first load with tracks
 * also picks a random spotlight track and starts loading the rediscover albums without waiting for
 * them. Later loads keep the spotlight and only refresh counts and charts. The per-view charts are
 * built last, from the list given to SetInsightsViewTracks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.App.UserControls.Views;
using BrateRix.Abstractions;
using Newtonsoft.Json;
using Phonix;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using static Helium.App.Classes.Enums.ImTagFieldsEnum;
using Helium.Models;

namespace Helium.App.ViewModels;

public partial class TracksVm : ViewModelBase, IPlaylistTrackView
{
    /// <summary>
    /// Set by the first load that finds tracks, so later reloads keep the same spotlight and
    /// rediscover cards.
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
    private readonly IBassPlayer _player;
    private readonly IHeliumTracksCache _heliumTracksCache;
    private bool _genreIsSingleLine;
    private int _selectedRow;
    private bool _isSubtrack;
    private TrackViewModes _trackViewMode;
    private bool _hyperlinksEnabled;

    /// <summary>
    /// A null list is stored as empty, so BuildCurrentViewCharts at the end of
    /// LoadTrackInsightsAsync never receives null.
    /// </summary>
    public void SetInsightsViewTracks(List<HeliumTrack> tracks)
    {
        _currentViewTracks = tracks ?? [];
    }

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
        get => _isWideLayout;
        set
        {
            // RediscoverCardSize is derived from this flag, so its change is raised here as well.
            _isWideLayout = value;
            OnPropertyChanged(() => IsWideLayout);
            OnPropertyChanged(() => RediscoverCardSize);
        }
    }

    /// <summary>
    /// Bound to a Width or Height in WPF, NaN means Auto, so narrow layouts let the cards size
    /// themselves while wide layouts fix them at 180.
    /// </summary>
    public double RediscoverCardSize => _isWideLayout ? 180 : double.NaN;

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

    public HeliumTrack SpotlightTrack
    {
        get => _spotlightTrack;
        set
        {
            _spotlightTrack = value;
            OnPropertyChanged(() => SpotlightTrack);
            OnPropertyChanged(() => SpotlightArtistId);
            // An empty string is used when the track is null, the album is not in the album cache,
            // or the album has no picture path.
            SpotlightAlbumPicturePath = value == null ? string.Empty : ServiceLocator.Instance.AlbumCache.GetById(value.AlbumId)?.AlbumPicturePath ?? string.Empty;
            OnPropertyChanged(() => SpotlightTrackRatingByte);
        }
    }

    /// <summary>
    /// Uses the first listed artist only, and gives 0 when there is no spotlight or it has no
    /// artists.
    /// </summary>
    public int SpotlightArtistId => _spotlightTrack?.Artists?.FirstOrDefault()?.ArtistId ?? 0;

    public string SpotlightAlbumPicturePath
    {
        get => _spotlightAlbumPicturePath;
        private set { _spotlightAlbumPicturePath = value; OnPropertyChanged(() => SpotlightAlbumPicturePath); }
    }

    /// <summary>
    /// A null spotlight gives 0.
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

    public async Task LoadTrackInsightsAsync()
    {
        // The filtered list is built on a pool thread, and the result is a separate list that
        // later steps can read while the cache changes.
        var tracks = await Task.Run(() =>
            ServiceLocator.Instance.TracksCache.Data.Values
                .Where(t => !t.MixMaster)
                .ToList());

        _insightsTracks = tracks;
        // With no tracks, the method stops before anything else runs. The KPI properties keep
        // their previous values, but _insightsTracks is now the empty list.
        if (_insightsTracks.Count == 0) return;

        RefreshKpis();

        // The two chart builders run one after the other, never at the same time.
        await Task.Run(BuildDecadeChartData);
        await Task.Run(BuildGenreChartData);

        // On the first load, RefreshKpis runs before any spotlight is picked. The spotlight's text
        // then comes from the RefreshSpotlightDescription call inside PickRandomSpotlight.
        if (!_insightsLoaded)
        {
            _insightsLoaded = true;
            PickRandomSpotlight();
            // This call is not awaited. The rediscover cards can arrive after this method has
            // returned.
            _ = LoadRediscoverTracksAsync();
        }

        BuildCurrentViewCharts(_currentViewTracks);
    }

    private void RefreshKpis()
    {
        // These are rolling windows counted back from now, not calendar months. For example, a
        // track last played 31 days ago is not counted in PlayedThisMonthCount.
        var cutoffMonth = DateTime.Now.AddDays(-30);
        var cutoff90 = DateTime.Now.AddDays(-90);

        TotalTrackCount = _insightsTracks.Count;
        NeverPlayedTrackCount = _insightsTracks.Count(t => t.PlayCounter == 0);
        // A rating of 6 or more counts as top rated.
        TopRatedTrackCount = _insightsTracks.Count(t => t.Rating >= 6);
        FavouriteTrackCount = _insightsTracks.Count(t => t.Favourite);
        PlayedThisMonthCount = _insightsTracks.Count(t => t.LastPlayed.HasValue && t.LastPlayed.Value > cutoffMonth);

        // Length is summed as seconds into a long, so a large library cannot overflow int. For
        // example, 7200 seconds gives 2.0 hours for FormatHours.
        var totalSeconds = _insightsTracks.Sum(t => (long)t.Length);
        var hours = totalSeconds / 3600.0;
        TotalTrackDuration = FormatHours(hours);

        // This text passes the count of tracks sharing the spotlight's DetailId played in the last
        // 90 days as the first argument, the same as RefreshSpotlightDescription.
        if (SpotlightTrack != null)
        {
            var totalPlays = _insightsTracks
                .Where(t => t.DetailId == SpotlightTrack.DetailId && t.LastPlayed.HasValue && t.LastPlayed.Value > cutoff90)
                .Count();
            SpotlightDescriptionText = string.Format(TranslationHelper.GetString("TrackInsights_PlayedText", StringCasing.Normal), totalPlays, SpotlightTrack.PlayCounter);
        }
    }

    private void PickRandomSpotlight()
    {
        if (_insightsTracks.Count == 0) return;

        // The pool is the up to 150 most-played tracks. For example, with 40 played tracks the
        // spotlight is picked from those 40.
        var pool = _insightsTracks
            .Where(t => t.PlayCounter > 0)
            .OrderByDescending(t => t.PlayCounter)
            .Take(150)
            .ToList();

        // When nothing has been played yet, any track can be picked. The pool is never empty here
        // because of the count check above.
        if (pool.Count == 0) pool = _insightsTracks;

        // Next(pool.Count) returns an index from 0 to Count - 1.
        SpotlightTrack = pool[_rng.Next(pool.Count)];
        RefreshSpotlightDescription();
    }

    private void RefreshSpotlightDescription()
    {
        if (SpotlightTrack == null) return;
        var cutoff90 = DateTime.Now.AddDays(-90);
        // The second format argument is the spotlight's own play counter. The first is the number
        // of tracks with the same DetailId that were last played within 90 days, not a count of
        // plays.
        var totalPlays = SpotlightTrack.PlayCounter;
        var playedRecently = _insightsTracks.Count(t => t.DetailId == SpotlightTrack.DetailId && t.LastPlayed.HasValue && t.LastPlayed.Value > cutoff90);
        SpotlightDescriptionText = string.Format(TranslationHelper.GetString("TrackInsights_PlayedText", StringCasing.Normal), playedRecently, totalPlays);
    }

    private async Task LoadRediscoverTracksAsync()
    {
        await Task.Run(() =>
        {
            var albumCache = ServiceLocator.Instance.AlbumCache;
            // Each album group gets a random sort key, which shuffles the albums before six are
            // taken.
            var shuffled = _insightsTracks
                .GroupBy(t => t.AlbumId)
                .OrderBy(_ => _rng.Next())
                .Take(6)
                .Select(g =>
                {
                    // The six albums are chosen before this lookup. Any album missing from the
                    // cache is dropped, so fewer than six cards can appear.
                    var album = albumCache?.GetById(g.Key);
                    if (album == null) return null;

                    return new AlbumViewModel.AlbumInsightsItem
                    {
                        Album = album,
                        IsNeverPlayed = g.All(t => t.PlayCounter == 0),
                        ArtistDetails = BuildArtistDetailsForAlbum(album.AlbumId)
                    };
                })
                .Where(item => item != null)
                .ToList();

            // The collection is created and assigned inside the callback given to
            // InvokeOnUiThread. Replacing the whole collection raises a single RediscoverTracks
            // change.
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                var observable = new ObservableCollection<AlbumViewModel.AlbumInsightsItem>();
                foreach (var item in shuffled)
                    observable.Add(item);
                RediscoverTracks = observable;
            });
        });
    }

    /// <summary>
    /// Returns an empty list when either cache is unavailable or the album has no artist mapping.
    /// Artist IDs not found in the artist cache are skipped.
    /// </summary>
    private static List<HeliumArtistDetailItem> BuildArtistDetailsForAlbum(int albumId)
    {
        var artistCache = ServiceLocator.Instance.ArtistCache;
        var albumArtistMapperCache = ServiceLocator.Instance.AlbumArtistMapperCache;
        if (artistCache == null || albumArtistMapperCache == null)
            return new List<HeliumArtistDetailItem>();

        var details = new List<HeliumArtistDetailItem>();
        if (!albumArtistMapperCache.AlbumArtistMapper.TryGetValue(albumId, out var artistIds))
            return details;

        foreach (var artistId in artistIds)
        {
            var artist = artistCache.GetById(artistId);
            if (artist != null)
                details.Add(new HeliumArtistDetailItem { ArtistId = artistId, Name = artist.ArtistName });
        }

        // Commands are assigned to artists by position. If either list is longer, the extra
        // entries get no pairing, and those details keep Function unset.
        if (albumArtistMapperCache.CommandsDictionary.TryGetValue(albumId, out var commands))
        {
            var cmds = commands.ToList();
            for (var i = 0; i < details.Count && i < cmds.Count; i++)
                details[i].Function = cmds[i];
        }

        return details;
    }
}
