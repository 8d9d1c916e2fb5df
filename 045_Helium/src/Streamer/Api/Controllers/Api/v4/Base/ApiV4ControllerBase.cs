/*
 * Base class for the v4 controllers. It sets the api/v4/[controller] route prefix and keeps the
 * streamer configuration. It writes console trace lines tagged with the subclass's Category, but
 * only when extended logging is enabled.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Interfaces.StreamerConfiguration;

namespace Streamer.Api.Controllers.Api.v4.Base
{
    [Route("api/v4/[controller]")]
    public class ApiV4ControllerBase : Controller
    {
        private IStreamerConfiguration _config { get; set; }

        protected string Category { get; set; }

        public ApiV4ControllerBase(IStreamerConfiguration config)
        {
            _config = config;
        }

        /// <summary>
        /// Nothing is written unless ExtendedLogging is on, so callers may trace freely. For
        /// example, Category "Tracks" and message "Get" print [S5][Tracks]:Get.
        /// </summary>
        protected void AddToLog(string message)
        {
            if (_config.ExtendedLogging)
            {
                Console.WriteLine($"[S5][{Category}]:{message}");
            }
        }
    }
}
