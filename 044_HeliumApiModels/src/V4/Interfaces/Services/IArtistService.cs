/*
 * Declares artist queries that return view models, all synchronously. GetAll takes an optional
 * ArtistFilter, GetByGenre a pagination filter and GetByRelation a relation filter. Get is
 * overloaded by name and by id, and GetArtistById returns the Artist entity itself.
 */
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.V4.Entities.Filters.Base;
using Helium.Api.Models.V4.ViewModels;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IArtistService
{
    ArtistsViewModel GetAll(ArtistFilter? artistFilter);

    ArtistViewModel Get(string name);

    ArtistViewModel Get(int id);

    ArtistsViewModel GetByGenre(int genreId, IPaginationFilter paginationFilter);

    void SetFavourite(int id, bool isFavourite);

    ArtistsViewModel GetByRelation(ArtistRelationFilter artistRelationFilter);

    ArtistsViewModel GetByLetter(string letter);

    ArtistDetailsViewModel GetDetails(int id);

    ArtistsViewModel GetAlbumArtistsByLetter(string letter);

    ArtistsViewModel GetFavouriteArtists();

    ArtistsViewModel GetBySearch(string expr);

    Artist GetArtistById(int artistId);
}
