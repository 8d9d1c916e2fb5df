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
        private readonly IHeliumRemoteUser _heliumRemoteUser;

        public ArtistsController(IArtistService artistService, IImLog logger, IExceptionLess exceptionLess,
            IHeliumRemoteUser heliumRemoteUser, IStreamerConfiguration config) : base(config) {
            _artistService = artistService;
            _logger = logger;
            _exceptionLess = exceptionLess;
            _heliumRemoteUser = heliumRemoteUser;
            Category = "Artists";
        }

        [Route("")]
        public IActionResult Get(ArtistFilter artistFilter) {
            try {
                AddToLog("Get");
                var artists = _artistService.GetAll(artistFilter);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Error while getting artists.", e);
                return StatusCode(500);
            }
        }

        [Route("{id}")]
        public IActionResult Get(int id) {
            try {
                AddToLog($"Get: {id}");
                var artist = _artistService.Get(id);
                return Ok(artist);
            } catch (Exception e) {
                _logger.Error("Error while getting artists.", e);
                return StatusCode(500);
            }
        }

        [Route("bygenre/{genreId}")]
        public IActionResult GetByGenre(int genreId, ArtistFilter artistFilter) {
            try {
                AddToLog($"GetByGenre: {genreId}");
                var artists = _artistService.GetByGenre(genreId, artistFilter);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Error while getting artists.", e);
                return StatusCode(500);
            }
        }

        [Route("letter/{letter}")]
        public IActionResult GetByLetter(string letter, int userId) {
            try {
                AddToLog($"GetByLetter: {letter}, {userId}");
                var artists = _artistService.GetByLetter(letter, userId);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Unable to get artists by letter: " + letter + ".", e);
                return StatusCode(500);
            }
        }

        [Route("details/{id}")]
        public IActionResult GetArtistDetails(int id, int userId) {
            try {
                AddToLog($"GetArtistDetails: {id}, {userId}");
                var artistDetails = _artistService.GetDetails(id, userId);
                return Ok(artistDetails);
            } catch (Exception e) {
                _logger.Error($"Error while getting artists details: {id}.", e);
                return StatusCode(500);
            }
        }

        #region API controllers
        [Route("/api/v4/albumartists/letter/{letter}")]
        public IActionResult GetAlbumArtistsByLetterApi(string letter, int userId) {
            try {
                AddToLog($"GetAlbumArtistsByLetterApi: {letter}, {userId}");
                var artists = _artistService.GetAlbumArtistsByLetter(letter, userId);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Unable to get artists by letter: " + letter + ".", e);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/artists/favourites")]
        public IActionResult GetFavouriteArtistsApi(int userId) {
            try {
                AddToLog($"GetFavouriteArtistsApi: {userId}");
                _heliumRemoteUser.UserId = userId;
                var artists = _artistService.GetFavouriteArtists(userId);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Unable to get favourite artists.", e);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/artists/search/{expr}")]
        public IActionResult GetBySearchApi(string expr, int userId) {
            try {
                AddToLog($"GetBySearchApi: {expr}, {userId}");
                var artists = _artistService.GetBySearch(expr, userId);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error("Unable to get artists by search: " + expr + ".", e);
                return StatusCode(500);
            }
        }
        #endregion

        #region Favourites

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

        [Route("/api/v4/artists/byid/{artistid}")]
        public IActionResult GetByArtistIdApi(int artistid, int userId) {
            try {
                AddToLog($"GetByArtistIdApi: {artistid}, {userId}");
                _heliumRemoteUser.UserId = userId;
                var artists = _artistService.GetArtistById(artistid);
                return Ok(artists);
            } catch (Exception e) {
                _logger.Error($"Unable to get artists by id: {artistid}.", e);
                return StatusCode(500);
            }
        }
    }
}
