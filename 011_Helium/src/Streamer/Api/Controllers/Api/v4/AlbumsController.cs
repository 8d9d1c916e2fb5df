/*
 * Serves album listings by passing each request to the album service and returning the result as a
 * 200 response with the view model as its body. Every action wraps its work in try/catch. Any
 * exception is logged with an album-specific message and becomes a bare 500 with no body. The
 * upper actions take ids or filters. The actions in the Api region first copy the caller's userId
 * into the shared remote-user object and then call the service. Routes beginning with a slash are
 * absolute, so they bypass the controller's own route prefix.
 */
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Models.Entities.Filters;
using Streamer.Models.Interfaces;
using Streamer.Models.Interfaces.Services;
using Streamer.Models.ViewModels;
using System;
using System.Web;

namespace Streamer.Api.Controllers.Api.v4
{
    public class AlbumsController : ApiV4ControllerBase
    {
        private readonly IAlbumService _albumService;
        private readonly IExceptionLess _exceptionLess;
        private readonly ILog _log;
        private readonly IHeliumRemoteUser _heliumRemoteUser;
        /// <summary>
        /// Used only by GetByLabelApi, to turn a label name from the URL into the id that the album
        /// service expects.
        /// </summary>
        private readonly ILabelService _labelService;

        public AlbumsController(IAlbumService albumService,
            IExceptionLess exceptionLess,
            ILog log,
            IHeliumRemoteUser heliumRemoteUser,
            ILabelService labelService)
        {
            _albumService = albumService;
            _exceptionLess = exceptionLess;
            _log = log;
            _heliumRemoteUser = heliumRemoteUser;
            _labelService = labelService;
        }

        /// <summary>
        /// The action has no HTTP verb attribute, so it answers any method at the controller's base
        /// route. The AlbumFilter is filled by model binding from the request and handed to the
        /// service unchanged.
        /// </summary>
        [Route("")]
        public IActionResult Get(AlbumFilter albumFilter)
        {
            try
            {
                AlbumsViewModel albums = _albumService.GetAll(albumFilter);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get albums.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The id segment is bound to an int, and the service decides what a missing album
        /// produces.
        /// </summary>
        [Route("{id}")]
        public IActionResult GetById(int id)
        {
            try
            {
                AlbumViewModel album = _albumService.Get(id);
                return Ok(album);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get albums.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Returns whatever type GetByLabel yields. The other actions here all return an
        /// AlbumsViewModel.
        /// </summary>
        [Route("bylabel/{labelId}")]
        public IActionResult GetByLabel(int labelId)
        {
            try
            {
                var albums = _albumService.GetByLabel(labelId);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by labelId: {labelId}.", ex);
                return StatusCode(500);
            }
        }

        [Route("byartist/{artistId}")]
        public IActionResult GetByArtist(int artistId)
        {
            try
            {
                // Asks for the artist's own releases. The appearances endpoint below uses
                // GetAppearancesByArtistId instead.
                AlbumsViewModel albums = _albumService.GetReleasesByArtistId(artistId);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by artistid: {artistId}.", ex);
                return StatusCode(500);
            }
        }

        [Route("appearances/byartist/{artistId}")]
        public IActionResult GetAppearancesByArtist(int artistId)
        {
            try
            {
                AlbumsViewModel albums = _albumService.GetAppearancesByArtistId(artistId);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get appearances by artist: {artistId}.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The genre id comes from the path, and the rest of the request fills the filter. Both go
        /// to the service together, so genre and filter narrow the same query.
        /// </summary>
        [Route("bygenre/{genreId}")]
        public IActionResult GetByGenre(int genreId, AlbumFilter albumFilter)
        {
            try
            {
                AlbumsViewModel albums = _albumService.GetByGenre(genreId, albumFilter);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get albums.", ex);
                return StatusCode(500);
            }
        }

        [Route("byyear/{year}")]
        public IActionResult GetByYear(int year, AlbumFilter albumFilter)
        {
            try
            {
                AlbumsViewModel albums = _albumService.GetByYear(year, albumFilter);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by year: {year}.", ex);
                return StatusCode(500);
            }
        }

        #region Api

        /// <summary>
        /// The template holds only year, so userId comes from elsewhere in the request, such as the
        /// query string. When it is absent, model binding leaves it at 0.
        /// </summary>
        [Route("/api/v4/year/albums/{year}")]
        public IActionResult GetByYearApi(int year, int userId)
        {
            try
            {
                // The user id is assigned before the service call, so the shared remote-user
                // object already holds the caller's id when the query runs.
                _heliumRemoteUser.UserId = userId;
                // A fresh default AlbumFilter is passed. Unlike byyear/{year}, this endpoint gives
                // the caller no way to narrow the results.
                AlbumsViewModel albums = _albumService.GetByYear(year, new AlbumFilter());
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by year: {year}.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Takes a label name rather than an id, for example "Rock%20Records".
        /// </summary>
        [Route("/api/v4/label/albums/{label}")]
        public IActionResult GetByLabelApi(string label, int userId)
        {
            try
            {
                // UrlDecode turns "%20" and "+" into spaces, so "Rock%20Records" becomes "Rock
                // Records" before the lookup.
                var decodedLabel = HttpUtility.UrlDecode(label);
                // The label service resolves the name to an id. What an unknown name yields
                // depends on that service.
                var labelId = _labelService.GetLabelIdByName(decodedLabel);

                // The user id is set only after the label lookup, so only the album query runs
                // with it in place.
                _heliumRemoteUser.UserId = userId;
                var albums = _albumService.GetByLabel(labelId);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by labelId: {label}.", ex);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/artist/albums/{artistId}")]
        public IActionResult GetByArtistApi(int artistId, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                AlbumsViewModel albums = _albumService.GetReleasesByArtistId(artistId);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by artistid: {artistId}.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Unlike the other Api-region routes, this template is relative and sits under the
        /// controller prefix. The userId goes both to the shared object and directly to the
        /// service.
        /// </summary>
        [Route("letter/{letter}")]
        public IActionResult GetByLetterApi(string letter, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                AlbumsViewModel albums = _albumService.GetByLetter(letter, userId);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by letter: {letter}.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Returns the favourite albums of the given userId. It is bound from the request because
        /// the template has no placeholder for it.
        /// </summary>
        [Route("favourites")]
        public IActionResult GetByFavouriteApi(int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                AlbumsViewModel albums = _albumService.GetByFavourite(userId);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get favourite albums.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Both the collection id and the user id are passed to the service, after the user id is
        /// stored on the shared object.
        /// </summary>
        [Route("/api/v4/collections/albums/{collectionId}")]
        public IActionResult GetByCollectionApi(int collectionId, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                AlbumsViewModel albums = _albumService.GetAlbumsByCollection(collectionId, userId);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by collection: {collectionId}.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The date stays a raw string here. Any parsing or format rules belong to
        /// GetAlbumsByAddedDate.
        /// </summary>
        [Route("/api/v4/albums/added/{date}")]
        public IActionResult GetByAddedDateApi(string date, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                AlbumsViewModel albums = _albumService.GetAlbumsByAddedDate(date, userId);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by date: {date}.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The search expression is taken from the path segment and forwarded unchanged with the
        /// user id.
        /// </summary>
        [Route("/api/v4/albums/search/{expr}")]
        public IActionResult GetBySearchApi(string expr, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                AlbumsViewModel albums = _albumService.GetBySearch(expr, userId);
                return Ok(albums);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by search: {expr}.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Changes state, and with no verb attribute it answers any HTTP method.
        /// </summary>
        [Route("/api/v4/albums/setfavourite/{albumId}")]
        public IActionResult GetSetFavouriteApi(int albumId, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                
                // SetFavourite receives no user id. Which user's favourite changes therefore
                // depends on the remote-user object set just above, so that assignment must come
                // first.
                _albumService.SetFavourite(albumId, true);

                // On success the response is an empty 200.
                return Ok();
            }
            catch (Exception ex)
            {
                _log.Error("A fatal error occurred when setting album favourite.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Mirrors setfavourite but passes false to clear the flag. It relies on the same order of
        /// setting the user before the call.
        /// </summary>
        [Route("/api/v4/albums/unsetfavourite/{albumId}")]
        public IActionResult GetUnsetFavouriteApi(int albumId, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;

                _albumService.SetFavourite(albumId, false);

                return Ok();
            }
            catch (Exception ex)
            {
                _log.Error("A fatal error occurred when setting album favourite.", ex);
                return StatusCode(500);
            }
        }
        #endregion
    }
}
