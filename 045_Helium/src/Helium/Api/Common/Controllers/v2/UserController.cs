/*
 * Serves the user service's full user list at api/v2/users, running the lookup inside the base
 * class's ExecuteAction wrapper.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Common.Controllers.v2.Base;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Helium.Api.Common.Controllers.v2
{
    [Route("api/v2/users")]
    public class UserController : ApiV2ControllerBase
    {
        private readonly IUserService _userService;

        public UserController(IUserService userService, IImLog logger) : base(logger)
        {
            _userService = userService;
        }

        /// <summary>
        /// The empty route maps this action to the controller's base path, and AllowAnonymous lets
        /// unauthenticated callers reach it.
        /// </summary>
        [Route("")]
        [AllowAnonymous]
        public IActionResult GetAll()
        {
            return ExecuteAction(() => { return Ok(_userService.GetAll()); });
        }
    }
}
