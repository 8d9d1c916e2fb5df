/*
 * Plain data holder that links one detail id to one artist, carrying the artist's function, order
 * number, name and sort order.
 */
namespace Helium.Abstractions.Interfaces.Dal
{
    public class MultipleArtistHolder
    {
        public int DetailId { get; set; }
        public int ArtistId { get; set; }
        public string ArtistFunction { get; set; }

        public int OrderNumber { get; set; }
        public string Artist { get; set; }
        public string ArtistSortOrder { get; set; }
    }
}
