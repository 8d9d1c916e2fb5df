/*
 * Extends the album list with the album the matches were found for.
 */
namespace Helium.Api.Models.ViewModels
{
    public class SimilarAlbumsViewModel : AlbumsViewModel
    {
        public AlbumViewModel SourceAlbum { get; set; }
        
        /// <summary>
        /// Copies references from the given list; a null argument leaves Albums and Pagination
        /// null, replacing their defaults.
        /// </summary>
        public SimilarAlbumsViewModel(AlbumsViewModel albumsViewModel)
        {
            Albums = albumsViewModel?.Albums;
            Pagination = albumsViewModel?.Pagination;
        }
    }
}
