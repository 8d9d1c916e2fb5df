/*
 * Holds the MCP limits: MaxResults is read from global settings and clamped to 10–1000, so 5
 * becomes 10. Fixed caps cover tag changes and track metadata.
 */
using Helium.App.Models;

namespace Helium.App.Features.McpServer;

public sealed record McpServerSettings(int MaxResults)
{
    public const int MaxTagChangeTracks = 200;
    public const int MaxMetadataTracks = 50;

    public static McpServerSettings FromGlobal()
    {
        var settings = HeliumGlobal.Instance;
        return new McpServerSettings(
            System.Math.Clamp(settings.McpMaxResults, 10, 1000));
    }
}
