/*
 * Issues tokens. Login takes credentials from the JSON body, authenticates them, and on success
 * returns the user's id, names and permissions together with a token from the TokenAuthentication
 * singleton. Verify returns an empty 200 when a request reaches it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Api.Infrastructure;
using Streamer.Api.Models.Request;
using Streamer.Api.Models.Response;
using Streamer.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v4
{
    public class AuthController : ApiV4ControllerBase
    {
        private readonly IAuthService _authService;
        private readonly IUserService _userService;

        public AuthController(IAuthService authService,
            IUserService userService)
        {
            _authService = authService;
            _userService = userService;
        }

        [HttpPost]
        [Route("login")]
        [AllowAnonymous]
        public IActionResult Login([FromBody] AuthRequest authRequest)
        {
            // Authenticate returns null on bad credentials. That null is the only failure signal
            // checked here.
            var user = _authService.Authenticate(authRequest.Username, authRequest.Password);

            if (user == null)
            {
                // Forbid hands off to the authentication handler, which typically answers 403,
                // rather than returning a 401 body from this action.
                return Forbid();
            }

            var permissions = _userService.GetUserPermissions(user.Id);

            // The token is generated from the authenticated user object through the shared
            // TokenAuthentication instance.
            var token = TokenAuthentication.Instance.GenerateTokenForUser(user);

            var response = new AuthResponse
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

            return Ok(response);
        }

        /// <summary>
        /// Lacks AllowAnonymous, unlike Login, so whether a request gets the empty 200 depends
        /// entirely on the authorization that applies to this controller.
        /// </summary>
        [Route("verify")]
        public IActionResult Verify()
        {
            return Ok();
        }
    }
}
