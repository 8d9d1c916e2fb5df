/*
 * Serves two lookup lists from the album service, release types and release years, under fixed
 * api/v2 paths. Each returns 200 with the service result, or logs the failure and returns a bare
 * 500.
 */
using System;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v2
{
    /// <summary>
    /// Derives from Controller directly and sets its own prefix, so the actions answer at
    /// api/v2/releasetypes and api/v2/releaseyears.
    /// </summary>
    [Route("api/v2")]
    public class GeneralController : Controller
    {
        private readonly IAlbumService _albumService;
        private readonly IImLog _log;

        public GeneralController(IAlbumService albumService, IImLog log)
        {
            _albumService = albumService;
            _log = log;
        }

        [Route("releasetypes")]
        public async Task<IActionResult> ReleaseTypes()
        {
            try
            {
                var releaseTypeViewModel = await _albumService.GetReleaseTypes();

                return Ok(releaseTypeViewModel);
            }
            catch (Exception ex)
            {
                _log.Error("Could not load release types.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// Same shape as ReleaseTypes but reads through GetReleaseYears.
        /// </summary>
        [Route("releaseyears")]
        public async Task<IActionResult> ReleaseYears()
        {
            try
            {
                var releaseYears = await _albumService.GetReleaseYears();

                return Ok(releaseYears);
            }
            catch (Exception ex)
            {
                _log.Error("Could not load release types.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }
    }
}
