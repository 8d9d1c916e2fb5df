using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Helium.Api.Common.Controllers.v5.Base
{
    /// <summary>
    /// Base of the v5 controllers (each names its own route; HandshakeController and InitialKeysController
    /// only on the action): turns the exceptions the services throw for expected refusals into responses.
    /// </summary>
    public class ApiV5ControllerBase : Controller
    {
        protected IImLog Log { get; }

        public ApiV5ControllerBase(IImLog log)
        {
            Log = log;
        }

        protected IActionResult ExecuteAction(Func<IActionResult> action)
        {
            try
            {
                return action();
            }
            catch (Exception ex) when (Refusal(ex) is { } result)
            {
                return result;
            }
        }

        protected async Task<IActionResult> ExecuteActionAsync(Func<Task<IActionResult>> action)
        {
            try
            {
                return await action();
            }
            catch (Exception ex) when (Refusal(ex) is { } result)
            {
                return result;
            }
        }

        /// <summary>
        /// Premium-only features answer 402 (as the AI status does), missing items 404 and refused credentials or
        /// actions the user may not take 401; anything else goes on to the exception filter.
        /// </summary>
        private IActionResult? Refusal(Exception ex)
        {
            switch (ex)
            {
                case PremiumRequiredException:
                    return StatusCode(StatusCodes.Status402PaymentRequired, ex.Message);
                case NotFoundException:
                    return NotFound(ex.Message);
                case UnauthorizedAccessException:
                    return StatusCode(StatusCodes.Status401Unauthorized, ex.Message);
                default:
                    return null;
            }
        }
    }
}
