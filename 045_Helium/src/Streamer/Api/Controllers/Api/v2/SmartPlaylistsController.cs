/*
 * Lists the smart playlists in a folder, logging any failure and answering with a bare 500.
 */
using Helium.Abstractions.Interfaces;
using Streamer.Api.Controllers.Api.v2.Base;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v2
{
    public class SmartPlaylistsController : ApiV2ControllerBase
    {
        #region Private fields

        private readonly ISmartPlaylistService _smartPlaylistService;
        private readonly IImLog _logger;

        #endregion

        public SmartPlaylistsController(ISmartPlaylistService smartPlaylistService, IImLog logger)
        {
            _smartPlaylistService = smartPlaylistService;
            _logger = logger;
        }

        /// <summary>
        /// The id segment is optional, so api/v2/SmartPlaylists/folder passes null to GetByFolder.
        /// Unlike in PlaylistsController, -1 has no special meaning here.
        /// </summary>
        [Route("folder/{id?}")]
        public IActionResult GetByFolder(int? id)
        {
            try
            {
                var result = _smartPlaylistService.GetByFolder(id);
                return Ok(result);
            }
            catch (System.Exception e)
            {
                _logger.Error("Error while getting smart playlists.", e);
                return StatusCode(500);
            }
        }
    }
}
