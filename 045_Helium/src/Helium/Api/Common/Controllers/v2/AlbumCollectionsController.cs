/*
 * Exposes album-collection data over HTTP under api/v2/albumcollections. It can list all entries,
 * list the entries for one album, or replace an album's entries from a posted request. Every
 * action passes its body as a delegate to ExecuteAction from ApiV2ControllerBase, and the injected
 * log is handed to that base class.
 */
using Helium.Api.Common.Controllers.v2.Base;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Helium.Api.Common.Controllers.v2;

[Route("api/v2/albumcollections")]
public class AlbumCollectionsController : ApiV2ControllerBase
{
    private readonly IAlbumCollectionService _albumCollectionService;

    public AlbumCollectionsController(IAlbumCollectionService albumCollectionService, IImLog log) : base(log)
    {
        _albumCollectionService = albumCollectionService;
    }

    [HttpGet]
    [Route("")]
    public IActionResult Get()
    {
        return ExecuteAction(() =>
        {
            var result = _albumCollectionService.GetAll();
            return Ok(result);
        });
    }

    /// <summary>
    /// The int constraint means a non-numeric segment such as byalbum/abc does not match this route
    /// at all.
    /// </summary>
    [HttpGet]
    [Route("byalbum/{albumId:int}")]
    public IActionResult GetByAlbum(int albumId)
    {
        return ExecuteAction(() =>
        {
            var result = _albumCollectionService.GetByAlbum(albumId);
            return Ok(result);
        });
    }

    [HttpPost]
    [Route("byalbum")]
    public IActionResult SetByAlbum([FromBody] AlbumCollectionsForAlbumRequest request)
    {
        return ExecuteAction(() =>
        {
            _albumCollectionService.SetByAlbum(request);
            return Ok();
        });
    }
}
