/*
 * Returns the whole statistics page payload from a single GET at api/v5/statistics/all. It makes
 * twelve IStatisticsService calls one after another and wraps their results in one anonymous
 * object.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Common.Controllers.v5.Base;
using Helium.Api.Logic;
using Helium.Api.Models;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Mvc;

namespace Helium.Api.Common.Controllers.v5;

[Route("api/v5/statistics")]
public class StatisticsController : ApiV5ControllerBase
{
    private readonly IStatisticsService _statisticsService;
    
    public StatisticsController(IStatisticsService statisticsService, IImLog logger) : base(logger)
    {
        _statisticsService = statisticsService;
    }

    [HttpGet][Route("all")]
    public IActionResult GetAll()
    {
        // The calls run in sequence inside one ExecuteAction, so the response takes as long as all
        // twelve combined.
        return ExecuteAction(() =>
        {
            var releasesByAlbumYearSerie = _statisticsService.GetReleasesByReleaseYear();
            var tracksByYearSeries = _statisticsService.GetTracksByRecordingYear();
            var topArtistSeries = _statisticsService.GetTopArtists();
            var topGenreSeries = _statisticsService.GetTopGenres();
            var topLabelSeries = _statisticsService.GetTopLabels();
            var releaseTypeSeries = _statisticsService.GetReleaseTypes();
            var fileTypeSeries = _statisticsService.GetFileTypes();
            var trackRatingSeries = _statisticsService.GetTrackRatings();
            var artistRatingSeries = _statisticsService.GetArtistRatings();
            var albumRatingSeries = _statisticsService.GetAlbumRatings();
            var generalStatistics = _statisticsService.GetGeneralStatistics();
            var playedLast30DaysSeries = _statisticsService.GetPlayedLast30Days();
            // The anonymous object takes its property names from the local variable names, so
            // renaming a variable also renames that JSON field. This includes the spelling
            // releasesByAlbumYearSerie.
            return Ok(new
            {
                releasesByAlbumYearSerie, tracksByYearSeries, topArtistSeries, topGenreSeries
                , topLabelSeries, releaseTypeSeries, fileTypeSeries, trackRatingSeries, artistRatingSeries
                , albumRatingSeries, generalStatistics, playedLast30DaysSeries
            });
        });
    }
}
