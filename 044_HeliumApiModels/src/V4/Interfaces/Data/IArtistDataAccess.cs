/*
 * Declares artist storage queries. Entity lists come from GetAll, GetAlbumArtists, GetByIdList and
 * GetFavouriteArtists. The genre, relation, letter and multiple-album-artist lookups return only
 * artist ids, which GetByIdList resolves.
 */
using Helium.Abstractions.Types;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces.Data;

public interface IArtistDataAccess
{
    IEnumerable<Artist> GetAll();

    IEnumerable<Artist> GetAlbumArtists();

    Artist Get(string name);

    void SetRating(int rating, int artistId);

    IEnumerable<Artist> GetByIdList(IEnumerable<int> idList);

    IEnumerable<int> GetByGenre(int genreId);

    void SetFavourite(int id, bool isFavourite);

    IEnumerable<int> GetRelations(int artistId);

    /// <summary>
    /// Narrows the result by a HeliumRelationTypes value, where GetRelations takes only the artist
    /// id.
    /// </summary>
    IEnumerable<int> GetByRelation(int artistId, HeliumRelationTypes relationType);

    IEnumerable<int> GetAllMultipleAlbumArtists();

    IEnumerable<string> GetLetters();

    IEnumerable<int> GetByLetter(string letter);

    Models.Entities.ArtistDetails GetDetails(int id);

    IEnumerable<string> GetAlbumArtistLetters();

    IEnumerable<int> GetAlbumArtistsIdListByLetter(string letter);

    IEnumerable<Artist> GetFavouriteArtists();
}
