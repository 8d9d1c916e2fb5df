namespace Helium.App.Models.Types
{
    /// <summary>
    /// An artist and its number of tracks.
    /// </summary>
    public class TopArtistsStatisticsItem
    {
        public int ArtistId { get; set; }
        public string Artist { get; set; }
        public int Count { get; set; }

        /// <summary>
        /// Bar width relative to the largest count of the list (0.04 to 1).
        /// </summary>
        public double Percent { get; set; }
    }
}
