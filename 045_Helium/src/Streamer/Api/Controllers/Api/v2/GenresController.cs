/*
 * Returns all genres, but only after the premium validator has run. A validator exception and a
 * service failure both end as a logged, bare 500.
 */
using System;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v2.Base;
using Helium.Api.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v2
{
    public class GenresController : ApiV2ControllerBase
    {
        private readonly IGenreService _genreService;
        private readonly IPremiumVersionValidator _premiumVersionValidator;
        private readonly IImLog _logger;

        public GenresController(IGenreService genreService, IPremiumVersionValidator premiumVersionValidator, IImLog logger)
        {
            _genreService = genreService;
            _premiumVersionValidator = premiumVersionValidator;
            _logger = logger;
        }

        [Route("")]
        public IActionResult Get()
        {
            try
            {
                // Checked before GetAll, so when it throws, the genre query is never made.
                _premiumVersionValidator.ThrowIfNotPremium();

                var genres = _genreService.GetAll();

                return Ok(genres);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting artists.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }
    }
}
