/*
 * Declares statistics queries over the library and play history. Nearly every member takes a
 * RepositoryBase from the caller, so a query runs against whichever repository the caller passes.
 * TotalGenres, TotalArtists and TotalYears are the exceptions: read-only properties with no
 * repository argument. Results are mostly TextItem lists or typed statistics item lists.
 */
using Helium.Dal.Core.Repositories.Base;
using Helium.App.Models.Types;
using System;
using System.Collections.Generic;

namespace Helium.Dal.Interfaces
{
    public interface IStatisticsDal
    {
        List<TextItem> GetMostPlayedGenres(RepositoryBase rep);
        List<TextItem> GetMostPlayedArtists(RepositoryBase rep);
        List<TextItem> GetMostPlayedYears(RepositoryBase rep);
        List<TextItem> GetTopGenres(RepositoryBase rep);
        List<TextItem> GetTopArtists(RepositoryBase rep);
        List<TextItem> GetTopYears(RepositoryBase rep);
        List<TextItem> GetPlayedThisMonth(RepositoryBase rep);
        List<TextItem> GetPlayedHours(RepositoryBase rep);
        List<TextItem> GetPlayedDays(RepositoryBase rep);
        List<TextItem> GetPlayedWeeks(RepositoryBase rep);
        List<TextItem> GetTrackRatings(RepositoryBase rep);
        List<TextItem> GetAlbumRatings(RepositoryBase rep);
        List<TextItem> GetArtistRatings(RepositoryBase rep);
        /// <summary>
        /// Returns ids for the given date and also fills the out list of DateTime values. An
        /// implementation must assign timePoints before returning, and the caller gets both lists
        /// from one call.
        /// </summary>
        List<int> GetTrackIdsForDay(DateTime date, RepositoryBase rep, out List<DateTime> timePoints);
        LibraryStatistics LibraryStatistics(RepositoryBase rep);
        PlayingStatistics PlayingStatistics(RepositoryBase rep);
        int TotalPlaysForUser(RepositoryBase rep);
        /// <summary>
        /// Unlike TotalTracks below, these three counts are properties and take no repository.
        /// </summary>
        int TotalGenres { get; }
        int TotalArtists { get; }
        int TotalYears { get; }

        int TotalTracks(RepositoryBase rep);
        /// <summary>
        /// The return type is nullable, so callers must handle null.
        /// </summary>
        DateTime? MinimumPlayedDate(RepositoryBase rep);
        List<TopGenreStatisticsItem> TopGenreStatisticsItems(RepositoryBase rep);
        List<TopArtistsStatisticsItem> TopArtistsStatisticsItems(RepositoryBase rep);
        List<TopYearStatisticsItem> TopYearStatisticsItem(RepositoryBase rep);
        List<TopLabelStatisticsItem> TopLabelStatisticsItem(RepositoryBase rep);
        List<TopGenreStatisticsItem> MostPlayedGenreStatisticsItems(RepositoryBase rep);
        List<TopArtistsStatisticsItem> MostPlayedArtistsStatisticsItems(RepositoryBase rep);
        List<TopYearStatisticsItem> MostPlayedYearStatisticsItems(RepositoryBase rep);
        List<FileTypeTrendItem> FileTypeTrend(int fileType, RepositoryBase rep);
        List<FileTypeTrendItem> PlayTrend(int userId, RepositoryBase rep);
        List<FileTypeTrendItem> AddedTrend(RepositoryBase rep);
        /// <summary>
        /// The caller supplies a Func&lt;string, string&gt; that the implementation uses to turn
        /// strings into display text.
        /// </summary>
        List<PlayedTimeAgoItem> PlayedHistoryItems(Func<string, string> getTranslationString, RepositoryBase rep);
        List<TextItem> GetTopFiletypes(RepositoryBase rep);
        /// <summary>
        /// emptyId comes from the caller rather than being found by the implementation.
        /// </summary>
        List<LookupItem> GetTopLabels(RepositoryBase rep, int emptyId);
        List<TextItem> GetTopReleaseTypes(RepositoryBase rep);
        List<TextItem> GetGetReleasesByReleaseYear(RepositoryBase rep);
        List<TextItem> GetGetReleasesByRecordingYear(RepositoryBase rep);
    }
}
