/*
 * Builds what a local MCP client needs to connect: the loopback URL for a port, a random bearer
 * token that is stored in settings the first time it is needed, and ready-to-paste setup text for
 * the Claude Code CLI and for a Claude Desktop JSON config. Both setup strings embed the same
 * endpoint and token, so they match the server as long as the saved token is unchanged.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Helium.App.Models;

namespace Helium.App.Features.McpServer;

public static class McpConnectionInfo
{
    public static string EndpointFor(int port) => $"http://127.0.0.1:{port}/mcp";

    /// <summary>
    /// 32 random bytes become a 64-character uppercase hex string.
    /// </summary>
    public static string NewToken() =>
        System.Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

    public static string EnsureToken(HeliumGlobal settings)
    {
        // A token is created and saved only when none is stored, so every later call returns the
        // same value until the setting is cleared.
        if (string.IsNullOrWhiteSpace(settings.McpServerToken))
        {
            settings.McpServerToken = NewToken();
            HeliumGlobal.SaveSettings();
        }

        return settings.McpServerToken;
    }

    public static string ClaudeCodeCommand(int port, string token) =>
        $"claude mcp add --transport http --scope user helium {EndpointFor(port)} " +
        $"--header \"Authorization: Bearer {token}\"";

    public static string ClaudeDesktopConfig(int port, string token) =>
        JsonSerializer.Serialize(
            new
            {
                mcpServers = new
                {
                    helium = new
                    {
                        command = "npx",
                        args = new[]
                        {
                            "-y", "mcp-remote", EndpointFor(port),
                            "--header", $"Authorization: Bearer {token}"
                        }
                    }
                }
            },
            new JsonSerializerOptions { WriteIndented = true });
}
