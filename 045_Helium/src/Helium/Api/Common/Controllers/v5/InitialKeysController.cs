/*
 * Serves the initial keys at the v5 route only after the premium check passes, running both steps
 * inside ExecuteAction and returning the service's result in a 200 OK.
 */
using Helium.Api.Common.Controllers.v5.Base;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Mvc;
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Common.Controllers.v5
{
    public class InitialKeysController : ApiV5ControllerBase
    {
        private readonly IInitialKeysService _initialKeysService;
        private readonly IPremiumVersionValidator _premiumVersionValidator;

        public InitialKeysController(
            IInitialKeysService initialKeysService,
            IPremiumVersionValidator premiumVersionValidator,
            IImLog logger) : base(logger)
        {
            _initialKeysService = initialKeysService;
            _premiumVersionValidator = premiumVersionValidator;
        }

        [Route("api/v5/initialkeys")]
        public IActionResult Get()
        {
            return ExecuteAction(() =>
            {
                // This check runs before the keys are fetched, so when it throws, GetInitialKeys
                // is never called and no keys are returned.
                _premiumVersionValidator.ThrowIfNotPremium();
                return Ok(_initialKeysService.GetInitialKeys());
            });
        }
    }
}
