/*
 * Exposes two lookup lists from the album service at the api/v2 root, release types and release
 * years. Each list is fetched asynchronously and returned as Ok.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Common.Controllers.v2.Base;

namespace Helium.Api.Common.Controllers.v2;

[Route("api/v2")]
public class GeneralController : ApiV2ControllerBase
{
    private readonly IAlbumService _albumService;

    public GeneralController(IAlbumService albumService, IImLog log)
        : base(log)
    {
        _albumService = albumService;
    }

    /// <summary>
    /// Neither action takes input, and with no HTTP method attribute each one matches any verb on
    /// its route.
    /// </summary>
    [Route("releasetypes")]
    public async Task<IActionResult> ReleaseTypes()
    {
        return await ExecuteActionAsync(async () =>
        {
            var result = await _albumService.GetReleaseTypes();
            return Ok(result);
        });
    }

    [Route("releaseyears")]
    public async Task<IActionResult> ReleaseYears()
    {
        return await ExecuteActionAsync(async () =>
        {
            var result = await _albumService.GetReleaseYears();
            return Ok(result);
        });
    }
}
