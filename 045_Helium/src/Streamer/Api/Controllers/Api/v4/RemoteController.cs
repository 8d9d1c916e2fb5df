/*
 * Lets an HTTP call trigger playback on connected player clients. The play action sends Play
 * through the PlayerHub context to every client and returns 200 once the send has been awaited.
 */
using System;
using System.Threading.Tasks;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Api.Hubs;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Dal.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;

namespace Streamer.Api.Controllers.Api.v4
{
    public class RemoteController : ApiV4ControllerBase
    {
        private readonly IHubContext<PlayerHub, IRemoteHub> _hubContext;
        
        public RemoteController(IHubContext<PlayerHub, IRemoteHub> hubContext, IStreamerConfiguration config): base(config)
        {
            _hubContext = hubContext;
            Category = "Remote";
        }

        [Route("player/play")]
        [AllowAnonymous]
        public async Task<IActionResult> Play()
        {
            AddToLog("Play");
            
            // Clients.All reaches every connection to the hub, not just one tied to the caller,
            // and the action is anonymous, so no user is checked first.
            await _hubContext.Clients.All.Play();
            return Ok();
        }
    }
}
