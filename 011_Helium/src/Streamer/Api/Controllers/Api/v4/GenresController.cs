/*
 * Lists genres. The base route first checks the premium version, while the absolute
 * "/api/v4/genres/all" route returns the same list without that check. In both, any exception is
 * logged and returned as a bare 500.
 */
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Models.Interfaces.Services;
using System;

namespace Streamer.Api.Controllers.Api.v4
{
    public class GenresController : ApiV4ControllerBase
    {
        private readonly IGenreService _genreService;
        private readonly IPremiumVersionValidator _premiumVersionValidator;
        private readonly ILog _logger;

        public GenresController(IGenreService genreService,
            IPremiumVersionValidator premiumVersionValidator,
            ILog logger)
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
                // The check runs inside the try, so a non-premium install surfaces as the same
                // logged 500 as any other failure, not as a distinct status.
                _premiumVersionValidator.ThrowIfNotPremium();

                var genres = _genreService.GetAll();
                return Ok(genres);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting genres.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The route is absolute and skips ThrowIfNotPremium, so the same genre list is available
        /// here regardless of premium status.
        /// </summary>
        [Route("/api/v4/genres/all")]
        public IActionResult GetAll()
        {
            try
            {
                var genres = _genreService.GetAll();
                return Ok(genres);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting genres.", ex);
                return StatusCode(500);
            }
        }
    }
}
