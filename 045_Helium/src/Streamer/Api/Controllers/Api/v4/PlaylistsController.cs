/*
 * Lists playlists under the api/v4/playlists prefix, either all of them or those in one folder.
 * The folder action treats id -1 as a request for playlists shared with the current user and sends
 * it to a separate service call. Any other id, including a missing one, goes to the folder lookup.
 * Errors are logged and turned into a bare 500.
 */
using System;
using Streamer.Api.Controllers.Api.v4.Base;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Models.ViewModels;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Streamer.Api.Controllers.Api.v4
{
    /// <summary>
    /// The action routes below are relative to this prefix, so folder/{id?} answers at
    /// api/v4/playlists/folder.
    /// </summary>
    [Route("api/v4/playlists")]
    public class PlaylistsController : ApiV4ControllerBase
    {
        private readonly IPlaylistService _playlistService;
        private readonly IImLog _logger;
        private readonly ICurrentUser _currentUser;
        private readonly IExceptionLess _exceptionLess;

        public PlaylistsController(IPlaylistService playlistService, IImLog logger, ICurrentUser currentUser, IExceptionLess exceptionLess, IStreamerConfiguration config) : base(config)
        {
            _playlistService = playlistService;
            _logger = logger;
            _currentUser = currentUser;
            _exceptionLess = exceptionLess;
            Category = "Playlists";
        }
        
        [Route("")]
        public IActionResult Get()
        {
            try
            {
                AddToLog("Get");
                
                var playlists = _playlistService.GetAll();
                return Ok(playlists);
            }
            catch (Exception e)
            {
                _logger.Error("Could not get playlists.", e);
                return StatusCode(500);    
            }
        }
        
        [Route("folder/{id?}")]
        public IActionResult GetByFolder(int? id)
        {
            try
            {
                // A missing id is logged as -1, the same number as the shared-with-me marker, but
                // only an actual -1 selects that branch.
                AddToLog($"GetByFolder {(id.HasValue ? id.Value : -1)}");

                // Comparing a null int? with the constant yields false, so /folder with no id goes
                // to GetByFolder(null), not to the shared list.
                var playlistFolder = id == SHARED_WITH_ME_PLAYLIST ? 
                                        _playlistService.GetPlaylistsSharedWithMe() : 
                                        _playlistService.GetByFolder(id);
                return Ok(playlistFolder);
            }
            catch (Exception e)
            {
                _logger.Error($"Could not get playlists by folder id: {id}.", e);
                return StatusCode(500);    
            }
        }

        /// <summary>
        /// Route value that selects the shared-with-me list instead of a real folder id.
        /// </summary>
        const int SHARED_WITH_ME_PLAYLIST = -1;
    }
}
