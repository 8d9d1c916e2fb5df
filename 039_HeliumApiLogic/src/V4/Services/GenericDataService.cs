/*
 * Runs one free-text search across albums, artists and tracks and bundles the three results. Each
 * query gets its own filter with only the search text and page size copied in, so the page size
 * caps each category on its own rather than the combined total.
 */
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using System.Threading.Tasks;

namespace Helium.Api.Logic.V4.Services
{
    public class GenericDataService : IGenericDataService
    {
        public GenericDataService(
            IAlbumService albumService,
            IArtistService artistService,
            ITrackService trackService)
        {
            _albumService = albumService;
            _artistsService = artistService;
            _trackService = trackService;
        }

        public async Task<SearchResultViewModel> GetSearchResult(SearchFilter searchFilter)
        {
            // The album and artist lookups are awaited one after the other, not in parallel, and
            // the track lookup is a synchronous call made after both finish. A failure in any of
            // them ends the search with no partial result.
            AlbumsViewModel albumResults = await _albumService.Get(new AlbumFilter
            {
                FreeText = searchFilter.SearchText,
                PageSize = searchFilter.PageSize
            });
            
            ArtistsViewModel artistResults = await _artistsService.GetAll(new ArtistFilter
            {
                FreeText = searchFilter.SearchText,
                PageSize = searchFilter.PageSize
            });
            
            TrackListViewModel trackResults = _trackService.GetByFilter(new TrackFilter
            {
                FreeText = searchFilter.SearchText,
                PageSize = searchFilter.PageSize
            });

            return new SearchResultViewModel
            {
                AlbumResults = albumResults,
                ArtistResults = artistResults,
                TrackResults = trackResults
            };
        }

        private IAlbumService _albumService;
        private IArtistService _artistsService;
        private ITrackService _trackService;
    }
}
