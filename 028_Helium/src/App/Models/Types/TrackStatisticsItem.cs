namespace Helium.App.Models.Types
{
    /// <summary>
    /// A track of an album with its play count, position and bar width for the album statistics.
    /// </summary>
    public class TrackStatisticsItem
    {
        public HeliumTrack Track { get; set; }
        public int Count { get; set; }
        public int Width { get; set; }
        public int Order { get; set; }
    }
}
