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
    }
}
