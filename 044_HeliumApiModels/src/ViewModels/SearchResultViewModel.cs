/*
 * Groups album, artist and track search results, each carrying its own paging.
 */
namespace Helium.Api.Models.ViewModels
{
    public class SearchResultViewModel
    {
        public AlbumsViewModel AlbumResults { get; set; }
        public ArtistsViewModel ArtistResults { get; set; }
        public TrackListViewModel TrackResults { get; set; }
    }
}
