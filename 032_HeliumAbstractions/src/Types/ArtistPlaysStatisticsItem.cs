/*
 * One track row for artist play statistics: detail and album ids, title, count, order, image and
 * width, and favourite state.
 */
namespace Helium.Abstractions.Types
{
    public class ArtistPlaysStatisticsItem
    {
        public int DetailId { get; set; }
        public int AlbumId { get; set; }
        public string Title { get; set; }
        public int Count { get; set; }
        public int Order { get; set; }
        public string AlbumImage { get; set; }
        public int Width { get; set; }
        public string FavouriteFilename { get; set; }
        public bool IsFavourite { get; set; }
    }
}
