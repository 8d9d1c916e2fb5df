/*
 * Builds one dashboard payload from eleven statistics queries in a single request.
 */
using Streamer.Api.Controllers.Api.v2.Base;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v2
{
    public class StatisticsController : ApiV2ControllerBase
    {
        #region Private fields

        private readonly IStatisticsService _statisticsService;

        #endregion

        public StatisticsController(IStatisticsService statisticsService)
        {
            _statisticsService = statisticsService;
        }

        /// <summary>
        /// The queries run one after another, each returning whatever the service computes. If any
        /// one throws, nothing is returned and, with no try block here, the exception reaches the
        /// framework. The anonymous object's property names become the JSON field names, so
        /// renaming one changes what clients receive.
        /// </summary>
        [Route("all")]
        public IActionResult Get()
        {
            var releasesByReleaseYear = _statisticsService.GetReleasesByReleaseYear();
            var tracksByRecordingYear = _statisticsService.GetTracksByRecordingYear();
            var topArtists = _statisticsService.GetTopArtists();
            var topGenres = _statisticsService.GetTopGenres();
            var topLabels = _statisticsService.GetTopLabels();
            var releaseTypes = _statisticsService.GetReleaseTypes();
            var fileTypes = _statisticsService.GetFileTypes();
            var trackRatings = _statisticsService.GetTrackRatings();
            var artistRatings = _statisticsService.GetArtistRatings();
            var albumRatings = _statisticsService.GetAlbumRatings();
            // The general totals are exposed under the shorter name General.
            var generalStatistics = _statisticsService.GetGeneralStatistics();

            return Ok(
                new
                {
                    ReleasesByReleaseYear = releasesByReleaseYear,
                    TracksByRecordingYear = tracksByRecordingYear,
                    TopArtists = topArtists,
                    TopGenres = topGenres,
                    TopLabels = topLabels,
                    ReleaseTypes = releaseTypes,
                    FileTypes = fileTypes,
                    TrackRatings = trackRatings,
                    ArtistRatings = artistRatings,
                    AlbumRatings = albumRatings,
                    General = generalStatistics
                });
        }
    }
}
