/*
 * Serves album endpoints under api/v2/albums, plus one POST that marks an album as a favourite.
 * The read endpoints query IAlbumService by id, artist, label, year, genre, artist name or
 * similarity, and return the result as 200 OK. Every action runs its body through
 * ExecuteActionAsync from ApiV2ControllerBase, which receives the injected log. After its service
 * call succeeds, the favourite endpoint also reports a feature-usage event through IExceptionLess.
 */
using System.Threading.Tasks;
using Helium.Api.Common.Controllers.v2.Base;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Helium.Api.Common.Controllers.v2;

[Route("api/v2/albums")]
public class AlbumsController : ApiV2ControllerBase
{
    private readonly IAlbumService _albumService;
    /// <summary>
    /// Used only by SetFavourite to record feature usage.
    /// </summary>
    private readonly IExceptionLess _exceptionLess;

    public AlbumsController(IAlbumService albumService, IExceptionLess exceptionLess, IImLog log) : base(log)
    {
        _albumService = albumService;
        _exceptionLess = exceptionLess;
    }

    /// <summary>
    /// This action, like the other reads here, carries no HTTP method attribute, so routing does
    /// not limit it to GET.
    /// </summary>
    [Route("")]
    public async Task<IActionResult> Get([FromQuery] AlbumFilter albumFilter)
    {
        return await ExecuteActionAsync(async () =>
        {
            var albums = await _albumService.Get(albumFilter);
            return Ok(albums);
        });
    }

    /// <summary>
    /// The {id} segment has no int constraint, unlike the album-collection route, so routing
    /// matches any text and leaves the conversion to int to model binding.
    /// </summary>
    [Route("{id}")]
    public async Task<IActionResult> GetById(int id)
    {
        return await ExecuteActionAsync(async () =>
        {
            var album = await _albumService.GetById(id);
            return Ok(album);
        });
    }

    [Route("artist/{artistId}")]
    public async Task<IActionResult> GetByArtist(int artistId)
    {
        return await ExecuteActionAsync(async () =>
        {
            var albums = await _albumService.GetByArtist(artistId);
            return Ok(albums);
        });
    }

    [Route("bylabel/{labelId}")]
    public async Task<IActionResult> GetByLabel(int labelId)
    {
        return await ExecuteActionAsync(async () =>
        {
            var albums = await _albumService.GetByLabel(labelId);
            return Ok(albums);
        });
    }

    /// <summary>
    /// The year comes from the route. Unlike in Get, albumFilter has no binding attribute, so its
    /// source follows the framework's default for complex parameters.
    /// </summary>
    [Route("byyear/{year}")]
    public async Task<IActionResult> GetByYear(int year, AlbumFilter albumFilter)
    {
        return await ExecuteActionAsync(async () =>
        {
            var albums = await _albumService.GetByYear(year, albumFilter);
            return Ok(albums);
        });
    }

    [Route("appearances/artist/{artistId}")]
    public async Task<IActionResult> GetAppearancesByArtist(int artistId)
    {
        return await ExecuteActionAsync(async () =>
        {
            var albums = await _albumService.GetAppearancesByArtist(artistId);
            return Ok(albums);
        });
    }

    [Route("bygenre/{genreId}")]
    public async Task<IActionResult> GetByGenre(int genreId, AlbumFilter albumFilter)
    {
        return await ExecuteActionAsync(async () =>
        {
            var albums = await _albumService.GetByGenre(genreId, albumFilter);
            return Ok(albums);
        });
    }

    /// <summary>
    /// The artist name is read from the query string, as in albumartist?artistName=X, not from the
    /// path.
    /// </summary>
    [Route("albumartist")]
    public async Task<IActionResult> GetByAlbumArtist([FromQuery] string artistName)
    {
        return await ExecuteActionAsync(async () =>
        {
            var albums = await _albumService.GetReleasesByArtistName(artistName);
            return Ok(albums);
        });
    }

    [Route("similar/{albumId}")]
    public async Task<IActionResult> GetSimilar(int albumId, AlbumFilter albumFilter)
    {
        return await ExecuteActionAsync(async () =>
        {
            var similarAlbums = await _albumService.GetSimilar(albumId, albumFilter);
            return Ok(similarAlbums);
        });
    }

    [Route("setfavourite")]
    [HttpPost]
    public async Task<IActionResult> SetFavourite([FromBody] FavouriteRequest favouriteRequest)
    {
        return await ExecuteActionAsync(async () =>
        {
            // Feature usage is recorded only after SetFavourite completes without throwing,
            // because the await comes first.
            await _albumService.SetFavourite(favouriteRequest.Id, favouriteRequest.IsFavourite);
            _exceptionLess.CreateFeatureUsage("Set album favourite", ["Album", "Favourite"]);
            // Returns 202 Accepted with no body, rather than the 200 OK used by the read
            // endpoints.
            return Accepted();
        });
    }
}
