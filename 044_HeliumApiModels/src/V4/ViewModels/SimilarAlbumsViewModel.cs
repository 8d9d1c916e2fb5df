/*
 * Similar-albums list that also keeps its SourceAlbum.
 */
namespace Helium.Api.Models.V4.ViewModels
{
    public class SimilarAlbumsViewModel : AlbumsViewModel
    {
        public AlbumViewModel SourceAlbum { get; set; }

        /// <summary>
        /// Copies the Albums and Pagination references from the given list. A null argument sets
        /// both to null.
        /// </summary>
        public SimilarAlbumsViewModel(AlbumsViewModel albumsViewModel)
        {
            Albums = albumsViewModel?.Albums;
            Pagination = albumsViewModel?.Pagination;
        }
    }
}
