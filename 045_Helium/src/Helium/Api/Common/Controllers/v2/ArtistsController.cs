/*
 * Serves artist queries and the favourite toggle under api/v2/artists. Each action passes its
 * filter, name or id to the artist service and returns the result as Ok or Accepted, inside the
 * base class's ExecuteAction or ExecuteActionAsync wrapper. Only the favourite toggle changes
 * anything, and only it records feature usage.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Common.Controllers.v2.Base;

namespace Helium.Api.Common.Controllers.v2;

[Route("api/v2/artists")]
public class ArtistsController : ApiV2ControllerBase
{
    private readonly IArtistService _artistService;
    /// <summary>
    /// Used only by SetFavourite, to record that the favourite feature was used.
    /// </summary>
    private readonly IExceptionLess _exceptionLess;

    public ArtistsController(IArtistService artistService, IImLog logger, IExceptionLess exceptionLess)
        : base(logger)
    {
        _artistService = artistService;
        _exceptionLess = exceptionLess;
    }

    [Route("")]
    public async Task<IActionResult> Get(ArtistFilter artistFilter)
    {
        return await ExecuteActionAsync(async () =>
        {
            var result = await _artistService.GetAll(artistFilter);
            return Ok(result);
        });
    }


    [Route("byname")]
    public IActionResult GetByName(string artistName)
    {
        return ExecuteAction(() =>
        {
            var result = _artistService.Get(artistName);
            return Ok(result);
        });
    }

    [Route("relations")]
    public async Task<IActionResult> GetRelations(ArtistRelationFilter artistRelationFilter)
    {
        return await ExecuteActionAsync(async () =>
        {
            var result = await _artistService.GetByRelation(artistRelationFilter);
            return Ok(result);
        });
    }

    [Route("bygenre/{genreId}")]
    public async Task<IActionResult> GetByGenre(int genreId, ArtistFilter artistFilter)
    {
        return await ExecuteActionAsync(async () =>
        {
            var result = await _artistService.GetByGenre(genreId, artistFilter);
            return Ok(result);
        });
    }

    [HttpPost]
    [Route("setfavourite")]
    public IActionResult SetFavourite([FromBody] FavouriteRequest favouriteRequest)
    {
        return ExecuteAction(() =>
        {
            _artistService.SetFavourite(favouriteRequest.Id, favouriteRequest.IsFavourite);
            // Usage is recorded only after SetFavourite returns, so an update that throws is never
            // counted.
            _exceptionLess.CreateFeatureUsage("Set artist favourite", new string[] { "Artist", "Favourite" });

            return Accepted();
        });
    }


}
