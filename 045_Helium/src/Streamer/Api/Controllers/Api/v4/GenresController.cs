/*
 * Exposes the genre list under two routes that return the same data from the genre service. The
 * default route first calls the premium validator, and its exception lands in the same catch, so a
 * non-premium installation gets a 500 like any other failure. The absolute /api/v4/genres/all
 * route skips that check.
 */
using System;
using Streamer.Api.Controllers.Api.v4.Base;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Streamer.Api.Controllers.Api.v4
{
    public class GenresController : ApiV4ControllerBase
    {
        private readonly IGenreService _genreService;
        private readonly IPremiumVersionValidator _premiumVersionValidator;
        private readonly IImLog _logger;

        public GenresController(IGenreService genreService, IPremiumVersionValidator premiumVersionValidator, IImLog logger, IStreamerConfiguration config) : base(config)
        {
            _genreService = genreService;
            _premiumVersionValidator = premiumVersionValidator;
            _logger = logger;
            Category = "Genres";
        }
        
        [Route("")]
        public IActionResult Get()
        {
            try
            {
                AddToLog("Get");
                
                // Runs before the lookup, so no genres are loaded when the check throws.
                _premiumVersionValidator.ThrowIfNotPremium();
                
                var genres = _genreService.GetAll();
                return Ok(genres);
            }
            catch (Exception e)
            {
                _logger.Error("Error while getting genres.", e);
                return StatusCode(500);    
            }
        }

        /// <summary>
        /// The leading slash makes this route absolute, so any controller-level route prefix is not
        /// applied to it.
        /// </summary>
        [Route("/api/v4/genres/all")]
        public IActionResult GetAll()
        {
            try
            {
                AddToLog("GetAll");
                
                var genres = _genreService.GetAll();
                return Ok(genres);
            }
            catch (Exception e)
            {
                _logger.Error("Error while getting genres.", e);
                return StatusCode(500);    
            }
        }
    }
}
