/*
 * Maps playlist and playlist-folder operations onto the playlist service, with one service call
 * per action. Reads return 200 with the service's result. Changes return 202 Accepted with no body
 * once the call has returned. Most changing actions then record a feature-usage event, and every
 * action turns any exception into a logged, detail-free 500. Request bodies are JSON bound via
 * FromBody, and the ids for single-item actions come from the route.
 */
using Streamer.Api.Controllers.Api.v2.Base;
using Helium.Api.Models.Entities.Request;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v2
{
    public class PlaylistsController : ApiV2ControllerBase
    {
        #region Private fields

        private readonly IPlaylistService _playlistService;
        private readonly IImLog _logger;
        private readonly IExceptionLess _exceptionLess;

        /// <summary>
        /// Sentinel folder id that GetByFolder treats as the set of playlists shared with the
        /// caller rather than as a real folder.
        /// </summary>
        private const int SHARED_WITH_ME_PLAYLIST = -1;

        #endregion

        public PlaylistsController(IPlaylistService playlistService, IImLog logger, IExceptionLess exceptionLess)
        {
            _playlistService = playlistService;
            _logger = logger;
            _exceptionLess = exceptionLess;
        }

        /// <summary>
        /// The id is optional. A request to api/v2/Playlists/folder yields null, which does not
        /// equal -1, so it goes to GetByFolder(null); folder/-1 switches to the shared list
        /// instead. With no verb attribute, any HTTP method matches.
        /// </summary>
        [Route("folder/{id?}")]
        public IActionResult GetByFolder(int? id)
        {
            try
            {
                var result = id == SHARED_WITH_ME_PLAYLIST
                    ? _playlistService.GetPlaylistsSharedWithMe()
                    : _playlistService.GetByFolder(id);

                return Ok(result);
            }
            catch (System.Exception e)
            {
                _logger.Error($"Could not get playlists by folder id: {id}.", e);
                return StatusCode(500);
            }
        }

        [HttpPost]
        [Route("add")]
        public IActionResult Add([FromBody] NewPlaylistOrFolderRequest newPlaylistOrFolderRequest)
        {
            try
            {
                // Unlike Modify, Add answers 200 and returns whatever the service produces for the
                // new entry.
                var result = _playlistService.Add(newPlaylistOrFolderRequest);

                return Ok(result);
            }
            catch (System.Exception e)
            {
                _logger.Error(
                    $"Could not add playlist. FolderID: {newPlaylistOrFolderRequest.FolderId}. Name: {newPlaylistOrFolderRequest.Name}.",
                    e);
                return StatusCode(500);
            }
        }

        [HttpPost]
        [Route("addfolder")]
        public IActionResult AddFolder([FromBody] NewPlaylistOrFolderRequest newPlaylistOrFolderRequest)
        {
            try
            {
                // AddFolder takes the same request type as Add and differs only in the service
                // method called, so the same FolderId and Name fields are logged on failure.
                var result = _playlistService.AddFolder(newPlaylistOrFolderRequest);

                return Ok(result);
            }
            catch (System.Exception e)
            {
                _logger.Error(
                    $"Could not add playlist folder. FolderID: {newPlaylistOrFolderRequest.FolderId}. Name: {newPlaylistOrFolderRequest.Name}.",
                    e);
                return StatusCode(500);
            }
        }

        [HttpPost]
        [Route("modify")]
        public IActionResult Modify([FromBody] PlaylistRequest playlistRequest)
        {
            try
            {
                // Modify returns 202 without echoing anything back, so the response carries no
                // playlist data.
                _playlistService.Update(playlistRequest);
                return Accepted();
            }
            catch (System.Exception e)
            {
                _logger.Error($"Could not modify playlist. ID: {playlistRequest.Id}. Name: {playlistRequest.Name}.", e);
                return StatusCode(500);
            }
        }

        [HttpPost]
        [Route("update/{id}")]
        public IActionResult Update(int id, [FromBody] System.Collections.Generic.List<int> tracks)
        {
            try
            {
                _playlistService.UpdatePlaylist(id, tracks);
                return Accepted();
            }
            catch (System.Exception e)
            {
                _logger.Error($"Could not update playlist. ID: {id}.", e);
                return StatusCode(500);
            }
        }

        [HttpPost]
        [Route("delete/{id}")]
        public IActionResult Delete(int id)
        {
            try
            {
                _playlistService.Delete(id);
                // Usage is recorded only after Delete returns, so failed deletions are not
                // counted. An exception from this call still gives 500 after the playlist has been
                // deleted.
                _exceptionLess.CreateFeatureUsage("Delete playlist", "Playlist");

                return Accepted();
            }
            catch (System.Exception e)
            {
                _logger.Error($"Could not delete playlist. ID: {id}.", e);
                return StatusCode(500);
            }
        }

        [HttpPost]
        [Route("deletefolder/{id}")]
        public IActionResult DeleteFolder(int id)
        {
            try
            {
                _playlistService.DeleteFolder(id);
                _exceptionLess.CreateFeatureUsage("Delete playlist folder", "Playlist");

                return Accepted();
            }
            catch (System.Exception e)
            {
                _logger.Error($"Could not delete folder {id}.", e);
                return StatusCode(500);
            }
        }

        [HttpPost]
        [Route("{playlistId}/addtrack")]
        public IActionResult AddTrack(int playlistId, [FromBody] int trackId)
        {
            try
            {
                _playlistService.AddTracks(new List<int> { trackId }, playlistId);
                _exceptionLess.CreateFeatureUsage("Add track(s) to playlist", "Playlist", "Track");

                return Accepted();
            }
            catch (System.Exception e)
            {
                _logger.Error($"Could not add track {trackId} to playlist. ID: {playlistId}.", e);
                return StatusCode(500);
            }
        }

        [HttpPost]
        [Route("move")]
        public IActionResult Move([FromBody] MoveRequest moveRequest)
        {
            try
            {
                // SourceId and DestinationId are passed in that order; MoveFolder below uses the
                // same MoveRequest shape.
                _playlistService.Move(moveRequest.SourceId, moveRequest.DestinationId);
                _exceptionLess.CreateFeatureUsage("Move playlist", "Playlist");

                return Accepted();
            }
            catch (System.Exception e)
            {
                _logger.Error("Could not move playlist.", e);
                return StatusCode(500);
            }
        }

        [HttpPost]
        [Route("clear/{id}")]
        public IActionResult Clear(int id)
        {
            try
            {
                // Clear is keyed by the route id alone, and no body is read.
                _playlistService.Clear(id);
                _exceptionLess.CreateFeatureUsage("Clear playlist", "Playlist");

                return Accepted();
            }
            catch (System.Exception e)
            {
                _logger.Error("Could not move playlist.", e);
                return StatusCode(500);
            }
        }

        [HttpPost]
        [Route("movefolder")]
        public IActionResult MoveFolder([FromBody] MoveRequest moveRequest)
        {
            try
            {
                _playlistService.MoveFolder(moveRequest.SourceId, moveRequest.DestinationId);
                _exceptionLess.CreateFeatureUsage("Move playlist folder", "Playlist");

                return Accepted();
            }
            catch (System.Exception e)
            {
                _logger.Error("Could not move playlist folder.", e);
                return StatusCode(500);
            }
        }

        [HttpPost]
        [Route("renamefolder")]
        public IActionResult RenameFolder([FromBody] PlaylistRequest playlistRequest)
        {
            try
            {
                // RenameFolder uses the same request type as Modify, and no check of Id or Name is
                // made before the service call.
                _playlistService.RenameFolder(playlistRequest);
                _exceptionLess.CreateFeatureUsage("Rename playlist folder", "Playlist");

                return Accepted();
            }
            catch (System.Exception e)
            {
                _logger.Error($"Could not rename playlist folder. ID: {playlistRequest.Id}. Name: {playlistRequest.Name}.", e);
                return StatusCode(500);
            }
        }
    }
}
