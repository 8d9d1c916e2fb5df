/*
 * Lets an HTTP call drive connected players. The Play action broadcasts a Play message through the
 * PlayerHub context to every connected client and answers 200 once the send has completed.
 */
using System.Threading.Tasks;
using Helium.Dal.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Api.Hubs;

namespace Streamer.Api.Controllers.Api.v4
{
    public class RemoteController : ApiV4ControllerBase
    {
        #region Constructor

        public RemoteController(IHubContext<PlayerHub, IRemoteHub> hubContext)
        {
            _hubContext = hubContext;
        }

        #endregion

        #region Fields

        private readonly IHubContext<PlayerHub, IRemoteHub> _hubContext;

        #endregion

        #region Methods

        /// <summary>
        /// Allows anonymous callers and has no try/catch, so a failure in the broadcast propagates
        /// out of the action.
        /// </summary>
        [Route("player/play"), AllowAnonymous]
        public async Task<IActionResult> Play()
        {
            await _hubContext.Clients.All.Play();
            return Ok();
        }

        #endregion
    }
}
