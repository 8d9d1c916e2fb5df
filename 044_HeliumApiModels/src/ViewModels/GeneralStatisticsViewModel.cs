/*
 * Holds library totals and the total playtime split into days, hours, minutes and seconds; the
 * four parts are separate fields with no logic linking them.
 */
namespace Helium.Api.Models.ViewModels
{
    public class GeneralStatisticsViewModel
    {
        public int NumberOfTracks { get; set; }
        public int NumberOfArtists { get; set; }
        public int NumberOfReleases { get; set; }
        public int NumberOfGenres { get; set; }
        public int NumberOfLabels { get; set; }
        public int TotalPlaytimeDays { get; set; }
        public int TotalPlaytimeHours { get; set; }
        public int TotalPlaytimeMinutes { get; set; }
        public int TotalPlaytimeSeconds { get; set; }
    }
}
