/*
 * Search results split into albums, artists and tracks, each held in its own paged view model
 * type.
 */
namespace Helium.Api.Models.V4.ViewModels
{
    public class SearchResultViewModel
    {
        public AlbumsViewModel AlbumResults { get; set; }

        public ArtistsViewModel ArtistResults { get; set; }

        public TrackListViewModel TrackResults { get; set; }
    }
}
