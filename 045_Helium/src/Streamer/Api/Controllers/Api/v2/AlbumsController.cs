/*
 * Exposes read endpoints for albums and one write endpoint for favourites. Each action forwards
 * its route values or bound filter to the album service and returns the result as 200. Every
 * action follows the same shape: on any exception it logs the error and returns a bare 500 with no
 * body, so exception details never reach the client. Only SetFavourite is limited to POST; the
 * others carry no verb attribute and so match any HTTP method on their route. After a successful
 * favourite update, a feature-usage event is recorded.
 */
using System;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v2.Base;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;

namespace Streamer.Api.Controllers.Api.v2
{
    public class AlbumsController : ApiV2ControllerBase
    {
        private readonly IAlbumService _albumService;
        private readonly IExceptionLess _exceptionLess;
        private readonly IImLog _log;

        public AlbumsController(IAlbumService albumService, IExceptionLess exceptionLess, IImLog log)
        {
            _albumService = albumService;
            _exceptionLess = exceptionLess;
            _log = log;
        }

        /// <summary>
        /// The empty template makes this the controller's root route; the filter is bound from the
        /// request and passed on unchanged, so no field is checked or defaulted here.
        /// </summary>
        [Route("")]
        public async Task<IActionResult> Get(AlbumFilter albumFilter)
        {
            try
            {
                var albumsViewModel = await _albumService.Get(albumFilter);

                // If the service returns null, the default output formatters write Ok(null) as 204
                // No Content rather than 200 with a body.
                return Ok(albumsViewModel);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get albums.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("{id}")]
        public async Task<IActionResult> GetById(int id)
        {
            try
            {
                var album = await _albumService.GetById(id);

                return Ok(album);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get albums.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// Only the artist id is passed; unlike the byyear, bygenre and similar routes, no
        /// AlbumFilter is bound or forwarded.
        /// </summary>
        [Route("artist/{artistId}")]
        public async Task<IActionResult> GetByArtist(int artistId)
        {
            try
            {
                var albumsViewModel = await _albumService.GetByArtist(artistId);

                return Ok(albumsViewModel);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by artistid: {artistId}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("bylabel/{labelId}")]
        public async Task<IActionResult> GetByLabel(int labelId)
        {
            try
            {
                var albumsViewModel = await _albumService.GetByLabel(labelId);

                return Ok(albumsViewModel);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by labelId: {labelId}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// For example, byyear/1999 passes year 1999 to the service together with whatever filter
        /// fields the request carries.
        /// </summary>
        [Route("byyear/{year}")]
        public async Task<IActionResult> GetByYear(int year, AlbumFilter albumFilter)
        {
            try
            {
                var albumsViewModel = await _albumService.GetByYear(year, albumFilter);

                return Ok(albumsViewModel);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get albums by year: {year}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// The appearances/ prefix keeps this route apart from artist/{artistId}; both take an
        /// artist id but call different service methods.
        /// </summary>
        [Route("appearances/artist/{artistId}")]
        public async Task<IActionResult> GetAppearancesByArtist(int artistId)
        {
            try
            {
                var albumsViewModel = await _albumService.GetAppearancesByArtist(artistId);

                return Ok(albumsViewModel);
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to get appearances by artist: {artistId}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("bygenre/{genreId}")]
        public async Task<IActionResult> GetByGenre(int genreId, AlbumFilter albumFilter)
        {
            try
            {
                var albumsViewModel = await _albumService.GetByGenre(genreId, albumFilter);

                return Ok(albumsViewModel);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get albums.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// [FromQuery] reads the name only from the query string, as in albumartist?artistName=X;
        /// nothing here checks for a missing or empty name before the service call.
        /// </summary>
        [Route("albumartist")]
        public async Task<IActionResult> GetByAlbumArtist([FromQuery]string artistName)
        {
            try
            {
                var albumsViewModel = await _albumService.GetReleasesByArtistName(artistName);

                return Ok(albumsViewModel);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get albums.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("similar/{albumId}")]
        public async Task<IActionResult> GetSimilar(int albumId, AlbumFilter albumFilter)
        {
            try
            {
                var similarAlbumsViewModel = await _albumService.GetSimilar(albumId, albumFilter);

                return Ok(similarAlbumsViewModel);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get albums.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("setfavourite")]
        [HttpPost]
        public async Task<IActionResult> SetFavourite([FromBody]FavouriteRequest favouriteRequest)
        {
            try
            {
                // A null favouriteRequest makes this line throw, and the catch turns that into a
                // 500.
                await _albumService.SetFavourite(favouriteRequest.Id, favouriteRequest.IsFavourite);

                // Runs only after the update has completed, so a failed update records no usage
                // event; the string array tags the event.
                _exceptionLess.CreateFeatureUsage("Set album favourite", new [] {"Album", "Favourite"});

                return Accepted();
            }
            catch (Exception ex)
            {
                _log.Error("Unable to set album favourite.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }
    }
}
