/*
 * Returns the list of years from the years service at api/v4/years. It traces the call when
 * extended logging is on and turns any exception into a logged 500.
 */
using Helium.Api.Models.Interfaces.Services;

using System;
using Microsoft.AspNetCore.Mvc;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces.StreamerConfiguration;

namespace Streamer.Api.Controllers.Api.v4
{
    public class YearsController : Base.ApiV4ControllerBase
    {
        private readonly IYearsService _yearsService;
        private readonly IImLog _logger;

        public YearsController(IYearsService yearsService, IImLog logger, IStreamerConfiguration config) : base(config)
        {
            _yearsService = yearsService;
            _logger = logger;
            Category = "Years";
        }

        #region GET

        /// <summary>
        /// The empty template serves the controller base route. The years come back exactly as
        /// GetYears returns them.
        /// </summary>
        [Route("")]
        public IActionResult Get()
        {
            try
            {
                AddToLog("Get");
                var years = _yearsService.GetYears();
                return Ok(years);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting smart years.", ex);
                return StatusCode(500);
            }
        }

        #endregion
    }
}
