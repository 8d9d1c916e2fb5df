/*
 * Declares artist lookups and updates, mixing synchronous and asynchronous members. List queries
 * return ArtistsViewModel, and single lookups return ArtistViewModel, ArtistDetailsViewModel or
 * the Artist entity. Updates take request objects.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Filters.Base;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

public interface IArtistService
{
    Task<ArtistsViewModel> GetAll(ArtistFilter artistFilter);
    /// <summary>
    /// The by-name Get is synchronous, while the by-id overload is asynchronous.
    /// </summary>
    ArtistViewModel Get(string name);
    Task<ArtistViewModel> Get(int id);
    Task<ArtistsViewModel> GetByGenre(int genreId, IPaginationFilter paginationFilter);
    void SetFavourite(int id, bool isFavourite);
    void UpdateArtist(int id, ArtistUpdateRequest request);
    IEnumerable<string> GetCountries();
    void UpdateArtistRelations(int id, ArtistRelationsUpdateRequest request);
    /// <summary>
    /// Takes no id, so invalidation here is not scoped to one artist.
    /// </summary>
    void InvalidateCache();
    Task<IEnumerable<ArtistViewModel>> GetArtistRelations(int artistId);
    Task<ArtistsViewModel> GetByRelation(ArtistRelationFilter artistRelationFilter);
    Task<ArtistsViewModel> GetByLetter(string letter);
    Task<ArtistDetailsViewModel> GetDetailsAsync(int id);
    Task<ArtistsViewModel> GetAlbumArtistsByLetter(string letter);
    Task<ArtistsViewModel> GetFavouriteArtists();
    Task<ArtistsViewModel> GetBySearch(string expr);

    Task<Artist> GetArtistById(int artistId);
    /// <summary>
    /// The nullable return type lets a name with no match yield null instead of an id.
    /// </summary>
    Task<int?> GetArtistIdByName(string name);
}
