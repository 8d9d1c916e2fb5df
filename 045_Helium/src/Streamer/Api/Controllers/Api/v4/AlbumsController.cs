/*
 * Exposes album queries and album favourite toggles over HTTP. Every action follows the same path:
 * log the call through the base class's AddToLog, await one IAlbumService method, and wrap its
 * result in 200 OK. The actions fall into two groups. Relative routes sit under the controller's
 * route prefix and take an id or a bound AlbumFilter. Absolute routes start with "/" and take a
 * userId, which they copy into the injected IHeliumRemoteUser before calling the service. Every
 * action turns any exception into a logged error and a bare 500 with no body.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Entities;
using Streamer.Api.Controllers.Api.v4.Base;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Filters.Base;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Abstractions.Interfaces;

namespace Streamer.Api.Controllers.Api.v4 {
    /// <summary>
    /// Controller for albums 
    /// </summary>
    public class AlbumsController : ApiV4ControllerBase {
        private readonly ILabelService _labelService;
        private readonly IAlbumService _albumService;
        private readonly IExceptionLess _exceptionLess;
        private readonly IImLog _log;
        /// <summary>
        /// Shared per-user context that the userId-taking actions overwrite before each service
        /// call; the actions write to it but never read it.
        /// </summary>
        private readonly IHeliumRemoteUser _heliumRemoteUser;

        public AlbumsController(IAlbumService albumService, IExceptionLess exceptionLess, IImLog log,
            IHeliumRemoteUser heliumRemoteUser, ILabelService labelService, IStreamerConfiguration config) : base(config) {
            _albumService = albumService;
            _exceptionLess = exceptionLess;
            _log = log;
            _heliumRemoteUser = heliumRemoteUser;
            _labelService = labelService;
            Category = "Albums";
        }

        #region Albums

        /// <summary>
        /// An empty template maps this action to the controller's own route prefix. The routes
        /// carry no verb attributes, so ASP.NET Core lets every action here answer any HTTP method.
        /// </summary>
        [Route("")]
        public async Task<IActionResult> Get(AlbumFilter albumFilter) {
            try {
                AddToLog("Get");
                var albums = await _albumService.Get(albumFilter);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error("Unable to get albums.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The id comes only from the route segment, and the service's result is returned as is.
        /// </summary>
        [Route("{id}")]
        public async Task<IActionResult> GetById(int id) {
            try {
                AddToLog($"GetById: {id}");
                var album = await _albumService.GetById(id);
                return Ok(album);
            } catch (Exception e) {
                _log.Error("Unable to get albums.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Uses the numeric label id directly, unlike GetByLabelApi further down, which first
        /// resolves a label name.
        /// </summary>
        [Route("bylabel/{labelId}")]
        public async Task<IActionResult> GetByLabel(int labelId) {
            try {
                AddToLog($"GetByLabel: {labelId}");
                var albums = await _albumService.GetByLabel(labelId);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error($"Unable to get albums by labelId: {labelId}.", e);
                return StatusCode(500);
            }
        }

        [Route("byartist/{artistId}")]
        public async Task<IActionResult> GetByArtist(int artistId) {
            try {
                AddToLog($"GetByArtist: {artistId}");
                var albums = await _albumService.GetByArtist(artistId);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error($"Unable to get albums by artistid: {artistId}.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Reaches a different service query than byartist/{artistId}, though both take the same
        /// artist id and return the same kind of list.
        /// </summary>
        [Route("appearances/byartist/{artistId}")]
        public async Task<IActionResult> GetAppearancesByArtist(int artistId) {
            try {
                AddToLog($"GetAppearancesByArtist: {artistId}");
                var albums = await _albumService.GetAppearancesByArtist(artistId);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error($"Unable to get appearances by artist: {artistId}.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Combines the route's genre id with the filter bound from the same request; the error
        /// message is the generic one shared with Get.
        /// </summary>
        [Route("bygenre/{genreId}")]
        public async Task<IActionResult> GetByGenre(int genreId, AlbumFilter albumFilter) {
            try {
                AddToLog($"GetByGenre: {genreId}");
                var albums = await _albumService.GetByGenre(genreId, albumFilter);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error("Unable to get albums.", e);
                return StatusCode(500);
            }
        }

        [Route("byyear/{year}")]
        public async Task<IActionResult> GetByYear(int year, AlbumFilter albumFilter) {
            try {
                AddToLog($"GetByYear: {year}");
                var albums = await _albumService.GetByYear(year, albumFilter);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error($"Unable to get albums by year: {year}.", e);
                return StatusCode(500);
            }
        }

        #endregion

        /// <summary>
        /// A leading "/" makes this route absolute, so the controller prefix is ignored. A fresh
        /// AlbumFilter is passed, so filter values sent with the request are dropped, unlike
        /// byyear/{year}. Example: /api/v4/year/albums/1999?userId=7 sets UserId to 7, then calls
        /// GetByYear(1999, new AlbumFilter()). If userId is missing from the query, it binds as 0.
        /// </summary>
        [Route("/api/v4/year/albums/{year}")]
        public async Task<IActionResult> GetByYearApi(int year, int userId) {
            try {
                AddToLog($"GetByYearApi: {year}, {userId}");
                // The user is assigned before the query is awaited, so the value is already in
                // place when the service runs.
                _heliumRemoteUser.UserId = userId;
                var albums = await _albumService.GetByYear(year, new AlbumFilter());
                return Ok(albums);
            } catch (Exception e) {
                _log.Error($"Unable to get albums by year: {year}.", e);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/label/albums/{label}")]
        public async Task<IActionResult> GetByLabelApi(string label, int userId) {
            try {
                AddToLog($"GetByLabelApi: {label}, {userId}");
                // Route values arrive already decoded once by ASP.NET Core, so this decodes a
                // second time, and a "+" becomes a space. Example: a raw segment "Rock%2520Pop"
                // reaches the action as "Rock%20Pop" and becomes "Rock Pop" here.
                var decodedLabel = System.Web.HttpUtility.UrlDecode(label);
                // The name lookup is synchronous and runs before UserId is set. Only the id it
                // returns is passed on to GetByLabel.
                var labelId = _labelService.GetLabelIdByName(decodedLabel);
                _heliumRemoteUser.UserId = userId;
                var albums = await _albumService.GetByLabel(labelId);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error("Unable to get albums by labelId: " + label + ".", e);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/artist/albums/{artistId}")]
        public async Task<IActionResult> GetByArtistApi(int artistId, int userId) {
            try {
                AddToLog($"GetByArtistApi: {artistId}, {userId}");
                _heliumRemoteUser.UserId = userId;
                var albums = await _albumService.GetByArtist(artistId);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error($"Unable to get albums by artistid: {artistId}.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Unlike its neighbours this template is relative, so it resolves under the controller
        /// prefix. The letter string is handed over unchecked.
        /// </summary>
        [Route("letter/{letter}")]
        public async Task<IActionResult> GetByLetterApi(string letter, int userId) {
            try {
                AddToLog($"GetByLetterApi: {letter}, {userId}");
                _heliumRemoteUser.UserId = userId;
                var albums = await _albumService.GetByLetter(letter);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error("Unable to get albums by letter: " + letter + ".", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// GetByFavourite takes no arguments, so the UserId assignment is the only way this action
        /// tells the service whose favourites to return.
        /// </summary>
        [Route("favourites")]
        public async Task<IActionResult> GetByFavouriteApi(int userId) {
            try {
                AddToLog($"GetByFavouriteApi: {userId}");
                _heliumRemoteUser.UserId = userId;
                var albums = await _albumService.GetByFavourite();
                return Ok(albums);
            } catch (Exception e) {
                _log.Error("Unable to get favourite albums.", e);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/collections/albums/{collectionId}")]
        public async Task<IActionResult> GetByCollectionApi(int collectionId, int userId) {
            try {
                AddToLog($"GetByCollectionApi: {collectionId}, {userId}");
                _heliumRemoteUser.UserId = userId;
                var albums = await _albumService.GetByCollection(collectionId);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error($"Unable to get albums by collection: {collectionId}.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The date is forwarded as the raw route string; this action does no parsing or
        /// validation.
        /// </summary>
        [Route("/api/v4/albums/added/{date}")]
        public async Task<IActionResult> GetByAddedDateApi(string date, int userId) {
            try {
                AddToLog($"GetByAddedDateApi: {date}, {userId}");
                _heliumRemoteUser.UserId = userId;
                var albums = await _albumService.GetAlbumsByAddedDate(date);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error("Unable to get albums by date: " + date + ".", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The search expression goes straight from the route to the service. It is also
        /// interpolated into both log messages.
        /// </summary>
        [Route("/api/v4/albums/search/{expr}")]
        public async Task<IActionResult> GetBySearchApi(string expr, int userId) {
            try {
                AddToLog($"GetBySearchApi: {expr}, {userId}");
                _heliumRemoteUser.UserId = userId;
                var albums = await _albumService.GetBySearch(expr);
                return Ok(albums);
            } catch (Exception e) {
                _log.Error("Unable to get albums by search: " + expr + ".", e);
                return StatusCode(500);
            }
        }

        #region Favourites

        /// <summary>
        /// Set and unset share one service call and differ only in the boolean flag. Both answer an
        /// empty 200 once the awaited call finishes.
        /// </summary>
        [Route("/api/v4/albums/setfavourite/{albumId}")]
        public async Task<IActionResult> GetSetFavouriteApi(int albumId, int userId) {
            try {
                AddToLog($"GetSetFavouriteApi: {albumId}, {userId}");
                _heliumRemoteUser.UserId = userId;
                await _albumService.SetFavourite(albumId, true);
                return Ok();
            } catch (Exception e) {
                _log.Error("A fatal error occurred when setting album favourite.", e);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/albums/unsetfavourite/{albumId}")]
        public async Task<IActionResult> GetUnsetFavouriteApi(int albumId, int userId) {
            try {
                AddToLog($"GetUnsetFavouriteApi: {albumId}, {userId}");
                _heliumRemoteUser.UserId = userId;
                // Passing false through the same SetFavourite call is what clears the mark that
                // the route above sets.
                await _albumService.SetFavourite(albumId, false);
                return Ok();
            } catch (Exception e) {
                _log.Error("A fatal error occurred when setting album favourite.", e);
                return StatusCode(500);
            }
        }

        #endregion
    }
}
