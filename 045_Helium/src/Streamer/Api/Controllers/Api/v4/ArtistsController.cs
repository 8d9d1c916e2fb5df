/*
 * Exposes artist queries and artist favourite toggles over HTTP. Each action logs through the base
 * class, calls one IArtistService method, and returns 200 OK with the result, or a logged 500 on
 * any exception. Relative routes resolve under the controller prefix, and routes starting with "/"
 * are absolute. Several actions accept a userId, but only the favourites, set/unset and by-id
 * actions copy it into IHeliumRemoteUser; the rest only log it.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Streamer.Api.Controllers.Api.v4.Base;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Abstractions.Interfaces;

namespace Streamer.Api.Controllers.Api.v4 {
    /// <summary>
    /// Controller for artists
    /// </summary>
    public class ArtistsController : ApiV4ControllerBase {
        private readonly IArtistService _artistService;
        private readonly IImLog _logger;
        private readonly IExceptionLess _exceptionLess;
        /// <summary>
        /// Per-user context; only the favourite and by-id actions below write its UserId before
        /// calling the service.
        /// </summary>
        private readonly IHeliumRemoteUser _heliumRemoteUser;

        public ArtistsController(IArtistService artistService, IImLog logger, IExceptionLess exceptionLess,
            IHeliumRemoteUser heliumRemoteUser, IStreamerConfiguration config) : base(config) {
            _artistService = artistService;
            _logger = logger;
            _exceptionLess = exceptionLess;
            _heliumRemoteUser = heliumRemoteUser;
            Category = "Artists";
        }

        /// <summary>
        /// The two Get overloads are told apart only by their templates: the empty one takes a
        /// bound ArtistFilter and maps to GetAll.
        /// </summary>
        [Route("")]
        public async Task<IActionResult> Get(ArtistFilter artistFilter) {
            try {
                AddToLog("Get");
                var artists = await _artistService.GetAll(artistFilter);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Error while getting artists.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The id comes from the route and maps to the service's Get.
        /// </summary>
        [Route("{id}")]
        public async Task<IActionResult> Get(int id) {
            try {
                AddToLog($"Get: {id}");
                var artist = await _artistService.Get(id);
                return Ok(artist);
            } catch (Exception e) {
                _logger.Error("Error while getting artists.", e);
                return StatusCode(500);
            }
        }

        [Route("bygenre/{genreId}")]
        public async Task<IActionResult> GetByGenre(int genreId, ArtistFilter artistFilter) {
            try {
                AddToLog($"GetByGenre: {genreId}");
                var artists = await _artistService.GetByGenre(genreId, artistFilter);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Error while getting artists.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Here userId appears only in the log line; it is not written to _heliumRemoteUser before
        /// GetByLetter runs.
        /// </summary>
        [Route("letter/{letter}")]
        public async Task<IActionResult> GetByLetter(string letter, int userId) {
            try {
                AddToLog($"GetByLetter: {letter}, {userId}");
                var artists = await _artistService.GetByLetter(letter);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Unable to get artists by letter: " + letter + ".", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Awaits GetDetailsAsync, a different service method from the plain Get(id) above, for the
        /// same kind of id.
        /// </summary>
        [Route("details/{id}")]
        public async Task<IActionResult> GetArtistDetails(int id, int userId) {
            try {
                AddToLog($"GetArtistDetails: {id}, {userId}");
                var artistDetails = await _artistService.GetDetailsAsync(id);
                return Ok(artistDetails);
            } catch (Exception e) {
                _logger.Error($"Error while getting artists details: {id}.", e);
                return StatusCode(500);
            }
        }

        #region API controllers
        /// <summary>
        /// The absolute path roots this under "albumartists" instead of "artists", and it calls
        /// GetAlbumArtistsByLetter rather than GetByLetter.
        /// </summary>
        [Route("/api/v4/albumartists/letter/{letter}")]
        public async Task<IActionResult> GetAlbumArtistsByLetterApi(string letter, int userId) {
            try {
                AddToLog($"GetAlbumArtistsByLetterApi: {letter}, {userId}");
                var artists = await _artistService.GetAlbumArtistsByLetter(letter);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Unable to get artists by letter: " + letter + ".", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// GetFavouriteArtists takes no arguments, so the user reaches it only through the UserId
        /// assigned just before the call.
        /// </summary>
        [Route("/api/v4/artists/favourites")]
        public async Task<IActionResult> GetFavouriteArtistsApi(int userId) {
            try {
                AddToLog($"GetFavouriteArtistsApi: {userId}");
                _heliumRemoteUser.UserId = userId;
                var artists = await _artistService.GetFavouriteArtists();
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Unable to get favourite artists.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The search expression is passed unchanged, and userId is only logged.
        /// </summary>
        [Route("/api/v4/artists/search/{expr}")]
        public async Task<IActionResult> GetBySearchApi(string expr, int userId) {
            try {
                AddToLog($"GetBySearchApi: {expr}, {userId}");
                var artists = await _artistService.GetBySearch(expr);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Unable to get artists by search: " + expr + ".", e);
                return StatusCode(500);
            }
        }
        #endregion

        #region Favourites

        /// <summary>
        /// Unlike the other actions, this one is synchronous. It returns Ok as soon as SetFavourite
        /// returns, and its result is not awaited or inspected. A missing userId binds as 0.
        /// </summary>
        [Route("/api/v4/artists/setfavourite/{artistId}")]
        public IActionResult GetSetFavouriteApi(int artistId, int userId) {
            try {
                AddToLog($"GetSetFavouriteApi: {artistId}, {userId}");
                _heliumRemoteUser.UserId = userId;
                _artistService.SetFavourite(artistId, true);
                return Ok();
            } catch (Exception e) {
                _logger.Error("A fatal error occurred when setting artist favourite.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The same call as set, with the flag false.
        /// </summary>
        [Route("/api/v4/artists/unsetfavourite/{artistId}")]
        public IActionResult GetUnsetFavouriteApi(int artistId, int userId) {
            try {
                AddToLog($"GetUnsetFavouriteApi: {artistId}, {userId}");
                _heliumRemoteUser.UserId = userId;
                _artistService.SetFavourite(artistId, false);
                return Ok();
            } catch (Exception e) {
                _logger.Error("A fatal error occurred when setting artist favourite.", e);
                return StatusCode(500);
            }
        }

        #endregion

        /// <summary>
        /// Distinct from "{id}": this calls GetArtistById after setting the user, while Get(id)
        /// calls the service's Get without touching the user.
        /// </summary>
        [Route("/api/v4/artists/byid/{artistid}")]
        public async Task<IActionResult> GetByArtistIdApi(int artistid, int userId) {
            try {
                AddToLog($"GetByArtistIdApi: {artistid}, {userId}");
                _heliumRemoteUser.UserId = userId;
                var artists = await _artistService.GetArtistById(artistid);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error($"Unable to get artists by id: {artistid}.", e);
                return StatusCode(500);
            }
        }
    }
}
