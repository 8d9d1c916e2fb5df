/*
 * Chart choices, where each ChartTypes member pairs an entity with a time range. Its number equals
 * entity × 8 + range, using ChartEntityType and ChartRangeType; for example, ArtistWeekly is 1 × 8
 * + 5 = 13 and TrackMonthly is 2 × 8 + 6 = 22.
 */
namespace Helium.App.Models.Types
{
    public enum ChartTypes
    {
        AlbumRollingThreeMonths = 0,
        AlbumRollingSixMonths = 1,
        AlbumRollingYearly = 2,
        AlbumOverall = 3,
        AlbumDaily = 4,
        AlbumWeekly = 5,
        AlbumMonthly = 6,
        AlbumYearly = 7,

        ArtistRollingThreeMonths = 8,
        ArtistRollingSixMonths = 9,
        ArtistRollingYearly = 10,
        ArtistOverall = 11,
        ArtistDaily = 12,
        ArtistWeekly = 13,
        ArtistMonthly = 14,
        ArtistYearly = 15,

        TrackRollingThreeMonths = 16,
        TrackRollingSixMonths = 17,
        TrackRollingYearly = 18,
        TrackOverall = 19,
        TrackDaily = 20,
        TrackWeekly = 21,
        TrackMonthly = 22,
        TrackYearly = 23,
    }

    public enum ChartEntityType
    {
        Albums = 0,
        Artists = 1,
        Tracks = 2,
    }

    /// <summary>
    /// Its order matches each block of eight in ChartTypes.
    /// </summary>
    public enum ChartRangeType
    {
        Rolling3Months = 0,
        Rolling6Months = 1,
        RollingYearly = 2,
        Overall = 3,
        Daily = 4,
        Weekly = 5,
        Monthly = 6,
        Yearly = 7,
    }
}
