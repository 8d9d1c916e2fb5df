/*
 * Handles sign-in and a session check under api/v2/auth. Login is open to anonymous callers and
 * returns whatever the auth service produces for the posted credentials. Verify carries no
 * [AllowAnonymous] and does nothing but return Ok.
 */
using Helium.Api.Common.Models.Request;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Common.Controllers.v2.Base;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Authorization;

namespace Helium.Api.Common.Controllers.v2;

[Route("api/v2/auth")]
public class AuthController : ApiV2ControllerBase
{
    private readonly IAuthService _authService;

    public AuthController(IAuthService authService, IImLog logger) : base(logger)
    {
        _authService = authService;
    }

    [HttpPost]
    [Route("login")]
    [AllowAnonymous]
    public IActionResult Login([FromBody] AuthRequest authRequest)
    {
        return ExecuteAction(() =>
        {
            var result = _authService.Authenticate(authRequest.Username, authRequest.Password);
            return Ok(result);
        });
    }

    [Route("verify")]
    public IActionResult Verify()
    {
        // The Ok method group itself is passed as the action, so a caller that reaches this point
        // gets an empty 200 response.
        return ExecuteAction(Ok);
    }
}
