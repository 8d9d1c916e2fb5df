/*
 * Handles login by checking a username and password through the auth service, loading the user's
 * permissions, and returning the user details, permissions and token in one response. A second
 * endpoint returns an empty 200.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v2.Base;
using Helium.Api.Common.Infrastructure;
using Helium.Api.Common.Models.Request;
using Helium.Api.Common.Models.Response;
using Helium.Api.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v2
{
    public class AuthController : ApiV2ControllerBase
    {
        readonly IAuthService _authService;
        readonly IUserService _userService;

        public AuthController(IAuthService authService, IUserService userService)
        {
            _authService = authService;
            _userService = userService;
        }

        /// <summary>
        /// AllowAnonymous lets this POST run without prior authentication; the credentials come
        /// from the JSON body.
        /// </summary>
        [HttpPost]
        [Route("login")]
        [AllowAnonymous]
        public IActionResult Login([FromBody] AuthRequest authRequest)
        {
            // The service throws for bad credentials; that case is the null user below.
            AuthResponse authResult = null;
            try { authResult = _authService.Authenticate(authRequest.Username, authRequest.Password); }
            catch (UnauthorizedAccessException) { }
            var user = authResult?.User;

            if (user == null)
            {
                // Both a thrown UnauthorizedAccessException and a result without a user end here
                // as a ForbidResult, with no body.
                return Forbid();
            }

            var permissions = _userService.GetUserPermissions(user.Id);

            var token = authResult.Token;

            // A new response is built instead of returning authResult, so the permissions from the
            // user service are added and only the listed user fields are sent.
            var authResponse = new AuthResponse
            {
                User = new AuthUserResponse
                {
                    Id = user.Id,
                    Username = user.Username,
                    DisplayName = user.DisplayName,
                    Permissions = permissions
                },
                Token = token
            };

            return Ok(authResponse);
        }

        /// <summary>
        /// Carries no AllowAnonymous, so any authorization applied to this controller runs before
        /// the empty 200 is returned.
        /// </summary>
        [Route("verify")]
        public IActionResult Verify()
        {
            return Ok();
        }
    }
}
