/*
 * Serves artist lists and lookups and a POST that marks an artist as favourite, forwarding each
 * request to the artist service and returning its result with 200. Every action catches all
 * exceptions, logs them and answers with a bare 500. GetByName and SetFavourite call the service
 * directly without awaiting, while the other actions await it.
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
    public class ArtistsController : ApiV2ControllerBase
    {
        private readonly IArtistService _artistService;
        private readonly IImLog _logger;
        private readonly IExceptionLess _exceptionLess;

        public ArtistsController(IArtistService artistService, IImLog logger, IExceptionLess exceptionLess)
        {
            _artistService = artistService;
            _logger = logger;
            _exceptionLess = exceptionLess;
        }

        [Route("")]
        public async Task<IActionResult> Get(ArtistFilter artistFilter)
        {
            try
            {
                var artistsViewModel = await _artistService.GetAll(artistFilter);

                return Ok(artistsViewModel);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting artists.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// artistName has no binding attribute, so model binding looks for it among the request
        /// values such as the query string, as in byname?artistName=X.
        /// </summary>
        [Route("byname")]
        public IActionResult GetByName(string artistName)
        {
            try
            {
                var artistsViewModel = _artistService.Get(artistName);

                return Ok(artistsViewModel);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting artists.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// The route has no id segment, so every input comes through the bound
        /// ArtistRelationFilter, which is passed whole to GetByRelation.
        /// </summary>
        [Route("relations")]
        public async Task<IActionResult> GetRelations(ArtistRelationFilter artistRelationFilter)
        {
            try
            {
                var artists = await _artistService.GetByRelation(artistRelationFilter);

                return Ok(artists);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting artists.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// The genre id comes from the route and is forwarded together with the bound filter.
        /// </summary>
        [Route("bygenre/{genreId}")]
        public async Task<IActionResult> GetByGenre(int genreId, ArtistFilter artistFilter)
        {
            try
            {
                var artistsViewModel = await _artistService.GetByGenre(genreId, artistFilter);

                return Ok(artistsViewModel);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting artists.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [HttpPost]
        [Route("setfavourite")]
        public IActionResult SetFavourite([FromBody]FavouriteRequest favouriteRequest)
        {
            try
            {
                // No await: the action treats SetFavourite as a synchronous call, and the usage
                // event and 202 follow once it returns.
                _artistService.SetFavourite(favouriteRequest.Id, favouriteRequest.IsFavourite);

                // Recorded only after the favourite call returns; if that call throws, no usage is
                // recorded.
                _exceptionLess.CreateFeatureUsage("Set artist favourite", new [] {"Artist", "Favourite"});

                return Accepted();
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting artists.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }
    }
}
