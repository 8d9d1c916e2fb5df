/*
 * Serves JPEG images for albums, artists and labels by id. Every action asks the image service to
 * ensure a cached image of a given size, then returns whatever it gets with an image/jpeg content
 * type. The plain routes use the fixed default size. The sized album and artist routes take the
 * size from the URL and carry AllowAnonymous. Failures are logged with the id and turned into a
 * bare 500.
 */
using System;
using System.IO;
using Streamer.Api.Controllers.Api.v4.Base;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Models.Types;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Streamer.Api.Controllers.Api.v4
{
    public class ImagesController : ApiV4ControllerBase
    {
        /// <summary>
        /// Size used by the routes without explicit dimensions; for example, /album/7 requests
        /// album image 7 at size 400.
        /// </summary>
        private const int DEFAULT_IMAGE_SIZE = 400;
        
        private readonly IImageService _imageService;
        private readonly IImLog _log;
        
        public ImagesController(IImageService imageService, IImLog log, IStreamerConfiguration config) : base(config)
        {
            _imageService = imageService;
            _log = log;
            Category = "Images";
        }
        
        [Route("album/{id}")]
        public async Task<IActionResult> Album(int id)
        {
            try
            {
                AddToLog($"Album: {id}");
                
                // Awaited inside the try block, so a failed load or cache step is caught here and
                // logged instead of escaping the action.
                var img = await _imageService.EnsureCachedImage(id, ImageType.Album, DEFAULT_IMAGE_SIZE);

                // The content type is always image/jpeg, whatever bytes the service returns.
                return File(img, "image/jpeg");
            }
            catch (Exception e)
            {
                _log.Error($"Unable to load album image with id: {id}.", e);
                return StatusCode(500);
            }
        }
        
        /// <summary>
        /// Carries AllowAnonymous, which the plain album and artist routes do not.
        /// </summary>
        [AllowAnonymous]
        [Route("album/{id}/{width}/{height}")]
        public async Task<IActionResult> AlbumWithSize(int id, int width, int height)
        {
            try
            {

                AddToLog($"AlbumWithSize: {id},{width},{height}");
                
                // Only width is passed as the size; for /album/7/300/200, the service is asked for
                // album image 7 at 300.
                var img = await _imageService.EnsureCachedImage(id, ImageType.Album, width);

                return File(img, "image/jpeg");
            }
            catch (Exception e)
            {
                _log.Error($"Unable to load album image with id: {id}.", e);
                return StatusCode(500);
            }
        }

        [Route("artist/{id}")]
        public async Task<IActionResult> Artist(int id)
        {
            try
            {
                AddToLog($"Artist: {id}");
                
                var img = await _imageService.EnsureCachedImage(id, ImageType.Artist, DEFAULT_IMAGE_SIZE);

                return File(img, "image/jpeg");
            }
            catch (Exception e)
            {
                _log.Error($"Unable to load artist image with id: {id}.", e);
                return StatusCode(500);
            }
        }
        
        [AllowAnonymous]
        [Route("artist/{id}/{width}/{height}")]
        public async Task<IActionResult> ArtistWithSize(int id, int width, int height)
        {
            try
            {
                AddToLog($"ArtistWithSize: {id},{width},{height}");
                
                // As with albums, width alone becomes the requested size; for /artist/4/250/250,
                // that is 250.
                var img = await _imageService.EnsureCachedImage(id, ImageType.Artist, width);

                return File(img, "image/jpeg");
            }
            catch (Exception e)
            {
                _log.Error($"Unable to load artist image with id: {id}.", e);
                return StatusCode(500);
            }
        }

        [Route("label/{id}")]
        public async Task<IActionResult> Label(int id)
        {
            try
            {
                AddToLog($"Label: {id}");
                
                // Labels have only this default-size route, so a label image is always requested
                // at 400.
                var img = await _imageService.EnsureCachedImage(id, ImageType.Label, DEFAULT_IMAGE_SIZE);

                return File(img, "image/jpeg");
            }
            catch (Exception e)
            {
                _log.Error($"Unable to load label image with id: {id}.", e);
                return StatusCode(500);
            }
        }
    }
}
