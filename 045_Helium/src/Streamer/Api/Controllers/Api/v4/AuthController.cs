/*
 * Handles login and a session check. Credentials from the request body go to the auth service. On
 * success, the user's permissions are fetched separately by user Id and combined with the returned
 * token into a new response. An authentication that throws UnauthorizedAccessException, or that
 * returns no user, becomes a 403 Forbid rather than an error. The verify endpoint only logs and
 * returns an empty 200.
 */
using Streamer.Api.Controllers.Api.v4.Base;
using Helium.Api.Common.Infrastructure;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Abstractions.Interfaces;
using Helium.Api.Common.Models.Request;
using Helium.Api.Common.Models.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Streamer.Api.Controllers.Api.v4
{
    public class AuthController : ApiV4ControllerBase
    {
        private readonly IAuthService _authService;
        private readonly IUserService _userService;

        /// <summary>
        /// Category is a member of the base type, and every controller in this folder assigns its
        /// own string to it in the constructor.
        /// </summary>
        public AuthController(IAuthService authService, IUserService userService, IStreamerConfiguration config) : base(config)
        {
            _authService = authService;
            _userService = userService;
            Category = "Auth";
        }
        
        [HttpPost]
        [Route("login")]
        [AllowAnonymous]
        public IActionResult Login([FromBody] AuthRequest authRequest)
        {
            AddToLog("Login");
            
            // The service throws for bad credentials; that case is the null user below.
            AuthResponse authResult = null;
            // Only UnauthorizedAccessException is swallowed here; any other exception from
            // Authenticate escapes the action, because Login has no other catch.
            try { authResult = _authService.Authenticate(authRequest.Username, authRequest.Password); }
            catch (UnauthorizedAccessException) { }
            var user = authResult?.User;
            if (user == null)
            {
                AddToLog("Forbid");
                return Forbid();
            }
            
            // Permissions are looked up by the authenticated user's Id. Of the user returned by
            // the auth service, only Id, Username and DisplayName are copied into the new
            // response.
            var authUserPermissions = _userService.GetUserPermissions(user.Id);
            var token = authResult.Token;

            var authResponse = new AuthResponse()
            {
                User = new AuthUserResponse()
                {
                    Id = user.Id,
                    Username = user.Username,
                    DisplayName = user.DisplayName,
                    Permissions = authUserPermissions
                },
                Token = token
            };

            AddToLog($"OK result, uid:{user.Id}");
            return Ok(authResponse);
        }

        /// <summary>
        /// Returns an empty 200 and reads no input, so a successful call only shows that the
        /// request reached the action.
        /// </summary>
        [Route("verify")]
        public IActionResult Verify()
        {
            AddToLog("Verify");
            return Ok();
        }
    }
}
