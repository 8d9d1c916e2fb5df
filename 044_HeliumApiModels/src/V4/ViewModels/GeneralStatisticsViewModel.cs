/*
 * Library statistics: counts of tracks, artists, releases, genres and labels, and total playtime
 * held as separate day, hour, minute and second fields.
 */
namespace Helium.Api.Models.V4.ViewModels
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
