using System.Net;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace Helium.Api.Common.Ai;

/// <summary>Reads the loopback /mcp address from the server's address feature.</summary>
public sealed class AiMcpEndpoint : IAiMcpEndpoint
{
    private readonly IServer _server;

    public AiMcpEndpoint(IServer server)
    {
        _server = server;
    }

    /// <summary>The request path the ASP.NET Core listener serves the Streamable HTTP /mcp endpoint at.</summary>
    public const string Path = "/mcp";

    public Uri? Endpoint =>
        Port is { } port ? new Uri($"http://{IPAddress.Loopback}:{port}{Path}") : null;

    /// <summary>
    /// Picks the first address bound to plain HTTP on exactly 127.0.0.1. Hosts such as "localhost"
    /// or IPv6 loopback do not match.
    /// </summary>
    public int? Port =>
        (_server.Features.Get<IServerAddressesFeature>()?.Addresses)?
            .Select(a => Uri.TryCreate(a, UriKind.Absolute, out var u) ? u : null)
            .FirstOrDefault(u => u != null && u.Scheme == Uri.UriSchemeHttp && u.Host == IPAddress.Loopback.ToString())?.Port;
}
