/*
 * Declares statistics for display. Year, artist, genre and label figures come as
 * StatisticsViewModel, and release type, file type and rating figures as StatisticsViewModelAlt. A
 * GeneralStatisticsViewModel is also offered.
 */
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Models.V4.Interfaces.Services;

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
}
