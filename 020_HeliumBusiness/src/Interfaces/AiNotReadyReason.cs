/*
 * Reasons an assistant cannot start: unavailable MCP server or missing key.
 */
namespace Helium.Business.Interfaces;

public enum AiNotReadyReason
{
    McpServerUnavailable = 0,
    MissingApiKey = 1,
}
