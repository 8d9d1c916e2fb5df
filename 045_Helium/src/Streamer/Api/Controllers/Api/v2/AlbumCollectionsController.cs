/*
 * Serves every album collection over the v2 API. The single action fetches all collections from
 * the injected service and returns them with a 200 response. Any exception is logged and answered
 * with a bare 500 that has no body.
 */
using System;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Services;
using Streamer.Api.Controllers.Api.v2.Base;
using Microsoft.AspNetCore.Mvc;
using Helium.Abstractions.Interfaces;

namespace Streamer.Api.Controllers.Api.v2
{
    public class AlbumCollectionsController : ApiV2ControllerBase
    {
        private readonly IAlbumCollectionService _albumCollectionService;
        private readonly IImLog _log;

        public AlbumCollectionsController(
            IAlbumCollectionService albumCollectionService,
            IImLog log)
        {
            _albumCollectionService = albumCollectionService;
            _log = log;
        }

        /// <summary>
        /// The empty template adds nothing, so the action answers at whatever route the base class
        /// gives the controller.
        /// </summary>
        [Route("")]
        public IActionResult Get()
        {
            try
            {
                var albumCollections = _albumCollectionService.GetAll();
                return Ok(albumCollections);
            }
            catch (Exception e)
            {
                _log.Error("Could not load album collections.", e);
                return StatusCode(500);
            }
        }
    }
}
