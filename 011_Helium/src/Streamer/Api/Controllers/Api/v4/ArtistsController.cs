/*
 * Serves artist listings, single artists and artist favourites over HTTP by forwarding each call
 * to the artist service and returning 200 with its result. Each action catches any exception, logs
 * it and returns a bare 500. The favourite and by-id endpoints first store the request's userId on
 * the shared remote-user object, because SetFavourite and GetArtistById receive no user id
 * themselves. The letter, search and details endpoints pass userId straight to the service
 * instead.
 */
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Models.Entities.Filters;
using Streamer.Models.Interfaces;
using Streamer.Models.Interfaces.Services;
using Streamer.Models.ViewModels;
using System;

namespace Streamer.Api.Controllers.Api.v4
{
    public class ArtistsController : ApiV4ControllerBase
    {
        private readonly IArtistService _artistService;
        private readonly ILog _logger;
        private readonly IExceptionLess _exceptionLess;
        private readonly IHeliumRemoteUser _heliumRemoteUser;

        public ArtistsController(IArtistService artistService,
            ILog logger,
            IExceptionLess exceptionLess,
            IHeliumRemoteUser heliumRemoteUser)
        {
            _artistService = artistService;
            _logger = logger;
            _exceptionLess = exceptionLess;
            _heliumRemoteUser = heliumRemoteUser;
        }

        /// <summary>
        /// The base-route listing. The ArtistFilter is filled by model binding and applied by the
        /// service.
        /// </summary>
        [Route("")]
        public IActionResult Get(ArtistFilter artistFilter)
        {
            try
            {
                ArtistsViewModel artists = _artistService.GetAll(artistFilter);
                return Ok(artists);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting artists.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// This overload shares the name Get with the listing above. The route templates tell them
        /// apart: "" versus "{id}".
        /// </summary>
        [Route("{id}")]
        public IActionResult Get(int id)
        {
            try
            {
                ArtistViewModel artists = _artistService.Get(id);
                return Ok(artists);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting artists.", ex);
                return StatusCode(500);
            }
        }

        [Route("bygenre/{genreId}")]
        public IActionResult GetByGenre(int genreId, ArtistFilter artistFilter)
        {
            try
            {
                ArtistsViewModel artists = _artistService.GetByGenre(genreId, artistFilter);
                return Ok(artists);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting artists.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The userId is passed to the service directly, and the remote-user object is left
        /// untouched.
        /// </summary>
        [Route("letter/{letter}")]
        public IActionResult GetByLetter(string letter, int userId)
        {
            try
            {
                ArtistsViewModel artists = _artistService.GetByLetter(letter, userId);
                return Ok(artists);
            }
            catch (Exception ex)
            {
                _logger.Error($"Unable to get artists by letter: {letter}.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Returns the ArtistDetails entity as the body rather than a view model, built by the
        /// service for this id and user.
        /// </summary>
        [Route("details/{id}")]
        public IActionResult GetArtistDetails(int id, int userId)
        {
            try
            {
                Streamer.Models.Entities.ArtistDetails artist = _artistService.GetDetails(id, userId);
                return Ok(artist);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error while getting artists details: {id}.", ex);
                return StatusCode(500);
            }
        }

        #region Api
        /// <summary>
        /// An absolute route that lists album artists by letter, as opposed to all artists on
        /// letter/{letter}.
        /// </summary>
        [Route("/api/v4/albumartists/letter/{letter}")]
        public IActionResult GetAlbumArtistsByLetterApi(string letter, int userId)
        {
            try
            {
                ArtistsViewModel artists = _artistService.GetAlbumArtistsByLetter(letter, userId);
                return Ok(artists);
            }
            catch (Exception ex)
            {
                _logger.Error($"Unable to get artists by letter: {letter}.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The user id is stored on the shared object and also passed to GetFavouriteArtists.
        /// </summary>
        [Route("/api/v4/artists/favourites")]
        public IActionResult GetFavouriteArtistsApi(int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                ArtistsViewModel artists = _artistService.GetFavouriteArtists(userId);
                return Ok(artists);
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to get favourite artists.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The search expression and user id go straight to the service. The remote-user object is
        /// not set here.
        /// </summary>
        [Route("/api/v4/artists/search/{expr}")]
        public IActionResult GetBySearchApi(string expr, int userId)
        {
            try
            {
                ArtistsViewModel artists = _artistService.GetBySearch(expr, userId);
                return Ok(artists);
            }
            catch (Exception ex)
            {
                _logger.Error($"Unable to get artists by search: {expr}.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Changes state and answers any HTTP method, because there is no verb attribute.
        /// </summary>
        [Route("/api/v4/artists/setfavourite/{artistId}")]
        public IActionResult GetSetFavouriteApi(int artistId, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;

                // SetFavourite takes only the artist id and the flag. The affected user is
                // whatever the remote-user object holds, so the assignment above must precede it.
                _artistService.SetFavourite(artistId, true);

                return Ok();
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when setting artist favourite.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Clears the favourite flag with false, following the same order as setfavourite.
        /// </summary>
        [Route("/api/v4/artists/unsetfavourite/{artistId}")]
        public IActionResult GetUnsetFavouriteApi(int artistId, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;

                _artistService.SetFavourite(artistId, false);

                return Ok();
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when setting artist favourite.", ex);
                return StatusCode(500);
            }
        }


        /// <summary>
        /// The user id is set before GetArtistById, which receives only the artist id.
        /// </summary>
        [Route("/api/v4/artists/byid/{artistid}")]
        public IActionResult GetByArtistIdApi(int artistid, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                var artist = _artistService.GetArtistById(artistid);
                return Ok(artist);
            }
            catch (Exception ex)
            {
                _logger.Error($"Unable to get artists by id: {artistid}.", ex);
                return StatusCode(500);
            }
        }

        #endregion

    }
}
