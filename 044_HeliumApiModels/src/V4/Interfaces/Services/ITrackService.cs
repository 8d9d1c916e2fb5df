/*
 * Declares the track service contract: single-track lookups, many list queries returning a
 * TrackListViewModel, per-track writes for rating, favourite flag, BPM and play counts, a cache
 * hook keyed by track id, and a now-playing projection. Nine list queries take a TrackFilter,
 * GetByExpression takes a SearchTrackFilter, and the rest take only their key or no argument.
 */
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.ViewModels;


namespace Helium.Api.Models.V4.Interfaces.Services;

public interface ITrackService
{
    #region Get a list and populate
    /// <summary>
    /// Returns a plain sequence of view models, whereas ByAlbum returns the album's tracks as a
    /// TrackListViewModel.
    /// </summary>
    IEnumerable<TrackViewModel> GetByAlbum(int albumId);
    TrackViewModel Get(int trackId);
    TrackAccessViewModel VerifyAccess(int trackId);
    Task UpdatePlayCounterAsync(TrackPlayedRequest trackPlayedRequest);
    /// <summary>
    /// Unlike SetFavourite and SetBpm, a rating write hands back a RatingResult.
    /// </summary>
    RatingResult SetRating(int trackId, int rating);
    void SetFavourite(int trackId, bool isFavourite);
    Task ReportPlayingAsync(int trackId);
    TrackListViewModel GetByGenre(int genreId, TrackFilter trackFilter);
    TrackListViewModel GetByYear(int year, TrackFilter trackFilter);
    TrackListViewModel GetByArtist(int artistId, TrackFilter trackFilter);
    TrackListViewModel GetByPlaylist(int playlistId, TrackFilter trackFilter);
    TrackListViewModel GetByFilter(TrackFilter trackFilter);
    TrackListViewModel GetAllVirtual(TrackFilter trackFilter);
    TrackListViewModel Find(string artist, string title);
    TrackListViewModel GetBySmartPlaylist(int smartPlaylistId, TrackFilter trackFilter);
    /// <summary>
    /// Keyed by a detail id rather than a track id, like GetLyrics.
    /// </summary>
    Task<TrackListViewModel> SimilarAsync(int detailId);
    TrackListViewModel GetByFolder(string folder);
    /// <summary>
    /// Returns the Track entity itself instead of a view model.
    /// </summary>
    Track GetSimple(int trackId);
    TrackListViewModel GetByLabel(int labelId);
    void SetBpm(int trackId, int bpm);
    TrackListViewModel GetByRating(int rating, TrackFilter trackFilter);
    TrackListViewModel GetByVolume(int volumeId, TrackFilter trackFilter);
    TrackListViewModel GetByFavourite();
    /// <summary>
    /// The date arrives as a string, and the signature does not fix its format.
    /// </summary>
    TrackListViewModel GetByPlayedDate(string playedDate);
    TrackListViewModel GetByAddedDate(string addedDate);
    TrackListViewModel GetByExpression(string expression, SearchTrackFilter trackFilter);

    string GetLyrics(int detailId);
    TrackListViewModel ByAlbum(int albumId);
    TrackListViewModel GetByCustomSearch(CustomSearchParams searchParams);

    #endregion

    #region Invalidate cache

    void InvalidateCache(int trackId);

    #endregion

    #region Utilities

    NowPlayingViewModel GetAsNowPlaying(int trackId);

    #endregion
}
