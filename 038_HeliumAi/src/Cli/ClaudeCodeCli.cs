using System.Text.Json;

namespace Helium.Ai.Cli;

/// <summary>Anthropic's <c>claude</c> agentic coding CLI.</summary>
public static class ClaudeCodeCli
{
    public const string DisplayName = "Claude Code";

    /// <summary>Name of the Helium MCP server stanza in the per-turn generated config.</summary>
    public const string McpServerName = "helium";

    /// <summary>
    /// Searches PATH in order, then ~/.local/bin last; returns the first existing file, or null
    /// when none is found.
    /// </summary>
    public static string? Locate()
    {
        // On Windows both the native executable and the cmd shim are accepted, the .exe first.
        string[] executableNames = OperatingSystem.IsWindows() ? ["claude.exe", "claude.cmd"] : ["claude"];
        string localBin = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "bin");
        foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? string.Empty)
                     .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                     .Append(localBin))
        {
            foreach (string name in executableNames)
            {
                string candidate = Path.Combine(dir, name);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
        }

        return null;
    }

    /// <summary>Arguments shared by every turn: print mode, partial streaming, pure inference with no tools.</summary>
    internal static List<string> BaseArguments(string? model) =>
    [
        "-p",
        "--output-format", "stream-json",
        "--verbose",
        "--include-partial-messages",
        // Ignore user/project configuration: Helium's reasoning config must not pick up unrelated hooks or
        // plugins (non-interactive print mode trusts this session, so they would otherwise run automatically).
        "--setting-sources", "",
        // No built-in tools, ever: the model is a reasoning generator only.
        "--tools", "",
        "--permission-mode", "dontAsk",
        // MCP tool availability is Helium's policy, not the user's global MCP configuration.
        "--strict-mcp-config",
        .. string.IsNullOrWhiteSpace(model) ? [] : (string[])["--model", model]
    ];

    /// <summary>
    /// Tools are limited to the helium MCP server; --resume is added only when a session id is
    /// given, continuing that conversation.
    /// </summary>
    internal static List<string> TurnArguments(string? model, string mcpConfigPath, string systemPromptPath, string? resumeSessionId) =>
    [
        .. BaseArguments(model),
        .. (string[])["--mcp-config", mcpConfigPath, "--allowedTools", "mcp__helium", "--append-system-prompt-file", systemPromptPath],
        .. resumeSessionId is null ? [] : (string[])["--resume", resumeSessionId]
    ];

    /// <summary>
    /// Test runs pass --no-session-persistence so that they leave no session behind.
    /// </summary>
    internal static List<string> TestArguments(string? model) => [.. BaseArguments(model), "--no-session-persistence"];

    /// <summary>Per-turn MCP config content for Claude Code: the running bridge endpoint and bearer token.</summary>
    internal static string McpConfigJson(Uri endpoint, string token) => JsonSerializer.Serialize(new Dictionary<string, object?>
    {
        ["mcpServers"] = new Dictionary<string, object?>
        {
            [McpServerName] = new Dictionary<string, object?>
            {
                ["type"] = "http",
                ["url"] = endpoint.ToString(),
                ["headers"] = new Dictionary<string, string> { ["Authorization"] = "Bearer " + token }
            }
        }
    });

    /// <summary>
    /// Aliases passed to --model as they are.
    /// </summary>
    public static IReadOnlyList<string> SuggestedModels { get; } = ["opus", "sonnet", "haiku"];
}
