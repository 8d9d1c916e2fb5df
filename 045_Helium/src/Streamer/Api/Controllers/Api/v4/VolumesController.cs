/*
 * Lists storage volumes for the v4 API. One action returns the top-level volumes and the other
 * returns the volumes nested inside a given volume id, both taken straight from the volume
 * service. Failures are logged and turned into a 500 response.
 */
using Helium.Api.Models.Interfaces.Services;
using System;
using Microsoft.AspNetCore.Mvc;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces.StreamerConfiguration;

namespace Streamer.Api.Controllers.Api.v4
{
    public class VolumesController : Base.ApiV4ControllerBase
    {
        private IVolumeService _volumeService;
        private IImLog _log;

        public VolumesController(IVolumeService volumeService, IImLog log, IStreamerConfiguration config) : base(config)
        {
            _volumeService = volumeService;
            _log = log;
            Category = "Volumes";
        }

        #region GET

        /// <summary>
        /// The empty template makes this the controller's base route, api/v4/volumes.
        /// GetRootVolumes takes no arguments.
        /// </summary>
        [Route("")]
        public IActionResult GetRootVolumes(int userId)
        {
            try
            {
                AddToLog($"GetRootVolumes: {userId}");
                var result = _volumeService.GetRootVolumes();
                return Ok(result);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get root volumes.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The numeric {volumeId} segment picks the parent volume, and only the volumes directly
        /// returned by the service for it are sent.
        /// </summary>
        [Route("{volumeId}")]
        public IActionResult GetVolumesInVolume(int volumeId, int userId)
        {
            try
            {
                AddToLog($"GetVolumesInVolume: {volumeId}, {userId}");
                var result = _volumeService.GetVolumesInVolume(volumeId);
                return Ok(result);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get volumes.", e);
                return StatusCode(500);
            }
        }

        #endregion
    }
}
