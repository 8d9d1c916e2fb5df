/*
 * Declares statistics queries that mostly take a RepositoryBase to read through and return lists
 * of TextItem, typed trend items or observable collections of ranking items. The four chart
 * members instead take a ChartTypes value and a DateTime and no repository. Nearly all members are
 * asynchronous; MinimumPlayedDate is the one synchronous query.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Helium.App.Models.Types;
using Helium.Dal.Core.Repositories.Base;

namespace Helium.Business.Interfaces
{
    public interface IStatisticsBusiness
    {
        Task<List<TextItem>> GetMostPlayedGenres(RepositoryBase rep);
        Task<List<TextItem>> GetMostPlayedArtists(RepositoryBase rep);
        Task<List<TextItem>> GetMostPlayedYears(RepositoryBase rep);
        Task<List<TextItem>> GetTopGenres(RepositoryBase rep);
        Task<List<TextItem>> GetTopArtists(RepositoryBase rep);
        Task<List<TextItem>> GetTopYears(RepositoryBase rep);
        Task<List<TextItem>> GetPlayedThisMonth(RepositoryBase rep);
        Task<List<TextItem>> GetPlayedHours(RepositoryBase rep);
        Task<List<TextItem>> GetPlayedDays(RepositoryBase rep);
        Task<List<TextItem>> GetPlayedWeeks(RepositoryBase rep);
        Task<List<TextItem>> GetTrackRatings(RepositoryBase rep);
        Task<List<TextItem>> GetAlbumRatings(RepositoryBase rep);
        Task<List<TextItem>> GetArtistRatings(RepositoryBase rep);
        /// <summary>
        /// The doubled Get in this name and the next is part of the declared name and must be
        /// matched exactly.
        /// </summary>
        Task<List<TextItem>> GetGetReleasesByReleaseYear(RepositoryBase rep);
        Task<List<TextItem>> GetGetReleasesByRecordingYear(RepositoryBase rep);
        /// <summary>
        /// Returns full HeliumTrack objects for a single date rather than TextItem rows.
        /// </summary>
        Task<List<HeliumTrack>> GetTracksForDayAsync(System.DateTime date, RepositoryBase rep);
        Task<LibraryStatistics> LibraryStatistics(RepositoryBase rep);
        Task<PlayingStatistics> PlayingStatistics(RepositoryBase rep);
        /// <summary>
        /// FileTypeTrend, PlayTrend and AddedTrend share the FileTypeTrendItem result but differ in
        /// their filter: an int file type, an int user id, or none.
        /// </summary>
        Task<List<FileTypeTrendItem>> FileTypeTrend(int fileType, RepositoryBase rep);
        Task<List<FileTypeTrendItem>> PlayTrend(int userId, RepositoryBase rep);
        Task<List<FileTypeTrendItem>> AddedTrend(RepositoryBase rep);

        /// <summary>
        /// Returns a nullable DateTime, so callers must handle a null result.
        /// </summary>
        System.DateTime? MinimumPlayedDate(RepositoryBase rep);
        /// <summary>
        /// These statistics-item queries return ObservableCollection rather than List.
        /// </summary>
        Task<ObservableCollection<TopGenreStatisticsItem>> TopGenreStatisticsItemsAsync(RepositoryBase rep);
        Task<ObservableCollection<TopArtistsStatisticsItem>> TopArtistsStatisticsItemsAsync(RepositoryBase rep);
        Task<ObservableCollection<TopYearStatisticsItem>> TopYearStatisticsItemAsync(RepositoryBase rep);
        Task<ObservableCollection<TopLabelStatisticsItem>> TopLabelsStatisticsItemAsync(RepositoryBase rep);
        Task<ObservableCollection<TopCountryStatisticsItem>> TopCountryStatisticsItemAsync(RepositoryBase rep);
        Task<ObservableCollection<TopGenreStatisticsItem>> MostPlayedGenreStatisticsItemsAsync(RepositoryBase rep);
        Task<ObservableCollection<TopArtistsStatisticsItem>> MostPlayedArtistsStatisticsItemsAsync(RepositoryBase rep);
        Task<ObservableCollection<TopYearStatisticsItem>> MostPlayedYearStatisticsItemAsync(RepositoryBase rep);
        /// <summary>
        /// The only member that takes a caller-supplied string-to-string function alongside the
        /// repository.
        /// </summary>
        Task<ObservableCollection<PlayedTimeAgoItem>> PlayedHistoryItems(System.Func<string, string> getString, RepositoryBase rep);
        Task<List<TextItem>> GetTopFiletypes(RepositoryBase rep);
        Task<List<TextItem>> GetTopLabels(RepositoryBase rep);
        Task<List<TextItem>> GetTopReleaseTypes(RepositoryBase rep);
        Task<List<TextItem>> GetTopCountries(RepositoryBase rep);
        /// <summary>
        /// No repository is passed here or in the three members below, so an implementer obtains
        /// data without one.
        /// </summary>
        Task<List<AlbumChartItem>> GetAlbumCharts(ChartTypes chartTypes, System.DateTime dateTime);
        Task<List<ArtistChartItem>> GetArtistCharts(ChartTypes chartTypes, System.DateTime dateTime);
        Task<List<TrackChartItem>> GetTrackCharts(ChartTypes chartTypes, System.DateTime dateTime);
        /// <summary>
        /// Returns a single ChartTotals value, not a list.
        /// </summary>
        Task<ChartTotals> GetArtistTotals(ChartTypes chartTypes, System.DateTime dateTime);
    }
}
