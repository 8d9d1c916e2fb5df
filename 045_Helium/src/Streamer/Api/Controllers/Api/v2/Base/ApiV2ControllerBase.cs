/*
 * Base class that puts every deriving controller under api/v2/ followed by its name without the
 * Controller suffix.
 */
using Microsoft.AspNetCore.Mvc;

namespace Streamer.Api.Controllers.Api.v2.Base
{
    [Route("api/v2/[controller]")]
    public class ApiV2ControllerBase : Controller
    {
    }
}
