/*
 * Exposes the local MCP server's address and an optional port.
 */
namespace Helium.Api.Common.Ai;

public interface IAiMcpEndpoint
{
    Uri Endpoint { get; }

    int? Port { get; }
}
