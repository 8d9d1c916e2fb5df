/*
 * One album row for artist statistics: a count, its order, image and width, and favourite state.
 */
namespace Helium.Abstractions.Types
{
    public class ArtistAlbumStatisticItem
    {
        public int AlbumId { get; set; }
        public string AlbumName { get; set; }
        public int Count { get; set; }
        public int Order { get; set; }
        public string AlbumImage { get; set; }
        public int Width { get; set; }
        public string FavouriteFilename { get; set; }
        public bool IsFavourite { get; set; }
    }
}
