/*
 * Exposes track queries and track actions through the track service, plus on-demand BPM detection
 * through the BPM calculator. Query actions take a TrackFilter bound from route, query or form
 * values. Each passes that filter with the route key to the matching service method and returns
 * 200 with the result. Write actions take JSON bodies and return 202, and several then record a
 * feature-usage event. Every action logs any exception and returns a bare 500, and the async
 * actions await the service so its failures land in the same catch.
 */
using Streamer.Api.Controllers.Api.v2.Base;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Request;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v2
{
    public class TracksController : ApiV2ControllerBase
    {
        #region Private fields

        private readonly ITrackService _trackService;
        private readonly IImLog _logger;
        private readonly IExceptionLess _exceptionLess;
        private readonly IBpmCalculator _bpmCalculator;

        #endregion

        public TracksController(ITrackService trackService, IImLog logger, IExceptionLess exceptionLess, IBpmCalculator bpmCalculator)
        {
            _trackService = trackService;
            _logger = logger;
            _exceptionLess = exceptionLess;
            _bpmCalculator = bpmCalculator;
        }

        /// <summary>
        /// The empty route means GET api/v2/Tracks with query parameters hits this action. With no
        /// verb attribute, other HTTP methods match too.
        /// </summary>
        [Route("")]
        public IActionResult Get(TrackFilter trackFilter)
        {
            try
            {
                var result = _trackService.GetByFilter(trackFilter);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// GetByPlaylist follows the same pattern as GetByGenre, GetByYear, GetByArtist and
        /// GetBySmartPlaylist: a route key plus a filter, passed straight through.
        /// </summary>
        [Route("byplaylist/{id}")]
        public IActionResult GetByPlaylist(int id, TrackFilter trackFilter)
        {
            try
            {
                var result = _trackService.GetByPlaylist(id, trackFilter);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The single {id} segment never clashes with the two-segment literal routes such as
        /// byplaylist/{id}, because the segment counts differ.
        /// </summary>
        [Route("{id}")]
        public IActionResult GetById(int id)
        {
            try
            {
                var result = _trackService.Get(id);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("bygenre/{id}")]
        public IActionResult GetByGenre(int id, TrackFilter trackFilter)
        {
            try
            {
                var result = _trackService.GetByGenre(id, trackFilter);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }

        }

        [Route("byyear/{year}")]
        public IActionResult GetByYear(int year, TrackFilter trackFilter)
        {
            try
            {
                var result = _trackService.GetByYear(year, trackFilter);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("byartist/{artistId}")]
        public async Task<IActionResult> GetByArtist(int artistId, TrackFilter trackFilter)
        {
            try
            {
                // The call is awaited, so a faulted task rethrows here and is caught below.
                var result = await _trackService.GetByArtist(artistId, trackFilter);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("bysmartplaylist/{id}")]
        public async Task<IActionResult> GetBySmartPlaylist(int id, TrackFilter trackFilter)
        {
            try
            {
                var result = await _trackService.GetBySmartPlaylist(id, trackFilter);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// GetByLabel takes no TrackFilter, so query parameters are not passed on to the service.
        /// </summary>
        [Route("bylabel/{id}")]
        public IActionResult GetByLabel(int id)
        {
            try
            {
                var result = _trackService.GetByLabel(id);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("verify/{id}")]
        public IActionResult Verify(int id)
        {
            try
            {
                // The VerifyAccess result is sent as the 200 body; this action itself never
                // produces a 403.
                var result = _trackService.VerifyAccess(id);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("report/played")]
        [HttpPost]
        public async Task<IActionResult> ReportPlayed([FromBody] TrackPlayedRequest trackPlayedRequest)
        {
            try
            {
                // Unlike ReportPlaying, this path records no feature-usage event.
                await _trackService.UpdatePlayCounterAsync(trackPlayedRequest);
                return Accepted();
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when reporting track played.", e);
                return StatusCode(500);
            }
        }

        [Route("report/playing")]
        [HttpPost]
        public async Task<IActionResult> ReportPlaying([FromBody] int trackId)
        {
            try
            {
                await _trackService.ReportPlayingAsync(trackId);
                // Usage is recorded only after the service has accepted the report, so each
                // successful request counts once.
                _exceptionLess.CreateFeatureUsage("Play track", "Player", "Track");

                return Accepted();
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when reporting track played.", e);
                return StatusCode(500);
            }
        }

        [Route("rate")]
        [HttpPost]
        public async Task<IActionResult> Rate([FromBody] TrackRateRequest trackRateRequest)
        {
            try
            {
                // TrackId and Rating go to SetRating unchanged, with no range check made here.
                await _trackService.SetRating(trackRateRequest.TrackId, trackRateRequest.Rating);
                _exceptionLess.CreateFeatureUsage("Rate track", "Track", "Rating");

                return Accepted();
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when reporting track played.", e);
                return StatusCode(500);
            }
        }

        [Route("setfavourite")]
        [HttpPost]
        public IActionResult SetFavourite([FromBody] TrackFavouriteRequest trackFavouriteRequest)
        {
            try
            {
                // Unlike Rate, this call is synchronous; IsFavourite is passed exactly as given,
                // whether true or false.
                _trackService.SetFavourite(trackFavouriteRequest.TrackId, trackFavouriteRequest.IsFavourite);
                _exceptionLess.CreateFeatureUsage("Set track favourite", "Favourite", "Track");

                return Accepted();
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when setting favourite.", e);
                return StatusCode(500);
            }
        }

        [Route("calculatebpm/{id}")]
        public IActionResult CalculateBpm(int id)
        {
            try
            {
                var track = _trackService.GetSimple(id);
                var calculatedBpm = (int)Math.Round(_bpmCalculator.Calculate(System.IO.Path.Combine(track.Path, track.Filename)));

                // The value is stored before responding, so a failure in SetBpm returns 500 even
                // though the BPM was computed.
                _trackService.SetBpm(id, calculatedBpm);

                return Ok(new { TrackId = id, Bpm = calculatedBpm });
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when setting favourite.", e);
                return StatusCode(500);
            }
        }
    }
}
