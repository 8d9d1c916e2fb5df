/*
 * Middleware that gates the MCP endpoint. Requests that neither target /mcp nor arrive on the MCP
 * loopback listener pass straight through. Requests that match only one of the two conditions, or
 * carry a non-loopback Origin, get 403, and a missing, unknown or closed conversation token gets
 * 401. An accepted request marks the conversation as used, puts it in HttpContext.Items, and runs
 * as the conversation's user.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace Helium.Api.Common.Ai;

/// <summary>Exposes /mcp only to local AI runners with a live conversation token.</summary>
public sealed class AiMcpAccessGuard
{
    private const string BearerPrefix = "Bearer ";
    private readonly RequestDelegate _next;
    private readonly IAiMcpEndpoint _mcpEndpoint;
    private readonly IAiConversationRegistry _registry;

    public AiMcpAccessGuard(RequestDelegate next, IAiMcpEndpoint mcpEndpoint, IAiConversationRegistry registry)
    {
        _next = next;
        _mcpEndpoint = mcpEndpoint;
        _registry = registry;
    }

    public async Task InvokeAsync(HttpContext context)
    {
        var targetsMcp = context.Request.Path.StartsWithSegments(AiMcpEndpoint.Path);
        var localListener = IsMcpListener(context.Connection);
        if (!targetsMcp && !localListener)
        {
            await _next(context);
            return;
        }
        // For example, a /mcp request on another port, or an /api request from loopback on the MCP
        // port, is forbidden.
        if (!targetsMcp || !localListener || !IsAllowedOrigin(context.Request.Headers.Origin.ToString()))
        {
            context.Response.StatusCode = StatusCodes.Status403Forbidden;
            return;
        }
        var conversation = GetConversation(context.Request.Headers.Authorization.ToString());
        if (conversation is null or { IsClosed: true })
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return;
        }
        conversation.Touch();
        context.Items["Helium.AiConversation"] = conversation;
        // The NameIdentifier claim carries the conversation's user id, so later code sees the
        // token holder as that user.
        context.User = new ClaimsPrincipal(new ClaimsIdentity(
        [
            new Claim(ClaimTypes.NameIdentifier, conversation.UserId.ToString()),
        ], nameof(AiConversation)));
        await _next(context);
    }

    /// <summary>
    /// Without a known MCP port, no connection counts as the listener, and any /mcp request is
    /// forbidden.
    /// </summary>
    private bool IsMcpListener(ConnectionInfo connection) =>
        _mcpEndpoint.Port is { } port &&
        connection.LocalPort == port &&
        connection.RemoteIpAddress is { } ip &&
        System.Net.IPAddress.IsLoopback(ip);

    /// <summary>
    /// The scheme match ignores case, and the token is trimmed before the exact lookup in the
    /// registry.
    /// </summary>
    private AiConversation? GetConversation(string authorizationHeader) =>
        authorizationHeader.StartsWith(BearerPrefix, StringComparison.OrdinalIgnoreCase)
            ? _registry.GetByMcpToken(authorizationHeader[BearerPrefix.Length..].Trim())
            : null;

    /// <summary>
    /// A request with no Origin header is allowed, and otherwise the origin must parse as an
    /// absolute loopback URI.
    /// </summary>
    private static bool IsAllowedOrigin(string origin) =>
        string.IsNullOrEmpty(origin) ||
        Uri.TryCreate(origin, UriKind.Absolute, out var uri) && uri.IsLoopback;
}
