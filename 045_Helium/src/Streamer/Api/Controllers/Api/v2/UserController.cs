/*
 * Lists all users to any caller at an absolute route. The controller derives from Controller
 * directly, not from the v2 base, so the action spells out the full api/v2/users path.
 */
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Streamer.Api.Controllers.Api.v2
{
    public class UserController : Controller
    {
        #region Private fields

        private readonly IUserService _userService;

        #endregion

        public UserController(IUserService userService)
        {
            _userService = userService;
        }

        #region Api v2

        [Route("api/v2/users")]
        [AllowAnonymous]
        public IActionResult GetAll()
        {
            var result = _userService.GetAll();
            return Ok(result);
        }

        #endregion
    }
}
