namespace Helium.App.Models.Types
{
    /// <summary>
    /// Tracks played today, this week, month and year, and overall.
    /// </summary>
    public class PlayingStatistics
    {
        public int PlayedToday { get; set; }
        public int PlayedThisWeek { get; set; }
        public int PlayedThisMonth { get; set; }
        public int PlayedThisYear { get; set; }
        public int PlayedOverall { get; set; }
    }
}
