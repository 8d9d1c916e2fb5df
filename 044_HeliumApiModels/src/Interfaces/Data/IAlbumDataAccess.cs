/*
 * Reads and updates albums in the database. Most queries return only album id lists, for example
 * by artist, genre, year, label, letter, search, or added or played date. GetByIdListAsync or
 * GetSimpleByIdListAsync then loads Album entities for those ids. Date browsing goes in steps: the
 * years, then a year's months, then a month's days, each returned as strings. Every member is
 * asynchronous except GetSimilar.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Types;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Api.Models.Interfaces.Data;

public interface IAlbumDataAccess
{
	Task<IEnumerable<Album>> GetAll();

	Task<ICollection<int>> GetReleasesByArtistId(int artistId);

	Task<ICollection<int>> GetAppearancesByArtistId(int artistId);

	Task<IEnumerable<ReleaseType>> GetReleaseTypes();

	Task<string> GetAlbumReview(int albumId);

	Task<IEnumerable<int>> GetReleaseYears();

	Task<int> UpdateAlbumRating(int albumId);

	IEnumerable<int> GetSimilar(int albumId);

	Task<IEnumerable<Album>> GetReleasesByArtistName(string artistName);

	Task SetFavourite(int id, bool isFavourite);

	Task<IEnumerable<int>> GetByGenre(int id);

	Task<IEnumerable<int>> GetByYear(int year);

	Task<IEnumerable<int>> GetBySeries(string series);

	Task<IEnumerable<int>> GetByReleaseType(int releaseType);

	Task<ICollection<int>> GetIdListByLabel(int labelId);

	Task<ICollection<int>> GetIdListByAlbumCollection(int albumCollectionId);

	Task<IEnumerable<MultipleAlbumArtist>> GetMultipleAlbumArtists();

	Task<ICollection<int>> GetAlbumArtistReleaseByArtistId(int artistId);

	Task<IEnumerable<string>> GetLetters();

	Task<ICollection<int>> GetIdListByLetter(string letter);

	Task<ICollection<int>> GetIdListByFavourite();

	/// <summary>
	/// Takes the added date as a string, while the year and year-month variants take ints.
	/// </summary>
	Task<ICollection<int>> GetAlbumsByAddedDate(string date);

	Task<ICollection<int>> GetAlbumsByAddedYear(int year);

	Task<ICollection<int>> GetAlbumsByAddedYearMonth(int year, int month);

	Task<ICollection<int>> GetAlbumsByArtistLetter(string letter);

	Task<ICollection<int>> GetAlbumsByTitleLetter(string letter);

	Task<ICollection<int>> GetAlbumsByPlayedYear(int year);

	Task<ICollection<int>> GetAlbumsByPlayedYearMonth(int year, int month);

	Task<ICollection<int>> GetAlbumsByTemperature(int temperature);

	/// <summary>
	/// The added-date lists narrow one level at a time, and each level needs the year or the year
	/// and month chosen at the level above; the played-date lists below work the same way.
	/// </summary>
	Task<IEnumerable<string>> AddedYears();

	Task<IEnumerable<string>> AddedYearsMonths(int year);

	Task<IEnumerable<string>> AddedYearsMonthsDays(int year, int month);

	Task<IEnumerable<string>> PlayedYears();

	Task<IEnumerable<string>> PlayedYearsMonths(int year);

	Task<IEnumerable<string>> PlayedYearsMonthsDays(int year, int month);

	Task<ICollection<int>> GetIdListBySearch(string expr);

	/// <summary>
	/// Loads the ids gathered by the queries above. The Simple variant has the same signature and
	/// also returns Album entities.
	/// </summary>
	Task<IEnumerable<Album>> GetByIdListAsync(IEnumerable<int> idList);

	Task<IEnumerable<Album>> GetSimpleByIdListAsync(IEnumerable<int> idList);
}
