/*
 * Serves a fixed welcome text with status 200 at /test, reachable without authentication.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;


namespace Helium.Api.Common.Controllers;

[Route("")]
public class HomeController : Controller
{
    [Route("/test")]
    [AllowAnonymous]
    public IActionResult Index()
    {
        return Ok("Welcome to Helium API");
    }
}
