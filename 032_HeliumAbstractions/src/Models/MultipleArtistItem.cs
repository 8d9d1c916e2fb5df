namespace Helium.Abstractions.Models
{
    /// <summary>
    /// One artist entry parsed from a multi-artist value, with its sort order.
    /// </summary>
    public class MultipleArtistItem
    {
        public string Command { get; set; }
        public string Artist { get; set; }
        public string ArtistSortOrder { get; set; }
        public string DiscogsArtistId { get; set; }
    }
}
