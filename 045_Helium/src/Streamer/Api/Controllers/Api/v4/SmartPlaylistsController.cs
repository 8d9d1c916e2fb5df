/*
 * Lists smart playlists either by folder or all at once, passing straight through to the smart
 * playlist service and turning any exception into a logged 500.
 */
using System;
using Streamer.Api.Controllers.Api.v4.Base;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Streamer.Api.Controllers.Api.v4
{
    public class SmartPlaylistsController : ApiV4ControllerBase
    {
        private readonly ISmartPlaylistService _smartPlaylistService;
        private readonly IImLog _logger;

        public SmartPlaylistsController(ISmartPlaylistService smartPlaylistService, IImLog logger, IStreamerConfiguration config) : base(config)
        {
            _smartPlaylistService = smartPlaylistService;
            _logger = logger;
            Category = "SmartPlaylists";
        }
        
        /// <summary>
        /// A missing id reaches the service as null. The -1 in the log line is only for display and
        /// selects no special branch, unlike the shared-with-me value in PlaylistsController.
        /// </summary>
        [Route("folder/{id?}")]
        public IActionResult GetByFolder(int? id)
        {
            try
            {
                AddToLog($"GetByFolder: {(id.HasValue ? id.Value : -1)}");

                var playlists = _smartPlaylistService.GetByFolder(id);
                return Ok(playlists);
            }
            catch (Exception e)
            {
                _logger.Error("Error while getting smart playlists.", e);
                return StatusCode(500);    
            }
        }
        
        /// <summary>
        /// Absolute route, so it answers at /api/v4/smartplaylists whatever prefix the class has.
        /// userId binds from the query string and appears in the log line and the error message.
        /// </summary>
        [Route("/api/v4/smartplaylists")]
        public IActionResult GetAllApi(int userId)
        {
            try
            {
                AddToLog($"GetAllApi: {userId}");

                var playlists = _smartPlaylistService.GetAll();
                return Ok(playlists);
            }
            catch (Exception e)
            {
                _logger.Error($"Could not get playlists : {userId}.", e);
                return StatusCode(500);    
            }
        }
    }
}
