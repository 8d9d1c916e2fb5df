/*
 * Exposes playlist reads over HTTP under api/v4/playlists. Each action passes the caller's user id
 * or a folder id to the injected playlist service and returns the result as an OK response. Any
 * exception from the service is logged and turned into a bare 500 status, so callers see no error
 * detail.
 */
using System;
using System.Collections.Generic;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Streamer.Models.Entities;
using Streamer.Models.Interfaces;
using Streamer.Models.Interfaces.Services;
using Streamer.Models.ViewModels;

namespace Streamer.Api.Controllers.Api.v4
{
    [Route("api/v4/playlists")]
    public class PlaylistsController : Controller
    {
        private readonly IPlaylistService _playlistService;
        private readonly ILog _logger;
        private readonly ICurrentUser _currentUser;
        private readonly IExceptionLess _exceptionLess;

        /// <summary>
        /// Sentinel folder id: a request for folder -1 is answered with the playlists shared with
        /// the current user rather than a real folder's contents.
        /// </summary>
        private const int SHARED_WITH_ME_PLAYLIST = -1;

        public PlaylistsController(
            IPlaylistService playlistService,
            ILog logger,
            ICurrentUser currentUser,
            IExceptionLess exceptionLess)
        {
            _playlistService = playlistService;
            _logger = logger;
            _currentUser = currentUser;
            _exceptionLess = exceptionLess;
        }

        [Route("")]
        public IActionResult Get()
        {
            try
            {
                IEnumerable<Playlist> playlists = _playlistService.GetAll(_currentUser.UserId);
                return Ok(playlists);
            }
            catch (Exception ex) 
            {
                _logger.Error("Could not get playlists.", ex);
                return StatusCode(500);
            }
        }

        [Route("folder/{id?}")]
        public IActionResult GetByFolder(int? id)
        {
            try
            {
                PlaylistFolderViewModel playlistFolderViewModel;
                // A missing id stays null, which does not equal -1, so it falls through to
                // GetByFolder with null. For example, folder/ calls GetByFolder(null) and
                // folder/-1 gets the shared list.
                if (id == SHARED_WITH_ME_PLAYLIST)
                    playlistFolderViewModel = _playlistService.GetPlaylistsSharedWithMe();
                else
                    playlistFolderViewModel = _playlistService.GetByFolder(id);

                return Ok(playlistFolderViewModel);
            }
            catch (Exception ex)
            {
                _logger.Error($"Could not get playlists by folder id: {id}.", ex);
                return StatusCode(500);
            }
        }
    }
}
