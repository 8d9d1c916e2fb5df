/*
 * Statistic lists, with plain counts first and the most-played variants last.
 */
namespace Helium.App.Types;

public enum TopStatisticsTypes
{
    Genres,
    Artists,
    Years,
    Labels,
    Countries,
    MostPlayedGenres,
    MostPlayedArtists,
    MostPlayedYears
}
