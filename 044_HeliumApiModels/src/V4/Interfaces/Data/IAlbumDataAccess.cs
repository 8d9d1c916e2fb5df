/*
 * Declares album storage queries. Most lookups return integer id lists rather than entities, and
 * GetByIdListAsync turns such a list into Album entities. GetAll, GetReleasesByArtistName and
 * GetByIdListAsync return entities directly. The added and played date members return strings: a
 * year list first, then the months of one year, then the days of one year and month.
 */
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.Types;

namespace Helium.Api.Models.V4.Interfaces.Data;

public interface IAlbumDataAccess
{
    Task<IEnumerable<Album>> GetAll();

    ICollection<int> GetReleasesByArtistId(int artistId);

    ICollection<int> GetAppearancesByArtistId(int artistId);

    IEnumerable<ReleaseType> GetReleaseTypes();

    IEnumerable<int> GetReleaseYears();

    int UpdateAlbumRating(int albumId);

    IEnumerable<int> GetSimilar(int albumId);

    IEnumerable<Album> GetReleasesByArtistName(string artistName);

    /// <summary>
    /// Asynchronous, unlike the artist and track SetFavourite methods, which are synchronous.
    /// </summary>
    Task SetFavourite(int id, bool isFavourite);

    IEnumerable<int> GetByGenre(int id);

    IEnumerable<int> GetByYear(int year);

    Task<ICollection<int>> GetIdListByLabel(int labelId);

    Task<ICollection<int>> GetIdListByAlbumCollection(int albumCollectionId);

    Task<IEnumerable<MultipleAlbumArtist>> GetMultipleAlbumArtists();

    ICollection<int> GetAlbumArtistReleaseByArtistId(int artistId);

    IEnumerable<string> GetLetters();

    Task<ICollection<int>> GetIdListByLetter(string letter);

    ICollection<int> GetIdListByFavourite();

    ICollection<int> GetAlbumsByAddedDate(string date);

    IEnumerable<string> AddedYears();

    IEnumerable<string> AddedYearsMonths(int year);

    IEnumerable<string> AddedYearsMonthsDays(int year, int month);

    IEnumerable<string> PlayedYears();

    IEnumerable<string> PlayedYearsMonths(int year);

    IEnumerable<string> PlayedYearsMonthsDays(int year, int month);

    ICollection<int> GetIdListBySearch(string expr);

    Task<IEnumerable<Album>> GetByIdListAsync(IEnumerable<int> idList);
}
