namespace Helium.App.Models.Types
{
    /// <summary>
    /// A release year and its number of tracks.
    /// </summary>
    public class TopYearStatisticsItem
    {
        public int Year { get; set; }
        public int Count { get; set; }
    }
}
