/*
 * Serves album, artist and label images as JPEG responses. Each action asks the image service for
 * the path of a cached file at a given size, opens that file and streams it back. The fixed-size
 * routes use DEFAULT_IMAGE_SIZE, while the sized album and artist routes pass the requested width.
 * Every action follows the same pattern: any failure from the service or from opening the file is
 * caught, logged with the id, and answered with status 500.
 */
using System;
using System.IO;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Models.Interfaces.Services;
using Streamer.Models.Types;

namespace Streamer.Api.Controllers.Api.v4
{
    public class ImagesController : ApiV4ControllerBase
    {
        #region Constructor

        public ImagesController(IImageService imageService, ILog log)
        {
            _imageService = imageService;
            _log = log;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Size handed to the image service by the routes that take no width, so album/5 asks for
        /// the same size as a sized request with width 400.
        /// </summary>
        private const int DEFAULT_IMAGE_SIZE = 400;
        private readonly IImageService _imageService;
        private readonly ILog _log;

        #endregion

        #region Methods

        [Route("album/{id}")]
        public IActionResult Album(int id)
        {
            try
            {
                var path = _imageService.EnsureCachedImage(id, ImageType.Album, DEFAULT_IMAGE_SIZE);
                // Fully qualified because inside a controller the bare name File resolves to the
                // inherited result helper used on the next line. OpenRead throws if the path does
                // not exist, which lands in the catch below.
                var stream = System.IO.File.OpenRead(path);
                // The content type is always reported as image/jpeg, whatever the cached file
                // holds.
                return File(stream, "image/jpeg");
            }
            catch (Exception exception)
            {
                _log.Error($"Unable to load album image with id: {id}.", exception);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Unlike album/{id}, this route allows anonymous callers; the width segment becomes the
        /// size requested from the image service.
        /// </summary>
        [AllowAnonymous, Route("album/{id}/{width}/{height}")]
        public IActionResult AlbumWithSize(int id, int width, int height)
        {
            try
            {
                var path = _imageService.EnsureCachedImage(id, ImageType.Album, width);
                var stream = System.IO.File.OpenRead(path);
                return File(stream, "image/jpeg");
            }
            catch (Exception exception)
            {
                _log.Error($"Unable to load album image with id: {id}.", exception);
                return StatusCode(500);
            }
        }

        [Route("artist/{id}")]
        public IActionResult Artist(int id)
        {
            try
            {
                var path = _imageService.EnsureCachedImage(id, ImageType.Artist, DEFAULT_IMAGE_SIZE);
                var stream = System.IO.File.OpenRead(path);
                return File(stream, "image/jpeg");
            }
            catch (Exception exception)
            {
                _log.Error($"Unable to load artist image with id: {id}.", exception);
                return StatusCode(500);
            }
        }

        [AllowAnonymous, Route("artist/{id}/{width}/{height}")]
        public IActionResult ArtistWithSize(int id, int width, int height)
        {
            try
            {
                var path = _imageService.EnsureCachedImage(id, ImageType.Artist, width);
                var stream = System.IO.File.OpenRead(path);
                return File(stream, "image/jpeg");
            }
            catch (Exception exception)
            {
                _log.Error($"Unable to load artist image with id: {id}.", exception);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Labels have only this fixed-size route; this controller defines no sized variant for
        /// them.
        /// </summary>
        [Route("label/{id}")]
        public IActionResult Label(int id)
        {
            try
            {
                var path = _imageService.EnsureCachedImage(id, ImageType.Label, DEFAULT_IMAGE_SIZE);
                var stream = System.IO.File.OpenRead(path);
                return File(stream, "image/jpeg");
            }
            catch (Exception exception)
            {
                _log.Error($"Unable to load label image with id: {id}.", exception);
                return StatusCode(500);
            }
        }

        #endregion
    }
}
