/*
 * Serves track lists and track edits for the API. Nearly every list method asks the data layer for
 * a collection of ids and hands it to All, which returns every match, or to Page, which filters,
 * sorts and slices it; both resolve ids to view models through the tracks cache. Edits write
 * through the data layer first and then either patch the cached track (play count, favourite) or
 * clear the cache. Play events also go to the scrobbler as ScrobbleTrack values built by
 * ToScrobble.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Helium.Api.Logic.Extensions;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Filters.Base;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Entities.Response;
using Helium.Api.Models.Exceptions;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Logic.Services;

/// <summary>
/// Track lists and track changes. Lists are id lists from the data layer turned into view models
/// through the tracks cache (in the order of the ids), then filtered (favourite, minimum rating,
/// free text over artist, title and album), sorted (TrackFilter.OrderBy) and paged
/// (StartIndex/PageSize). Changes go to the data layer and refresh the cached track.
/// </summary>
public class TrackService : ITrackService
{
    /// <summary>LRC time tags ("[01:23.45]") at a line start mark time-coded lyrics.</summary>
    private static readonly Regex TimeCode = new(@"^\s*\[\d{1,3}:\d{2}([.:]\d{1,3})?\]", RegexOptions.Multiline);

    private readonly ITrackDataAccess _trackDataAccess;
    /// <summary>
    /// Every read in this class goes through this cache, so each write must be followed by a patch
    /// or an invalidation to keep reads current.
    /// </summary>
    private readonly ITracksCache _tracksCache;
    /// <summary>
    /// Used by SetRating, to read the album's rating after a change, and by GetAsNowPlaying.
    /// </summary>
    private readonly IAlbumsCache _albumsCache;
    private readonly IArtistDataAccess _artistDataAccess;
    private readonly IFileSystem _fileSystem;
    private readonly ILastFmScrobbler _scrobbler;

    public TrackService(ITrackDataAccess trackDataAccess, ITracksCache tracksCache, IAlbumsCache albumsCache,
        IArtistDataAccess artistDataAccess, IFileSystem fileSystem, ILastFmScrobbler scrobbler)
    {
        _trackDataAccess = trackDataAccess;
        _tracksCache = tracksCache;
        _albumsCache = albumsCache;
        _artistDataAccess = artistDataAccess;
        _fileSystem = fileSystem;
        _scrobbler = scrobbler;
    }

    public IEnumerable<TrackViewModel> GetByAlbum(int albumId)
    {
        // Unlike ByAlbum below, returns the bare tracks with no pagination wrapper.
        return Tracks(_trackDataAccess.GetByAlbum(albumId).Select(t => t.Id).ToList());
    }

    public TrackListViewModel ByAlbum(int albumId)
    {
        return All(_trackDataAccess.GetByAlbum(albumId).Select(t => t.Id).ToList());
    }

    public TrackViewModel Get(int trackId)
    {
        // An id that yields no track becomes a NotFoundException here, whereas the play, favourite
        // and now-playing methods skip such an id silently.
        return Tracks(new[] { trackId }).FirstOrDefault() ?? throw new NotFoundException($"Track {trackId} was not found.");
    }

    public Track GetSimple(int trackId)
    {
        return _trackDataAccess.GetSimple(trackId);
    }

    /// <summary>
    /// Whether the track's file (path redirects applied) exists and can be opened for reading.
    /// </summary>
    public TrackAccessViewModel VerifyAccess(int trackId)
    {
        // Redirects are applied before the checks. A null or empty path or a missing file is
        // reported as FileNotFound before anything is opened.
        var path = _fileSystem.ApplyPathRedirects(_trackDataAccess.GetFilePath(trackId));
        if (string.IsNullOrEmpty(path) || !_fileSystem.FileExists(path))
        {
            return new TrackAccessViewModel { CanAccess = false, AccessErrorType = AccessErrorType.FileNotFound };
        }

        try
        {
            // Opening the file and closing it at once proves read access; no handle outlives the
            // check.
            using (File.OpenRead(path))
            {
            }

            return new TrackAccessViewModel { CanAccess = true };
        }
        catch (Exception e) when (e is UnauthorizedAccessException or IOException)
        {
            // Only access and I/O errors become AccessDenied; any other exception propagates to
            // the caller.
            return new TrackAccessViewModel { CanAccess = false, AccessErrorType = AccessErrorType.AccessDenied };
        }
    }

    public async Task UpdatePlayCounterAsync(TrackPlayedRequest trackPlayedRequest)
    {
        // The stored counter is raised first. The cached track is then raised by one by hand and
        // written back so the cache agrees without a reload. An id that yields no cached track
        // gets the stored increment but no scrobble.
        _trackDataAccess.UpdatePlayCounter(trackPlayedRequest.TrackId);
        var track = Tracks(new[] { trackPlayedRequest.TrackId }).FirstOrDefault();
        if (track == null)
        {
            return;
        }

        track.PlayCounter++;
        _tracksCache.UpdateTrack(track);
        var scrobble = ToScrobble(track);
        // The scrobble carries the start time the client reported rather than the time of this
        // call.
        scrobble.WhenStartedPlaying = trackPlayedRequest.StartTime;
        await _scrobbler.ScrobbleAsync(scrobble);
    }

    public async Task ReportPlayingAsync(int trackId)
    {
        var track = Tracks(new[] { trackId }).FirstOrDefault();
        if (track != null)
        {
            // Now-playing changes nothing stored, and a track that can't be found is skipped
            // silently.
            await _scrobbler.NowPlayingAsync(ToScrobble(track));
        }
    }

    /// <summary>
    /// Stores the rating and reports the new ratings of the track, its album and its artists.
    /// </summary>
    public async Task<RatingResult> SetRating(int trackId, int rating)
    {
        // The value reported back is what the data layer returns, not the requested rating.
        var newRating = _trackDataAccess.SetRating(trackId, rating);
        InvalidateCache(trackId);
        // Both caches are cleared before the album is read back, so the album rating isn't served
        // from before the change. A missing track leaves Album null.
        _albumsCache.Invalidate();

        var track = _trackDataAccess.GetSimple(trackId);
        var album = track == null ? null : await _albumsCache.Get(track.AlbumId);
        var artistIds = _trackDataAccess.GetArtistIdsForTrack(trackId);
        // Artist ratings come straight from the data layer, one entry per artist linked to the
        // track.
        var artists = await _artistDataAccess.GetSimpleByIdList(artistIds);

        return new RatingResult
        {
            Track = new RatingValueModel { Id = trackId, Rating = newRating },
            Album = album == null ? null : new RatingValueModel { Id = album.Id, Rating = album.Rating },
            Artists = artists.Select(a => new RatingValueModel { Id = a.Id, Rating = a.Rating }).ToList()
        };
    }

    public void SetFavourite(int trackId, bool isFavourite)
    {
        // Stored first, then the cached track is patched in place rather than clearing the whole
        // cache.
        _trackDataAccess.SetFavourite(trackId, isFavourite);
        var track = Tracks(new[] { trackId }).FirstOrDefault();
        if (track != null)
        {
            track.IsFavourite = isFavourite;
            _tracksCache.UpdateTrack(track);
        }
    }

    /// <summary>
    /// The GetBy methods that take a TrackFilter go through Page and honour its favourite, rating,
    /// text, sort and paging settings. Those without one go through All and return every match.
    /// </summary>
    public TrackListViewModel GetByGenre(int genreId, TrackFilter trackFilter) => Page(_trackDataAccess.GetIdListByGenre(genreId), trackFilter);

    public TrackListViewModel GetByYear(int year, TrackFilter trackFilter) => Page(_trackDataAccess.GetIdListByYear(year), trackFilter);

    public TrackListViewModel GetByReleaseType(int releaseType, TrackFilter trackFilter) => Page(_trackDataAccess.GetIdListByReleaseType(releaseType), trackFilter);

    public TrackListViewModel GetBySeries(string series, TrackFilter trackFilter) => Page(_trackDataAccess.GetIdListBySeries(series), trackFilter);

    public TrackListViewModel GetByInitialKey(string initialKey, TrackFilter trackFilter) => Page(_trackDataAccess.GetIdListByInitialKey(initialKey), trackFilter);

    public TrackListViewModel GetByTemperature(int temperature, TrackFilter trackFilter) => Page(_trackDataAccess.GetIdListByTemperature(temperature), trackFilter);

    public TrackListViewModel GetByTemperatureAndYear(int temperature, int year, TrackFilter trackFilter) =>
        Page(_trackDataAccess.GetIdListByTemperatureAndYear(temperature, year), trackFilter);

    public Task<TrackListViewModel> GetByArtist(int artistId, TrackFilter trackFilter) =>
        Task.FromResult(Page(_trackDataAccess.GetIdListByArtistId(artistId), trackFilter));

    /// <summary>
    /// Playlist entries keep their playlist order and may repeat a track.
    /// </summary>
    public TrackListViewModel GetByPlaylist(int playlistId, TrackFilter trackFilter) =>
        Page(_trackDataAccess.GetByPlaylist(playlistId).Select(e => e.Id).ToList(), trackFilter);

    public TrackListViewModel GetByFilter(TrackFilter trackFilter) => Page(AllIds(), trackFilter);

    /// <summary>
    /// Gives the same result as GetByFilter, since both start from every cached track id.
    /// </summary>
    public TrackListViewModel GetAllVirtual(TrackFilter trackFilter) => Page(AllIds(), trackFilter);

    public TrackListViewModel Find(string artist, string title) => All(_trackDataAccess.GetIdListByArtistAndTitle(artist, title));

    public async Task<TrackListViewModel> GetBySmartPlaylist(int smartPlaylistId, TrackFilter trackFilter) =>
        Page(await _trackDataAccess.GetIdListBySmartPlaylist(smartPlaylistId), trackFilter);

    public async Task<TrackListViewModel> SimilarAsync(int detailId) => All(await _trackDataAccess.SimilarAsync(detailId));

    /// <summary>
    /// Only StartIndex and PageSize are copied from the pagination filter, and the other settings
    /// stay at TrackFilter's defaults.
    /// </summary>
    public TrackListViewModel GetByFolder(string folder, IPaginationFilter paginationFilter) =>
        Page(_trackDataAccess.GetIdListByFolder(folder), new TrackFilter { StartIndex = paginationFilter.StartIndex, PageSize = paginationFilter.PageSize });

    public TrackListViewModel GetByLabel(int labelId) => All(_trackDataAccess.GetIdListByPublisher(labelId));

    public void SetBpm(int trackId, int bpm)
    {
        // BPM, temperature and key changes clear the whole tracks cache instead of patching the
        // cached track.
        _trackDataAccess.SetBpm(trackId, bpm);
        InvalidateCache(trackId);
    }

    public void SetTemperature(int trackId, float temperature)
    {
        _trackDataAccess.SetTemperature(trackId, temperature);
        InvalidateCache(trackId);
    }

    public void SetInitialKey(int trackId, string initialKey)
    {
        _trackDataAccess.SetInitialKey(trackId, initialKey);
        InvalidateCache(trackId);
    }

    public TrackListViewModel GetByRating(int rating, TrackFilter trackFilter) => Page(_trackDataAccess.GetIdListByRating(rating), trackFilter);

    public TrackListViewModel GetByVolume(int volumeId, TrackFilter trackFilter) => Page(_trackDataAccess.GetIdListByVolume(volumeId), trackFilter);

    public TrackListViewModel GetByFavourite() => All(_trackDataAccess.GetIdListByFavourite());

    public TrackListViewModel GetByPlayedDate(string playedDate) => All(_trackDataAccess.GetByPlayedDate(playedDate));

    public TrackListViewModel GetByAddedDate(string addedDate) => All(_trackDataAccess.GetByAddedDate(addedDate));

    public TrackListViewModel GetByPlayedYear(int year, TrackFilter trackFilter) => Page(_trackDataAccess.GetByPlayedYear(year), trackFilter);

    public TrackListViewModel GetByPlayedYearMonth(int year, int month, TrackFilter trackFilter) => Page(_trackDataAccess.GetByPlayedYearMonth(year, month), trackFilter);

    public TrackListViewModel GetByAddedYear(int year, TrackFilter trackFilter) => Page(_trackDataAccess.GetByAddedYear(year), trackFilter);

    public TrackListViewModel GetByAddedYearMonth(int year, int month, TrackFilter trackFilter) => Page(_trackDataAccess.GetByAddedYearMonth(year, month), trackFilter);

    public TrackListViewModel GetByAlbumLetter(string letter, TrackFilter trackFilter) => Page(_trackDataAccess.GetIdListByAlbumLetter(letter), trackFilter);

    public TrackListViewModel GetByArtistLetter(string letter, TrackFilter trackFilter) => Page(_trackDataAccess.GetIdListByArtistLetter(letter), trackFilter);

    public IEnumerable<string> GetTitlesByLetter(string letter) => _trackDataAccess.GetDistinctTitlesByLetter(letter);

    public TrackListViewModel GetByTitleLetter(string letter, TrackFilter trackFilter) => Page(_trackDataAccess.GetIdListByTitleLetter(letter), trackFilter);

    public TrackListViewModel GetByTitle(string title) => All(_trackDataAccess.GetIdListByTitle(title));

    public TrackListViewModel GetByExpression(string expression, SearchTrackFilter trackFilter)
    {
        // The ComplexSearch flag picks between two data-layer queries. The same filter then drives
        // Page, as SearchTrackFilter is accepted where a TrackFilter is expected.
        var ids = trackFilter.ComplexSearch
            ? _trackDataAccess.GetByExpressionWithComplexSearch(expression, trackFilter)
            : _trackDataAccess.GetByExpression(expression, trackFilter);
        return Page(ids, trackFilter);
    }

    public LyricsResponse GetLyrics(int detailId)
    {
        // A track without lyrics yields empty text and IsTimeCoded false. The Multiline pattern
        // checks every line start: "[01:23.45] Hello" on any line counts, but "[1:2] Hello"
        // doesn't, because the seconds need two digits.
        var lyrics = _trackDataAccess.GetLyrics(detailId) ?? string.Empty;
        return new LyricsResponse { Lyrics = lyrics, IsTimeCoded = TimeCode.IsMatch(lyrics) };
    }

    /// <summary>
    /// As with GetByFolder, only the paging values of the request reach Page.
    /// </summary>
    public TrackListViewModel GetByCustomSearch(CustomSearchParams searchParams) =>
        Page(_trackDataAccess.GetIdListByCustomSearch(searchParams.Field, searchParams.Value),
            new TrackFilter { StartIndex = searchParams.StartIndex, PageSize = searchParams.PageSize });

    /// <summary>
    /// The cache holds whole track lists, so a changed track refreshes the whole list on next use.
    /// </summary>
    public void InvalidateCache(int trackId)
    {
        _tracksCache.Invalidate();
    }

    public NowPlayingViewModel GetAsNowPlaying(int trackId)
    {
        // Get throws NotFoundException for an unknown id, and the album lookup is waited on
        // synchronously. Bpm is stored as text, so an empty or non-numeric value gives 0, and a
        // missing CurrentTrack gives 0.
        var track = Get(trackId);
        var album = _albumsCache.Get(track.AlbumId).GetAwaiter().GetResult();
        return new NowPlayingViewModel
        {
            DetailId = track.Id,
            Title = track.Title,
            Artists = track.Artists?.ToList() ?? new List<MultipleArtist>(),
            Genres = track.Genres?.ToList() ?? new List<TrackGenre>(),
            Album = album,
            Rating = track.Rating,
            Bpm = int.TryParse(track.Bpm, out var bpm) ? bpm : 0,
            Filename = track.FileName,
            Duration = track.SongLength,
            ReleaseYear = track.ReleaseYear,
            IsFavourite = track.IsFavourite,
            IsSubtrack = track.IsSubtrack,
            SongOffset = track.Offset,
            ParentCurrentTrack = track.CurrentTrack ?? 0
        };
    }

    public void UpdateTags(UpdateTrackTagsRequest request)
    {
        // A null TrackIds list updates nothing but still clears the cache. Each track is marked
        // dirty right after its tag update, and the cache is cleared once after the loop, not per
        // track.
        foreach (var trackId in request.TrackIds ?? new List<int>())
        {
            _trackDataAccess.UpdateTags(trackId, request);
            _trackDataAccess.MarkDirty(trackId);
        }

        _tracksCache.Invalidate();
    }

    /// <summary>
    /// Tracks added on the days from <paramref name="from"/> to <paramref name="to"/>, both
    /// inclusive, one day at a time through the data layer's added-date query.
    /// </summary>
    public IEnumerable<int> GetIdListByAddedRange(DateOnly from, DateOnly to)
    {
        var ids = new List<int>();
        // Days are queried one by one, so a range of n days makes n data-layer calls. A from after
        // to runs no query and returns an empty list, and from equal to to queries one day. Ids
        // found on several days appear once.
        for (var day = from; day <= to; day = day.AddDays(1))
        {
            ids.AddRange(_trackDataAccess.GetByAddedDate(day.ToString("yyyy-MM-dd")));
        }

        return ids.Distinct().ToList();
    }

    private ICollection<int> AllIds()
    {
        // Item1 of the cache's GetAll result holds the tracks, and their ids in cache order stand
        // for the whole library.
        return _tracksCache.GetAll().Item1.Select(t => t.Id).ToList();
    }

    private List<TrackViewModel> Tracks(ICollection<int> ids)
    {
        // Item1 of the cache's result holds the resolved view models, and every list and
        // single-track read in this class passes through this lookup.
        return _tracksCache.GetByIdList(ids).Item1.ToList();
    }

    /// <summary>
    /// Every track of the ids, unpaged.
    /// </summary>
    private TrackListViewModel All(ICollection<int> ids)
    {
        // PageSize and TotalItems both equal the track count, so a client sees one full page with
        // nothing left.
        var tracks = Tracks(ids);
        return new TrackListViewModel
        {
            Tracks = tracks,
            Pagination = new Pagination { StartIndex = 0, PageSize = tracks.Count, TotalItems = tracks.Count, ItemsLeft = 0 }
        };
    }

    private TrackListViewModel Page(ICollection<int> ids, TrackFilter trackFilter)
    {
        // A null filter becomes a default TrackFilter, and paging then uses that type's default
        // StartIndex and PageSize.
        trackFilter ??= new TrackFilter();
        IEnumerable<TrackViewModel> tracks = Tracks(ids);

        // Filters apply in the order favourite, minimum rating, free text, each narrowing the
        // previous result. They stay lazy until the ToList below, and IsFavourite false or null
        // applies no favourite filter.
        if (trackFilter.IsFavourite == true)
        {
            tracks = tracks.Where(t => t.IsFavourite);
        }

        // MinRating is inclusive: 3 keeps tracks rated 3 and up.
        if (trackFilter.MinRating is { } minRating)
        {
            tracks = tracks.Where(t => t.Rating >= minRating);
        }

        if (!string.IsNullOrWhiteSpace(trackFilter.FreeText))
        {
            // The text is trimmed and then matched as a case-insensitive substring of the artist,
            // title or album name.
            var text = trackFilter.FreeText.Trim();
            tracks = tracks.Where(t => Contains(t.Artist, text) || Contains(t.Title, text) || Contains(t.AlbumName, text));
        }

        if (!string.IsNullOrWhiteSpace(trackFilter.OrderBy))
        {
            // Without OrderBy the tracks keep the order in which Tracks returned them.
            tracks = tracks.OrderBy(trackFilter.OrderBy, trackFilter.SortOrder);
        }

        // TotalItems counts every track left after filtering, not just those on the page.
        var filtered = tracks.ToList();
        // With 25 filtered tracks, StartIndex 10 and PageSize 10 give 10 tracks and ItemsLeft 25 -
        // 10 - 10 = 5, and StartIndex 20 gives 5 tracks and ItemsLeft 0. A StartIndex past the end
        // gives an empty page, and Math.Max keeps ItemsLeft from going negative.
        var page = filtered.Skip(trackFilter.StartIndex).Take(trackFilter.PageSize).ToList();
        return new TrackListViewModel
        {
            Tracks = page,
            Pagination = new Pagination
            {
                StartIndex = trackFilter.StartIndex,
                PageSize = trackFilter.PageSize,
                TotalItems = filtered.Count,
                ItemsLeft = Math.Max(0, filtered.Count - trackFilter.StartIndex - page.Count)
            }
        };
    }

    /// <summary>
    /// A null field never matches, and the comparison follows the current culture and ignores case.
    /// </summary>
    private static bool Contains(string value, string text) =>
        value != null && value.Contains(text, StringComparison.CurrentCultureIgnoreCase);

    /// <summary>
    /// A missing track number becomes 0, and SongLength is read as seconds for the duration.
    /// </summary>
    private static ScrobbleTrack ToScrobble(TrackViewModel track) => new()
    {
        Title = track.Title,
        Artist = track.Artist,
        Album = track.AlbumName,
        TrackNumber = track.CurrentTrack ?? 0,
        Duration = TimeSpan.FromSeconds(track.SongLength)
    };
}
