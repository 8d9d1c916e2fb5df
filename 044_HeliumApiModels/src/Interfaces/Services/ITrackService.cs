/*
 * Declares the track queries and updates behind the API. Most list queries return a
 * TrackListViewModel picked by one criterion plus a TrackFilter: genre, year, release type,
 * series, initial key, temperature, artist, playlist, smart playlist, rating, volume, letters,
 * dates or expression search. A few take no filter at all. Write members cover play counts,
 * ratings, favourites, BPM, temperature, initial key and tags. InvalidateCache is keyed by track
 * id.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Filters.Base;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Entities.Response;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

public interface ITrackService
{
    IEnumerable<TrackViewModel> GetByAlbum(int albumId);
    TrackViewModel Get(int trackId);
    TrackAccessViewModel VerifyAccess(int trackId);
    Task UpdatePlayCounterAsync(TrackPlayedRequest trackPlayedRequest);
    /// <summary>
    /// SetRating is asynchronous and reports a RatingResult, while SetFavourite, SetBpm and the
    /// other setters are synchronous and return nothing.
    /// </summary>
    Task<RatingResult> SetRating(int trackId, int rating);
    void SetFavourite(int trackId, bool isFavourite);
    Task ReportPlayingAsync(int trackId);
    TrackListViewModel GetByGenre(int genreId, TrackFilter trackFilter);
    TrackListViewModel GetByYear(int year, TrackFilter trackFilter);
    TrackListViewModel GetByReleaseType(int releaseType, TrackFilter trackFilter);
    TrackListViewModel GetBySeries(string series, TrackFilter trackFilter);
    TrackListViewModel GetByInitialKey(string initialKey, TrackFilter trackFilter);
    TrackListViewModel GetByTemperature(int temperature, TrackFilter trackFilter);
    /// <summary>
    /// Combines both criteria with the filter; GetByTemperature is its single-criterion
    /// counterpart.
    /// </summary>
    TrackListViewModel GetByTemperatureAndYear(int temperature, int year, TrackFilter trackFilter);
    Task<TrackListViewModel> GetByArtist(int artistId, TrackFilter trackFilter);
    TrackListViewModel GetByPlaylist(int playlistId, TrackFilter trackFilter);
    TrackListViewModel GetByFilter(TrackFilter trackFilter);
    TrackListViewModel GetAllVirtual(TrackFilter trackFilter);
    TrackListViewModel Find(string artist, string title);
    Task<TrackListViewModel> GetBySmartPlaylist(int smartPlaylistId, TrackFilter trackFilter);
    Task<TrackListViewModel> SimilarAsync(int detailId);
    /// <summary>
    /// Paged through IPaginationFilter rather than TrackFilter, and keyed by a folder path string.
    /// </summary>
    TrackListViewModel GetByFolder(string folder, IPaginationFilter paginationFilter);
    Track GetSimple(int trackId);
    TrackListViewModel GetByLabel(int labelId);
    void SetBpm(int trackId, int bpm);
    /// <summary>
    /// Temperature is a float here, while GetByTemperature and GetByTemperatureAndYear take an int.
    /// </summary>
    void SetTemperature(int trackId, float temperature);
    void SetInitialKey(int trackId, string initialKey);
    TrackListViewModel GetByRating(int rating, TrackFilter trackFilter);
    TrackListViewModel GetByVolume(int volumeId, TrackFilter trackFilter);
    TrackListViewModel GetByFavourite();
    /// <summary>
    /// Played and added dates arrive as strings here, while the year and year-month variants take
    /// integers with a TrackFilter.
    /// </summary>
    TrackListViewModel GetByPlayedDate(string playedDate);
    TrackListViewModel GetByAddedDate(string addedDate);
    TrackListViewModel GetByPlayedYear(int year, TrackFilter trackFilter);
    TrackListViewModel GetByPlayedYearMonth(int year, int month, TrackFilter trackFilter);
    TrackListViewModel GetByAddedYear(int year, TrackFilter trackFilter);
    TrackListViewModel GetByAddedYearMonth(int year, int month, TrackFilter trackFilter);
    TrackListViewModel GetByAlbumLetter(string letter, TrackFilter trackFilter);
    TrackListViewModel GetByArtistLetter(string letter, TrackFilter trackFilter);
    IEnumerable<string> GetTitlesByLetter(string letter);
    TrackListViewModel GetByTitleLetter(string letter, TrackFilter trackFilter);
    TrackListViewModel GetByTitle(string title);
    TrackListViewModel GetByExpression(string expression, SearchTrackFilter trackFilter);
    /// <summary>
    /// Lyrics are looked up by detail id, as in SimilarAsync, not by track id.
    /// </summary>
    LyricsResponse GetLyrics(int detailId);
    /// <summary>
    /// Returns a TrackListViewModel, whereas GetByAlbum returns bare TrackViewModel items for an
    /// album id.
    /// </summary>
    TrackListViewModel ByAlbum(int albumId);
    TrackListViewModel GetByCustomSearch(CustomSearchParams searchParams);
    void InvalidateCache(int trackId);
    NowPlayingViewModel GetAsNowPlaying(int trackId);
    void UpdateTags(UpdateTrackTagsRequest request);

    /// <summary>
    /// Ids of the tracks added to the library between the two dates, both inclusive.
    /// </summary>
    IEnumerable<int> GetIdListByAddedRange(DateOnly from, DateOnly to);
}
