/*
 * Loads, replaces or clears the play queue under api/v2/playqueue by handing each action to the
 * playlist service. Load is open to anonymous callers, while the two POST actions that change the
 * queue carry no [AllowAnonymous].
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Common.Controllers.v2.Base;

namespace Helium.Api.Common.Controllers.v2;

[Route("api/v2/playqueue")]
public class PlayQueueController : ApiV2ControllerBase
{
    private readonly IPlaylistService _playlistService;
    private readonly IImLog _logger;

    public PlayQueueController(IPlaylistService playlistService, IImLog logger) : base(logger)
    {
        _playlistService = playlistService;
        _logger = logger;
    }

    [Route("load")]
    [AllowAnonymous]
    public IActionResult Load()
    {
        return ExecuteAction(() =>
        {
            var result = _playlistService.GetPlayQueue();
            return Ok(result);
        });
    }

    [Route("update")]
    [HttpPost]
    public IActionResult Update([FromBody] List<PlayQueueEntry> entries)
    {
        return ExecuteAction(() =>
        {
            _playlistService.UpdatePlayQueue(entries);
            return Ok();
        });
    }

    [Route("clear")]
    [HttpPost]
    public IActionResult Clear()
    {
        // Returns an empty Ok only after the service call completes without throwing.
        return ExecuteAction(() =>
        {
            _playlistService.ClearPlayQueue();
            return Ok();
        });
    }
}
