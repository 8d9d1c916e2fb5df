/*
 * Exposes the play queue over HTTP by passing each request straight to the playlist service and
 * turning the outcome into a status code. Every action wraps its call in a try block. Success
 * gives 200, and any exception is logged and becomes a bare 500 with no details. Routes combine
 * with the base route, so Load answers at api/v2/PlayQueue/load.
 */
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Streamer.Api.Controllers.Api.v2.Base;
using Helium.Api.Models.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v2
{
    public class PlayQueueController : ApiV2ControllerBase
    {
        #region Private fields

        private readonly IPlaylistService _playlistService;
        private readonly IImLog _logger;
        private readonly IExceptionLess _exceptionLess;

        #endregion

        public PlayQueueController(IPlaylistService playlistService, IImLog logger, IExceptionLess exceptionLess)
        {
            _playlistService = playlistService;
            _logger = logger;
            _exceptionLess = exceptionLess;
        }

        /// <summary>
        /// Load has no verb attribute and allows anonymous access, so any HTTP method from an
        /// unauthenticated caller reaches the queue.
        /// </summary>
        [Route("load")]
        [AllowAnonymous]
        public IActionResult Load()
        {
            try
            {
                var queue = _playlistService.GetPlayQueue();
                return Ok(queue);
            }
            catch (System.Exception e)
            {
                _logger.Error("Error while loading play queue.", e);
                return StatusCode(500);
            }
        }

        [Route("update")]
        [HttpPost]
        public IActionResult Update([FromBody] System.Collections.Generic.List<Helium.Api.Models.Entities.PlayQueueEntry> entries)
        {
            try
            {
                _playlistService.UpdatePlayQueue(entries);
                return Ok();
            }
            catch (System.Exception e)
            {
                _logger.Error("Error while updating play queue.", e);
                return StatusCode(500);
            }
        }

        [Route("clear")]
        [HttpPost]
        public IActionResult Clear()
        {
            try
            {
                _playlistService.ClearPlayQueue();
                // Usage is recorded only after clearing returns. Because this call sits inside the
                // try, a failure here also yields 500 even though the queue is already cleared.
                _exceptionLess.CreateFeatureUsage("Clear play queue", "PlayQueue");

                return Ok();
            }
            catch (System.Exception e)
            {
                _logger.Error("Error clearing play queue.", e);
                return StatusCode(500);
            }
        }
    }
}
