/*
 * Answers anonymous requests at the v5 handshake route with an Ok result code and one auth key,
 * building the reply inside the base class's ExecuteAction wrapper.
 */
using System.Linq;
using Helium.Api.Common.Controllers.v5.Base;
using Helium.Api.Logic.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Common.Controllers.v5
{
    public class HandshakeController : ApiV5ControllerBase
    {
        public HandshakeController(IImLog logger) : base(logger)
        {
        }

        [Route("api/v5/handshake")]
        [AllowAnonymous]
        public IActionResult Handshake()
        {
            return ExecuteAction(() =>
            {
                // The key is the first entry of AuthService.AuthKeys, and LINQ First() throws when
                // that collection is empty, so at least one key must exist.
                var handshake = new Handshake
                {
                    Result = HandshakeResultCodes.Ok,
                    AuthKey = AuthService.AuthKeys.First()
                };
                return Ok(handshake);
            });
        }
    }

    public class Handshake
    {
        public HandshakeResultCodes Result { get; set; }
        public string AuthKey { get; set; }
    }
}
