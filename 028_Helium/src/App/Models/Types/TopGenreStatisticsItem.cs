namespace Helium.App.Models.Types
{
    /// <summary>
    /// A genre and its number of tracks.
    /// </summary>
    public class TopGenreStatisticsItem
    {
        public string Genre { get; set; }
        public int Count { get; set; }
    }
}
