/*
 * Exposes HTTP endpoints under api/v5/cdripdownload that pass search, release lookup, cover art
 * and thumbnail requests to an injected ICdRipDownloadService. Each action runs its service call
 * inside the base class's ExecuteActionAsync and turns the result into a response: 200 with data,
 * a file, or 404 when the service returns nothing.
 */
using System.Threading;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Api.Common.Controllers.v5.Base;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Mvc;

namespace Helium.Api.Common.Controllers.v5;

[Route("api/v5/cdripdownload")]
public class CdRipDownloadController : ApiV5ControllerBase
{
    #region Member Variables

    private readonly ICdRipDownloadService _cdRipDownloadService;

    #endregion Member Variables

    #region Constructors

    /// <summary>
    /// Public constructor for DI injection
    /// </summary>
    public CdRipDownloadController(ICdRipDownloadService cdRipDownloadService, IImLog logger) : base(logger)
    {
        _cdRipDownloadService = cdRipDownloadService;
    }

    #endregion Constructors

    #region Action Methods

    [Route("search")]
    [HttpPost]
    public async Task<IActionResult> Search([FromBody] CdRipSearchRequest request, CancellationToken cancellationToken)
    {
        // The null body check runs before ExecuteActionAsync, so a request without a body gets a
        // 400 and the service is never called.
        if (request == null)
            return this.BadRequest("A search request is required.");

        return await this.ExecuteActionAsync(async () =>
        {
            var results = await _cdRipDownloadService.SearchAsync(request, cancellationToken);
            return this.Ok(results);
        });
    }

    [Route("releases/{source}/{releaseId}")]
    [HttpGet]
    public async Task<IActionResult> GetRelease([FromRoute] string source, [FromRoute] string releaseId, CancellationToken cancellationToken)
    {
        return await this.ExecuteActionAsync(async () =>
        {
            var result = await _cdRipDownloadService.GetReleaseAsync(source, releaseId, cancellationToken);

            // The service signals an unknown source and release pair by returning null, which
            // becomes a 404.
            if (result != null)
                return this.Ok(result);

            return this.NotFound();
        });
    }

    /// <summary>
    /// Unlike GetRelease, source and releaseId come from the query string here, and there is no
    /// null check on either value before the service call.
    /// </summary>
    [Route("coverart")]
    [HttpGet]
    public async Task<IActionResult> GetCoverArt([FromQuery] string source, [FromQuery] string releaseId, CancellationToken cancellationToken)
    {
        return await this.ExecuteActionAsync(async () =>
        {
            var result = await _cdRipDownloadService.GetCoverArtAsync(source, releaseId, cancellationToken);

            // A null result and a result with null Content both yield 404. Otherwise the content
            // is returned as a file with the content type the service supplied.
            if (result?.Content != null)
                return this.File(result.Content, result.ContentType);

            return this.NotFound();
        });
    }

    [Route("thumbnail")]
    [HttpGet]
    public async Task<IActionResult> GetThumbnail([FromQuery] string source, [FromQuery] string releaseId, CancellationToken cancellationToken)
    {
        return await this.ExecuteActionAsync(async () =>
        {
            var result = await _cdRipDownloadService.GetThumbnailAsync(source, releaseId, cancellationToken);

            // Same mapping as cover art: a missing result or missing content gives 404.
            if (result?.Content != null)
                return this.File(result.Content, result.ContentType);

            return this.NotFound();
        });
    }

    #endregion Action Methods
}
