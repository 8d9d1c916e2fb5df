/*
 * Handles v4 user listing, sign-in and remote tokens. Login asks the auth service to authenticate.
 * A thrown UnauthorizedAccessException or a result without a user both end in Forbid. On success
 * it returns a fresh response combining the user, the permissions looked up by user id, and the
 * token from authentication. RemoteToken issues a token for the fixed remote user when the
 * supplied key matches an entry in VersionController.authKeys, ignoring case, and answers 403
 * otherwise. Listing users is anonymous and returns only the Users member of the service result.
 */
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Common.Models.Request;
using System;
using System.Linq;
using Helium.Api.Common.Infrastructure;
using Helium.Api.Common.Models.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Interfaces.StreamerConfiguration;

namespace Streamer.Api.Controllers.Api.v4
{
    public class UsersController : Base.ApiV4ControllerBase
    {
        private readonly IUserService _userService;
        private readonly IAuthService _authService;

        public UsersController(
            IUserService userService,
            IAuthService authService,
            IStreamerConfiguration config
            ) : base(config)
        {
            _userService = userService;
            _authService = authService;
            Category = "Users";
        }

        #region GET

        [Route("list")]
        [AllowAnonymous]
        public IActionResult GetAll()
        {
            AddToLog("GetAll");
            var users = _userService.GetAll();
            // Only the Users collection is sent, not the wrapper object the service returns.
            return Ok(users.Users);
        }

        #endregion





        #region POST

        [HttpPost]
        [Route("login")]
        [AllowAnonymous]
        public IActionResult Login([FromBody]AuthRequest authRequest)
        {
            AddToLog($"Login: {authRequest.Username}");
            // The service throws for bad credentials; that case is the null user below.
            AuthResponse authResult = null;
            try { authResult = _authService.Authenticate(authRequest.Username, authRequest.Password); }
            catch (UnauthorizedAccessException) { }
            var user = authResult?.User;

            if (user == null)
            {
                AddToLog("Forbid");
                return Forbid();
            }

            // Permissions come from a separate lookup by user id, because the response below
            // carries them next to the token.
            var permissions = _userService.GetUserPermissions(user.Id);

            var token = authResult.Token;

            // A new response is built rather than returning authResult, so only id, username,
            // display name, permissions and token reach the client.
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
            AddToLog("OK");
            return Ok(authResponse);
        }

        #endregion




        #region Helpers

        /// <summary>
        /// A case-insensitive match against the shared key list, so a key that differs only in
        /// letter case still counts. A null key matches nothing and yields false.
        /// </summary>
        private static bool ValidKey(string key)
        {
            var foundKey = VersionController.authKeys.FirstOrDefault(x => x.Equals(key, StringComparison.InvariantCultureIgnoreCase));

            if (foundKey == null) { return false; }

            return true;
        }

        /// <summary>
        /// The leading slash makes this route absolute, so it ignores the controller prefix. A
        /// failed key check returns a plain 403 status rather than Forbid.
        /// </summary>
        [Route("/api/v4/users/remotetoken/{authKey}")]
        [AllowAnonymous]
        public IActionResult RemoteToken(string authKey)
        {
            AddToLog("RemoteToken");
            if (ValidKey(authKey))
            {
                // The token is generated for a fixed id and name from ApiGlobals, not for any user
                // loaded from storage.
                var user = new Helium.Api.Models.Entities.User
                {
                    Id = Helium.Api.Utils.ApiGlobals.RemoteUserId,
                    Username = Helium.Api.Utils.ApiGlobals.RemoteUserName
                };

                var token = TokenAuthentication.Instance.GenerateTokenForUser(user);

                var tokenResponse = new TokenResponse
                {
                    Token = token
                };

                AddToLog("OK");
                return Ok(tokenResponse);
            }
            AddToLog("Forbidden");
            return StatusCode(403);
        }

        #endregion

        public class TokenResponse
        {
            public string Token { get; set; }
        }
    }
}
