using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Mvc;

namespace Helium.Api.Common.Controllers.v5;

/// <summary>
/// Serves music-reactive VFX shaders.
/// </summary>
[Route("api/v5/vfx")]
public class VfxController(
    IVfxShaderService vfxShaderService,
    IImLog log)
    : Base.ApiV5ControllerBase(log)
{
    /// <summary>
    /// Returns the user's custom shaders.
    /// </summary>
    /// <returns>The list of custom shaders.</returns>
    [HttpGet("shaders")]
    public IActionResult GetShaders()
    {
        // Returns whatever custom shaders the service has; no per-user argument is passed,
        // although the summary says the shaders are the user's.
        return ExecuteAction(() => Ok(vfxShaderService.GetCustomShaders()));
    }
}
