/*
 * Declares synchronous statistics queries. Year breakdowns, top artists, genres and labels, and
 * plays over the last 30 days return StatisticsViewModel. Release type, file type and rating
 * breakdowns use StatisticsViewModelAlt, and general figures have their own model.
 */
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

public interface IStatisticsService
{
    StatisticsViewModel GetReleasesByReleaseYear();
    StatisticsViewModel GetTracksByRecordingYear();
    StatisticsViewModel GetTopArtists();
    StatisticsViewModel GetTopGenres();
    StatisticsViewModel GetTopLabels();
    StatisticsViewModelAlt GetReleaseTypes();
    StatisticsViewModelAlt GetFileTypes();
    StatisticsViewModelAlt GetTrackRatings();
    StatisticsViewModelAlt GetAlbumRatings();
    StatisticsViewModelAlt GetArtistRatings();
    GeneralStatisticsViewModel GetGeneralStatistics();
    StatisticsViewModel GetPlayedLast30Days();
}
