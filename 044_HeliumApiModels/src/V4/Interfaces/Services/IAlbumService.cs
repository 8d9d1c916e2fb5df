/*
 * Declares album queries for the API. Most of them return an AlbumsViewModel asynchronously.
 * GetReleaseTypes, GetReleaseYears, GetReleasesByArtistName and InvalidateCache are synchronous.
 * Get, GetByGenre and GetByYear take a nullable AlbumFilter, GetSimilar takes a non-nullable one,
 * and GetById returns a single AlbumViewModel.
 */
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IAlbumService
{
    Task<AlbumsViewModel> Get(AlbumFilter? albumFilter);

    Task<AlbumsViewModel> GetByArtist(int artistId);

    Task<AlbumsViewModel> GetAppearancesByArtist(int artistId);

    Task<AlbumViewModel> GetById(int id);

    ReleaseTypeViewModel GetReleaseTypes();

    IEnumerable<int> GetReleaseYears();

    Task<SimilarAlbumsViewModel> GetSimilar(int albumId, AlbumFilter albumFilter);

    AlbumsViewModel GetReleasesByArtistName(string artistName);

    Task SetFavourite(int id, bool isFavourite);

    Task<AlbumsViewModel> GetByGenre(int id, AlbumFilter? albumFilter);

    Task<AlbumsViewModel> GetByYear(int year, AlbumFilter? albumFilter);

    Task<AlbumsViewModel> GetByLabel(int labelId);

    Task<AlbumsViewModel> GetByLetter(string letter);

    Task<AlbumsViewModel> GetByFavourite();

    Task<AlbumsViewModel> GetByCollection(int collectionId);

    Task<AlbumsViewModel> GetAlbumsByAddedDate(string date);

    Task<AlbumsViewModel> GetBySearch(string expr);

    /// <summary>
    /// Takes a single album id, while the album cache's own Invalidate takes no arguments.
    /// </summary>
    void InvalidateCache(int albumId);
}
