/*
 * Serves cached artist, album and label images on anonymous routes. Each action asks the image
 * service for a cached copy of the requested id at one fixed size and returns it as a JPEG file
 * response. Failures are logged with the image kind and id and answered with a bare 500.
 */
using System;
using System.IO;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;

namespace Streamer.Api.Controllers.Api.v2
{
    /// <summary>
    /// The [controller] token becomes the class name without its Controller suffix, giving
    /// images/artist/{id}, images/album/{id} and images/label/{id}. AllowAnonymous lets these URLs
    /// load without authentication.
    /// </summary>
    [Route("[controller]")]
    [AllowAnonymous]
    public class ImagesController : Controller
    {
        /// <summary>
        /// One size for all three image kinds; changing it changes what EnsureCachedImage is asked
        /// for on every request.
        /// </summary>
        private const int DEFAULT_IMAGE_SIZE = 400;

        private readonly IImageService _imageService;
        private readonly IImLog _log;

        public ImagesController(IImageService imageService, IImLog log)
        {
            _imageService = imageService;
            _log = log;
        }

        [Route("artist/{id}")]
        public async Task<IActionResult> Artist(int id)
        {
            try
            {
                // EnsureCachedImage returns the cached file opened for reading; the stream is handed
                // to FileStreamResult, which disposes it after writing.
                var file = await _imageService.EnsureCachedImage(id, ImageType.Artist, DEFAULT_IMAGE_SIZE);

                // The content type is always image/jpeg, whatever the cached file holds.
                return File(file, "image/jpeg");
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to load artist image with id: {id}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("album/{id}")]
        public async Task<IActionResult> Album(int id)
        {
            try
            {
                var file = await _imageService.EnsureCachedImage(id, ImageType.Album, DEFAULT_IMAGE_SIZE);

                return File(file, "image/jpeg");
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to load album image with id: {id}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("label/{id}")]
        public async Task<IActionResult> Label(int id)
        {
            try
            {
                var file = await _imageService.EnsureCachedImage(id, ImageType.Label, DEFAULT_IMAGE_SIZE);

                return File(file, "image/jpeg");
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to load label image with id: {id}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }
    }
}
