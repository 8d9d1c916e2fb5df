/*
 * Lists smart playlists either by folder or for a user. Each action forwards its argument to the
 * smart playlist service and returns the result; any exception is logged and answered with 500.
 */
using System;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v4
{
    public class SmartPlaylistsController : ApiV4ControllerBase
    {
        #region Constructor

        public SmartPlaylistsController(ISmartPlaylistService smartPlaylistService, ILog logger)
        {
            _smartPlaylistService = smartPlaylistService;
            _logger = logger;
        }

        #endregion

        #region Fields

        private readonly ISmartPlaylistService _smartPlaylistService;
        private readonly ILog _logger;

        #endregion

        #region Methods

        #region Get

        /// <summary>
        /// The id segment is optional, so folder alone passes null to GetByFolder, while folder/7
        /// passes 7.
        /// </summary>
        [Route("folder/{id?}")]
        public IActionResult GetByFolder(int? id)
        {
            try
            {
                var playlists = _smartPlaylistService.GetByFolder(id);
                return Ok(playlists);
            }
            catch (Exception exception)
            {
                _logger.Error("Error while getting smart playlists.", exception);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Absolute route. userId comes from the query string and is 0 when absent; it is also
        /// written into the log message on failure.
        /// </summary>
        [Route("/api/v4/smartplaylists")]
        public IActionResult GetAllApi(int userId)
        {
            try
            {
                var playlists = _smartPlaylistService.GetAll(userId);
                return Ok(playlists);
            }
            catch (Exception exception)
            {
                _logger.Error($"Could not get playlists : {userId}.", exception);
                return StatusCode(500);
            }
        }

        #endregion

        #endregion
    }
}
