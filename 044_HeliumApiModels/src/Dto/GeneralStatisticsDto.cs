/*
 * Carries library-wide counts of tracks, artists, releases, genres and labels, plus total playtime
 * in seconds.
 */
namespace Helium.Api.Models.Dto
{
	public class GeneralStatisticsDto
	{
		public int NumberOfTracks { get; set; }
		public int NumberOfArtists { get; set; }
		public int NumberOfReleases { get; set; }
		public int NumberOfGenres { get; set; }
		public int NumberOfLabels { get; set; }
		public int TotalPlaytimeSeconds { get; set; }
	}
}
