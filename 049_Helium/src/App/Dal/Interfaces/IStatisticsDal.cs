/*
 * Declares statistics queries that mostly return lists of TextItem or typed statistics items,
 * grouped into most played, top, played hours, days and weeks, ratings, trends and charts. Most
 * members take a RepositoryBase to run against, while TotalTracksAsync, the chart methods and the
 * three total properties take none. The chart methods instead take a ChartTypes value and a
 * reference DateTime.
 */
using Helium.App.Models.Types;
using Helium.Dal.Core.Repositories.Base;

namespace Helium.App.Dal.Interfaces;

public interface IStatisticsDal
{
    Task<List<TextItem>> GetMostPlayedGenresAsync(RepositoryBase rep);
    Task<List<TextItem>> GetMostPlayedArtistsAsync(RepositoryBase rep);
    Task<List<TextItem>> GetMostPlayedYearsAsync(RepositoryBase rep);
    
    Task<List<TextItem>> GetTopGenresAsync(RepositoryBase rep);
    Task<List<TextItem>> GetTopArtistsAsync(RepositoryBase rep);
    Task<List<TextItem>> GetTopYearsAsync(RepositoryBase rep);
    Task<List<TextItem>> GetPlayedThisMonthAsync(RepositoryBase rep);
    
    Task<List<TextItem>> GetPlayedHoursAsync(RepositoryBase rep);
    Task<List<TextItem>> GetPlayedDaysAsync(RepositoryBase rep);
    Task<List<TextItem>> GetPlayedWeeksAsync(RepositoryBase rep);
    
    Task<List<TextItem>> GetTrackRatingsAsync(RepositoryBase rep);
    Task<List<TextItem>> GetAlbumRatingsAsync(RepositoryBase rep);
    Task<List<TextItem>> GetArtistRatingsAsync(RepositoryBase rep);

    /// <summary>
    /// Returns track ids and time points as two separate lists inside one named tuple.
    /// </summary>
    Task<(List<int> trackIds, List<DateTime> timePoints)> GetTrackIdsForDayAsync(DateTime date, RepositoryBase rep);
    
    Task<LibraryStatistics> LibraryStatisticsAsync(RepositoryBase rep);
    Task<PlayingStatistics> PlayingStatisticsAsync(RepositoryBase rep);
    Task<int> TotalPlaysForUserAsync(RepositoryBase rep);
    /// <summary>
    /// These three counts are synchronous properties and take no repository, unlike the async
    /// queries around them.
    /// </summary>
    int TotalGenres { get; }
    int TotalArtists { get; }
    int TotalYears { get; }
    Task<int> TotalTracksAsync();
    /// <summary>
    /// Returns a nullable DateTime, so callers must handle a null result.
    /// </summary>
    DateTime? MinimumPlayedDate(RepositoryBase rep);

    Task<List<TopGenreStatisticsItem>> TopGenreStatisticsItemsAsync(RepositoryBase rep);
    Task<List<TopArtistsStatisticsItem>> TopArtistsStatisticsItemsAsync(RepositoryBase rep);
    Task<List<TopYearStatisticsItem>> TopYearStatisticsItemAsync(RepositoryBase rep);
    Task<List<TopLabelStatisticsItem>> TopLabelStatisticsItemAsync(RepositoryBase rep);
    Task<List<TopCountryStatisticsItem>> TopCountryStatisticsItemAsync(RepositoryBase rep);

    Task<List<TopGenreStatisticsItem>> MostPlayedGenreStatisticsItemsAsync(RepositoryBase rep);
    Task<List<TopArtistsStatisticsItem>> MostPlayedArtistsStatisticsItemsAsync(RepositoryBase rep);
    Task<List<TopYearStatisticsItem>> MostPlayedYearStatisticsItemsAsync(RepositoryBase rep);

    /// <summary>
    /// Takes an int fileType, whereas PlayTrendAsync takes a user id and AddedTrendAsync takes only
    /// the repository.
    /// </summary>
    Task<List<FileTypeTrendItem>> FileTypeTrendAsync(int fileType, RepositoryBase rep);
    Task<List<FileTypeTrendItem>> PlayTrendAsync(int userId, RepositoryBase rep);
    Task<List<FileTypeTrendItem>> AddedTrendAsync(RepositoryBase rep);
    /// <summary>
    /// Takes a string-to-string translation delegate along with the repository.
    /// </summary>
    Task<List<PlayedTimeAgoItem>> PlayedHistoryItemsAsync(Func<string, string> getTranslationString, RepositoryBase rep);
    Task<List<TextItem>> GetTopFiletypesAsync(RepositoryBase rep);
    /// <summary>
    /// Returns LookupItem rather than TextItem and takes an emptyId alongside the repository.
    /// </summary>
    Task<List<LookupItem>>GetTopLabelsAsync(RepositoryBase rep, int emptyId);
    Task<List<TextItem>> GetTopReleaseTypesAsync(RepositoryBase rep);
    Task<List<TextItem>> GetTopCountriesAsync(RepositoryBase rep);

    /// <summary>
    /// These two names differ only in release year versus recording year.
    /// </summary>
    Task<List<TextItem>> GetGetReleasesByReleaseYearAsync(RepositoryBase rep);
    Task<List<TextItem>> GetGetReleasesByRecordingYearAsync(RepositoryBase rep);
    
    /// <summary>
    /// GetArtistTotals returns a single ChartTotals, while the three chart methods above it return
    /// lists.
    /// </summary>
    Task<List<AlbumChartItem>> GetAlbumCharts(ChartTypes chartTypes, DateTime dateTime);
    Task<List<ArtistChartItem>> GetArtistCharts(ChartTypes chartTypes, DateTime dateTime);
    Task<List<TrackChartItem>> GetTrackCharts(ChartTypes chartTypes, DateTime dateTime);
    Task<ChartTotals> GetArtistTotals(ChartTypes chartTypes, DateTime dateTime);
}
