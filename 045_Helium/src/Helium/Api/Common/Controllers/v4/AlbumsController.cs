/*
 * Serves read and favourite-toggle endpoints for albums, under api/v4/albums plus a few absolute
 * paths. Every action runs the same way: it hands route or query values to IAlbumService, wraps
 * the awaited result in Ok, and runs that lambda through ExecuteActionAsync from
 * ApiV4ControllerBase. The label-name action is the only one that also uses ILabelService, to turn
 * a name into an id first. No action has a verb attribute, so each template matches any HTTP
 * method.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Api.Common.Controllers.v4.Base;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Models.ViewModels;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Web;
using Microsoft.AspNetCore.Http;


namespace Helium.Api.Common.Controllers.v4
{
    /// <summary>
    /// Templates starting with "/" replace this prefix instead of extending it, so
    /// "/api/v4/year/albums/{year}" is served as written.
    /// </summary>
    [Route("api/v4/albums")]
    public class AlbumsController : ApiV4ControllerBase
    {
        private readonly ILabelService _labelService;
        private readonly IAlbumService _albumService;

        /// <summary>
        /// The log and configuration only go to the base class; this class keeps just the two
        /// services.
        /// </summary>
        public AlbumsController(IAlbumService albumService, IImLog log, ILabelService labelService, IApiConfiguration config) : base(config, log)
        {
            _albumService = albumService;
            _labelService = labelService;
        }

        [Route("")]
        public async Task<IActionResult> Get(AlbumFilter albumFilter)
        {
            // The lambda holds the action's work, and its IActionResult is returned through the
            // base helper.
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.Get(albumFilter);
                return Ok(model);
            });
        }

        [Route("{id}")]
        public async Task<IActionResult> GetById([FromRoute] int id)
        {
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.GetById(id);
                return Ok(model);
            });
        }

        /// <summary>
        /// Both templates reach the same action, and "bylabel/" and "label/" differ only in
        /// spelling.
        /// </summary>
        [Route("bylabel/{labelId}")]
        [Route("label/{labelId}")]
        public async Task<IActionResult> GetByLabel([FromRoute]int labelId)
        {
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.GetByLabel(labelId);
                return Ok(model);
            });
        }

        /// <summary>
        /// This overload is told apart from the numeric one by its template: "label/name/{label}"
        /// has one more segment than "label/{labelId}".
        /// </summary>
        [Route("/api/v4/label/albums/{label}")]
        [Route("label/name/{label}")]
        public async Task<IActionResult> GetByLabel([FromRoute] string label)
        {
            return await ExecuteActionAsync(async () =>
            {
                // Routing has already decoded the segment once, so this decodes it a second time.
                // For example, "Rock%2520Pop" arrives as "Rock%20Pop" and becomes "Rock Pop", and
                // a '+' also becomes a space.
                var model = HttpUtility.UrlDecode(label);
                // The lookup is synchronous, and the id it returns feeds the same service call as
                // the numeric overload.
                var labelId = _labelService.GetLabelIdByName(model);
                var result = await _albumService.GetByLabel(labelId);
                return Ok(result);
            });
        }

        /// <summary>
        /// Three templates, one of them absolute, all bind the same artistId segment.
        /// </summary>
        [Route("/api/v4/artist/albums/{artistId}")]
        [Route("byartist/{artistId}")]
        [Route("artist/{artistId}")]
        public async Task<IActionResult> GetByArtist([FromRoute] int artistId)
        {
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.GetByArtist(artistId);
                return Ok(model);
            });
        }

        [Route("appearances/byartist/{artistId}")]
        [Route("appearances/artist/{artistId}")]
        public async Task<IActionResult> GetAppearancesByArtist([FromRoute] int artistId)
        {
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.GetAppearancesByArtist(artistId);
                return Ok(model);
            });
        }

        /// <summary>
        /// The genre comes from the path and the filter is filled from the query string.
        /// </summary>
        [Route("bygenre/{genreId}")]
        [Route("genre/{genreId}")]
        public async Task<IActionResult> GetByGenre([FromRoute] int genreId, [FromQuery]AlbumFilter albumFilter)
        {
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.GetByGenre(genreId, albumFilter);
                return Ok(model);
            });
        }

        [Route("/api/v4/year/albums/{year}")]
        [Route("byyear/{year}")]
        [Route("year/{year}")]
        public async Task<IActionResult> GetByYear([FromRoute] int year, [FromQuery]AlbumFilter albumFilter)
        {
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.GetByYear(year, albumFilter);
                return Ok(model);
            });
        }
        /// <summary>
        /// The letter is passed through exactly as routed, with no length or case check here.
        /// </summary>
        [Route("letter/{letter}")]
        public async Task<IActionResult> GetByLetter([FromRoute] string letter)
        {
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.GetByLetter(letter);
                return Ok(model);
            });
        }

        [Route("/api/v4/collections/albums/{collectionId}")]
        [Route("collection/{collectionId}")]
        public async Task<IActionResult> GetByCollection(int collectionId)
        {
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.GetByCollection(collectionId);
                return Ok(model);
            });
        }

        /// <summary>
        /// The date stays a raw string, so any parsing or validation is up to the service.
        /// </summary>
        [Route("added/{date}")]
        public async Task<IActionResult> GetByAddedDate([FromRoute] string date)
        {
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.GetAlbumsByAddedDate(date);
                return Ok(model);
            });
        }

        [Route("search/{expr}")]
        public async Task<IActionResult> GetBySearch([FromRoute] string expr)
        {
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.GetBySearch(expr);
                return Ok(model);
            });
        }

        [Route("favourites")]
        public async Task<IActionResult> GetByFavourite()
        {
            return await ExecuteActionAsync(async () =>
            {
                var model = await _albumService.GetByFavourite();
                return Ok(model);
            });
        }

        /// <summary>
        /// This changes stored state even though it can be reached with a GET. It returns an empty
        /// 200 after the await completes.
        /// </summary>
        [Route("setfavourite/{albumId}")]
        public async Task<IActionResult> GetSetFavourite([FromRoute]int albumId)
        {
            return await ExecuteActionAsync(async () =>
            {
                await _albumService.SetFavourite(albumId, true);
                return Ok();
            });
        }

        [Route("unsetfavourite/{albumId}")]
        public async Task<IActionResult> GetUnsetFavourite([FromRoute]int albumId)
        {
            return await ExecuteActionAsync(async () =>
            {
                // It uses the same service call as setfavourite, with false instead of true.
                await _albumService.SetFavourite(albumId, false);
                return Ok();
            });
        }
    }
}
