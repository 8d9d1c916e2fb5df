/*
 * Returns cached artist, album and label images on a route outside the api/v2 prefix. The
 * class-level [AllowAnonymous] lets every action skip authorization. Each action asks the image
 * service to ensure a cached copy exists for the id and image type at one fixed size, then sends
 * the result back as a file.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Common.Controllers.v2.Base;

namespace Helium.Api.Common.Controllers.v2;

[Route("images")]
[AllowAnonymous]
public class ImagesController : ApiV2ControllerBase
{
    private readonly IImageService _imageService;
    /// <summary>
    /// Every image is requested at this one size, and no action lets the caller choose another.
    /// </summary>
    private const int DEFAULT_IMAGE_SIZE = 400;

    public ImagesController(IImageService imageService, IImLog log) : base(log)
    {
        _imageService = imageService;
    }

    [Route("artist/{id}")]
    public async Task<IActionResult> Artist(int id)
    {
        return await ExecuteActionAsync(async () =>
        {
            var result = await _imageService.EnsureCachedImage(id, ImageType.Artist, DEFAULT_IMAGE_SIZE);
            // The content type is always image/jpeg, whichever image type was requested.
            return File(result, "image/jpeg");
        });
    }

    [Route("album/{id}")]
    public async Task<IActionResult> Album(int id)
    {
        return await ExecuteActionAsync(async () =>
        {
            var result = await _imageService.EnsureCachedImage(id, ImageType.Album, DEFAULT_IMAGE_SIZE);
            return File(result, "image/jpeg");
        });
    }

    [Route("label/{id}")]
    public async Task<IActionResult> Label(int id)
    {
        return await ExecuteActionAsync(async () =>
        {
            var result = await _imageService.EnsureCachedImage(id, ImageType.Label, DEFAULT_IMAGE_SIZE);
            return File(result, "image/jpeg");
        });
    }
}
