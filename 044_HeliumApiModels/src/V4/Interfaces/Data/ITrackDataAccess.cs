/*
 * Declares track storage access. Entity reads return Track or TrackEntry objects, while most
 * filter lookups return only integer id lists. SimilarAsync and GetIdListBySmartPlaylist are the
 * only asynchronous members. Writes cover favourite, rating, play counter and BPM, and
 * GetSubtrackOffsets returns a subtrack's start and end positions as a named tuple.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.V4.Types;

namespace Helium.Api.Models.V4.Interfaces.Data;

public interface ITrackDataAccess
{
    Track Get(int trackId);

    IEnumerable<Track> GetAll();

    IEnumerable<Track> GetByAlbum(int albumId);

    IEnumerable<Track> GetByArtist(string artistName);

    IEnumerable<Track> GetByParent(int parentId);

    /// <summary>
    /// Returns TrackEntry rather than Track, the only member here to do so.
    /// </summary>
    IEnumerable<TrackEntry> GetByPlaylist(int playlistId);

    IEnumerable<Track> GetByRootPath(RootPath rootPath);

    ICollection<int> GetIdListByArtistAndTitle(string artist, string title);

    ICollection<int> GetIdListByArtistId(int artistId);

    ICollection<int> GetIdListByFolder(string folder);

    ICollection<int> GetIdListByGenre(int genreId);

    ICollection<int> GetIdListByRating(int rating);

    ICollection<int> GetIdListByFavourite();

    ICollection<int> GetByPlayedDate(string playedDate);

    ICollection<int> GetByAddedDate(string addedDate);

    ICollection<int> GetByExpression(string expression, SearchTrackFilter searchTrackFilter);

    ICollection<int> GetIdListByVolume(int volumeId);

    ICollection<int> GetIdListByPublisher(int publisherId);

    Task<ICollection<int>> SimilarAsync(int detailId);

    ICollection<int> GetIdListBySearchText(string searchText);

    Task<ICollection<int>> GetIdListBySmartPlaylist(int smartPlaylistId);

    ICollection<int> GetIdListByYear(int year);

    IEnumerable<MultipleArtist> GetMultipleArtists();

    /// <summary>
    /// Returns a dictionary keyed by an integer, each key mapping to a list of MultipleArtist,
    /// whereas GetMultipleArtists returns one flat sequence.
    /// </summary>
    IDictionary<int, List<MultipleArtist>> GetMultipleArtists2();

    Track GetSimple(int trackId);

    IEnumerable<Track> Search(string searchText);

    void SetFavourite(int trackId, bool isFavourite);

    /// <summary>
    /// Returns an integer, unlike SetFavourite and SetBpm, which return nothing.
    /// </summary>
    int SetRating(int trackId, int rating);

    void UpdatePlayCounter(int trackId);

    void SetBpm(int trackId, int bpm);

    string GetFilePath(int trackId);

    IEnumerable<string> GetRatings();

    string GetLyrics(int detailId);

    bool IsSubtrack(int detailId);

    (int startPosition, int endPosition) GetSubtrackOffsets(int trackId);

    ICollection<int> GetIdListByCustomSearch(string field, string value);

    /// <summary>
    /// Takes the same expression and SearchTrackFilter pair as GetByExpression.
    /// </summary>
    ICollection<int> GetByExpressionWithComplexSearch(string expression, SearchTrackFilter searchTrackFilter);
}
