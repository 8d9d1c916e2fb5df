/*
 * Reads and updates tracks. Most queries return only track id collections, keyed for example by
 * artist, folder, genre, rating, dates, letters, search expressions, smart playlists, year, key or
 * temperature. Get or GetSimple loads one Track by id. Writes cover favourites, ratings, play
 * counts, BPM, temperature, key, lyrics and tags, plus album-level fields addressed by album id.
 * Only SimilarAsync and GetIdListBySmartPlaylist are asynchronous.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Types;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Api.Models.Interfaces.Data;

public interface ITrackDataAccess
{
    Track Get(int trackId);

    IEnumerable<Track> GetAll();

    IEnumerable<Track> GetByAlbum(int albumId);

	IEnumerable<Track> GetByArtist(string artistName);

	IEnumerable<Track> GetByParent(int parentId);

	/// <summary>
	/// Returns TrackEntry items rather than Track, unlike the other list reads.
	/// </summary>
	IEnumerable<TrackEntry> GetByPlaylist(int playlistId);

	IEnumerable<Track> GetByRootPath(RootPath rootPath);

	ICollection<int> GetIdListByArtistAndTitle(string artist, string title);

	ICollection<int> GetIdListByArtistId(int artistId);

	ICollection<int> GetArtistIdsForTrack(int trackId);

	ICollection<int> GetIdListByFolder(string folder);

	ICollection<int> GetIdListByGenre(int genreId);

	ICollection<int> GetIdListByRating(int rating);

	ICollection<int> GetIdListByFavourite();

	ICollection<int> GetByPlayedDate(string playedDate);

	ICollection<int> GetByAddedDate(string addedDate);

	ICollection<int> GetByPlayedYear(int year);

	ICollection<int> GetByPlayedYearMonth(int year, int month);

	ICollection<int> GetByAddedYear(int year);

	ICollection<int> GetByAddedYearMonth(int year, int month);

	ICollection<int> GetIdListByAlbumLetter(string letter);

	ICollection<int> GetIdListByArtistLetter(string letter);

	IEnumerable<string> GetTitleLetters();

	IEnumerable<string> GetDistinctTitlesByLetter(string letter);

	ICollection<int> GetIdListByTitleLetter(string letter);

	ICollection<int> GetIdListByTitle(string title);

	/// <summary>
	/// Takes a search expression with a SearchTrackFilter; GetByExpressionWithComplexSearch has the
	/// same signature.
	/// </summary>
	ICollection<int> GetByExpression(string expression, SearchTrackFilter searchTrackFilter);

	ICollection<int> GetIdListByVolume(int volumeId);

	ICollection<int> GetIdListByPublisher(int publisherId);

	Task<ICollection<int>> SimilarAsync(int detailId);

	ICollection<int> GetIdListBySearchText(string searchText);

	Task<ICollection<int>> GetIdListBySmartPlaylist(int smartPlaylistId);

	ICollection<int> GetIdListByYear(int year);

	ICollection<int> GetIdListByReleaseType(int releaseType);

	ICollection<int> GetIdListBySeries(string series);

	ICollection<int> GetIdListByInitialKey(string initialKey);

	ICollection<int> GetIdListByTemperature(int temperature);

	ICollection<int> GetIdListByTemperatureAndYear(int temperature, int year);

	IEnumerable<MultipleArtist> GetMultipleArtists();

	/// <summary>
	/// The 2 variants return the same item types, grouped in a dictionary under an int key instead
	/// of as a flat sequence.
	/// </summary>
	IDictionary<int, List<MultipleArtist>> GetMultipleArtists2();

	IEnumerable<TrackGenre> GetMultipleGenres();

	IDictionary<int, List<TrackGenre>> GetMultipleGenres2();

	Track GetSimple(int trackId);

    IEnumerable<Track> Search(string searchText);

    void SetFavourite(int trackId, bool isFavourite);

	/// <summary>
	/// Returns an int, unlike SetFavourite and the other setters, which return nothing.
	/// </summary>
	int SetRating(int trackId, int rating);

    void UpdatePlayCounter(int trackId);

	void SetBpm(int trackId, int bpm);

	/// <summary>
	/// Takes temperature as a float, while GetIdListByTemperature queries by int.
	/// </summary>
	void SetTemperature(int trackId, float temperature);

	void SetInitialKey(int trackId, string initialKey);

    string GetFilePath(int trackId);

    IEnumerable<string> GetRatings();

	string GetLyrics(int detailId);

	void UpdateLyrics(int detailId, string lyrics);

	/// <summary>
	/// Takes a detail id, while GetSubtrackOffsets takes a track id and returns start and end
	/// offsets as a named tuple.
	/// </summary>
	bool IsSubtrack(int detailId);

	(int cueStart, int cueEnd) GetSubtrackOffsets(int trackId);

	ICollection<int> GetIdListByCustomSearch(string field, string value);

	ICollection<int> GetByExpressionWithComplexSearch(string expression, SearchTrackFilter searchTrackFilter);

	Dictionary<int, int> GetHistoryForAlbumTracks(int albumId);

	void UpdateTags(int trackId, UpdateTrackTagsRequest request);

	/// <summary>
	/// Needs the album id as well as the track id, unlike UpdateTags, which takes the same request
	/// type.
	/// </summary>
	void UpdateExternalIds(int trackId, int albumId, UpdateTrackTagsRequest request);

	/// <summary>
	/// Both flag one track by id and return nothing.
	/// </summary>
	void MarkDirty(int trackId);
	void MarkRatingDirty(int trackId);

	/// <summary>
	/// These album-level writes are keyed by album id, not track id.
	/// </summary>
	void UpdateAlbumName(int albumId, string albumName);

	void UpdateAlbumArtist(int albumId, string albumArtist);

	void RecalculateAlbumArtist(int albumId);

	void UpdateAlbumYear(int albumId, int year);

	void UpdateAlbumReleaseType(int albumId, int releaseType);

	void UpdateAlbumLabel(int albumId, string albumLabel);
}
