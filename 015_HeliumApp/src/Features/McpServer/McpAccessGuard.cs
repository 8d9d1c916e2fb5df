using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Auth + transport checks for the embedded MCP server: an origin check, a bearer token and a
/// Premium-only gate.
/// </summary>
/// <param name="token">The shared bearer token.</param>
/// <param name="isPremium">Callback reporting whether a Premium license is currently active.</param>
public sealed class McpAccessGuard(string token, Func<bool> isPremium)
{
    /// <summary>
    /// Rejects the request with 403 if its origin is not allowed, with 401 if it fails the token
    /// check, and with 403 if no Premium license is active; otherwise hands off to the MCP handler.
    /// </summary>
    /// <param name="context">The incoming HTTP request context.</param>
    /// <param name="next">The next delegate in the pipeline (the MCP handler).</param>
    public async Task InvokeAsync(HttpContext context, Func<Task> next)
    {
        // The origin check runs before the token check, so a browser page from another origin gets
        // 403 without learning whether its token was right.
        if (!IsAllowedOrigin(context.Request.Headers.Origin.ToString()))
        {
            context.Response.StatusCode = StatusCodes.Status403Forbidden;
            return;
        }

        if (!IsAuthorized(context.Request.Headers.Authorization.ToString()))
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return;
        }

        // Licence is checked last and per request, so an expired or newly activated licence takes
        // effect without restarting the server.
        if (!isPremium())
        {
            context.Response.StatusCode = StatusCodes.Status403Forbidden;
            await context.Response.WriteAsync("Helium MCP server requires a Premium license.");
            return;
        }

        await next();
    }

    /// <summary>
    /// Checks the <c>Authorization</c> header value against the configured token using a
    /// constant-time comparison. Returns false if the header is missing, does not use the
    /// <c>Bearer</c> scheme, or the token does not match.
    /// </summary>
    public bool IsAuthorized(string authorizationHeader)
    {
        // An empty configured token rejects every request; without this check an empty bearer
        // value would match it.
        if (string.IsNullOrEmpty(token) ||
            string.IsNullOrEmpty(authorizationHeader) ||
            !authorizationHeader.StartsWith(BearerPrefix, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // Everything after "Bearer " is trimmed before comparing, so "Bearer  abc " presents
        // "abc". FixedTimeEquals returns false on a length mismatch without comparing contents.
        var presented = Encoding.UTF8.GetBytes(authorizationHeader[BearerPrefix.Length..].Trim());
        var expected = Encoding.UTF8.GetBytes(token);
        return CryptographicOperations.FixedTimeEquals(presented, expected);
    }

    /// <summary>
    /// Allows native/CLI MCP clients (no Origin header) and browser Origins that point at this
    /// machine. This blocks ordinary web pages even if one guesses the bearer token.
    /// </summary>
    public static bool IsAllowedOrigin(string origin)
    {
        // Native and command-line clients send no Origin header, so a missing origin is allowed
        // and the bearer token is the only barrier for them.
        if (string.IsNullOrEmpty(origin))
        {
            return true;
        }

        if (!Uri.TryCreate(origin, UriKind.Absolute, out var uri))
        {
            return false;
        }

        return uri.IsLoopback;
    }

    private const string BearerPrefix = "Bearer ";
}
