/*
 * Declares the asynchronous album queries behind the API. Most return an AlbumsViewModel list
 * chosen by one criterion: artist, genre, year, series, release type, label, letter, collection,
 * added or played date, temperature or free-text search. Several of them also take an AlbumFilter
 * to narrow the result. GetById returns a single AlbumViewModel, and GetSimilar returns its own
 * SimilarAlbumsViewModel.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

public interface IAlbumService
{
    Task<AlbumsViewModel> Get(AlbumFilter albumFilter);
    Task<AlbumsViewModel> GetByArtist(int artistId);
    Task<AlbumsViewModel> GetAppearancesByArtist(int artistId);
    Task<AlbumViewModel> GetById(int id);
    Task<AlbumsViewModel> GetByIdList(IEnumerable<int> ids);
    Task<ReleaseTypeViewModel> GetReleaseTypes();
    Task<IEnumerable<int>> GetReleaseYears();
    Task<SimilarAlbumsViewModel> GetSimilar(int albumId, AlbumFilter albumFilter);
    Task<AlbumsViewModel> GetReleasesByArtistName(string artistName);
    /// <summary>
    /// SetFavourite is the only asynchronous member here that changes state instead of returning
    /// albums.
    /// </summary>
    Task SetFavourite(int id, bool isFavourite);
    Task<AlbumsViewModel> GetByGenre(int id, AlbumFilter albumFilter);
    Task<AlbumsViewModel> GetByYear(int year, AlbumFilter albumFilter);
    Task<AlbumsViewModel> GetBySeries(string series, AlbumFilter albumFilter);
    Task<AlbumsViewModel> GetByReleaseType(int releaseType, AlbumFilter albumFilter);
    Task<AlbumsViewModel> GetByLabel(int labelId);
    Task<AlbumsViewModel> GetByLetter(string letter);
    Task<AlbumsViewModel> GetByFavourite();
    Task<AlbumsViewModel> GetByCollection(int collectionId);
    /// <summary>
    /// The added date arrives as a string here, while the year and year-month variants take
    /// integers.
    /// </summary>
    Task<AlbumsViewModel> GetAlbumsByAddedDate(string date);
    Task<AlbumsViewModel> GetAlbumsByAddedYear(int year);
    Task<AlbumsViewModel> GetAlbumsByAddedYearMonth(int year, int month);
    Task<AlbumsViewModel> GetAlbumsByArtistLetter(string letter);
    Task<AlbumsViewModel> GetAlbumsByTitleLetter(string letter);
    Task<AlbumsViewModel> GetAlbumsByPlayedYear(int year);
    Task<AlbumsViewModel> GetAlbumsByPlayedYearMonth(int year, int month);
    Task<AlbumsViewModel> GetAlbumsByTemperature(int temperature);
    Task<AlbumsViewModel> GetBySearch(string expr);

    /// <summary>
    /// Synchronous and keyed by one album id, unlike the parameterless InvalidateCache of
    /// IArtistService.
    /// </summary>
    void InvalidateCache(int albumId);
}
