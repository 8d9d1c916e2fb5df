namespace Helium.Ai.Cli;

/// <summary>OpenAI's <c>codex</c> agentic coding CLI.</summary>
public static class CodexCli
{
    public const string DisplayName = "Codex";

    /// <summary>Name of the Helium MCP server in the per-turn configuration overrides.</summary>
    public const string McpServerName = "helium";

    /// <summary>Environment variable the bearer token for the Helium MCP server is passed in.</summary>
    internal const string McpTokenVariable = "HELIUM_MCP_TOKEN";

    /// <summary>
    /// Searches PATH in order; returns the first existing file, or null when none is found.
    /// </summary>
    public static string? Locate()
    {
        string[] executableNames = OperatingSystem.IsWindows() ? ["codex.exe", "codex.cmd"] : ["codex"];
        foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? string.Empty)
                     .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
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

    /// <summary>
    /// The npm shim (codex.cmd) is run through node with the package's script when the script sits
    /// beside it; any other executable runs as it is.
    /// </summary>
    public static CliExecutable ResolveExecutable(string executable)
    {
        if (executable.EndsWith(".cmd", StringComparison.OrdinalIgnoreCase))
        {
            string script = Path.Combine(Path.GetDirectoryName(executable) ?? string.Empty, "node_modules", "@openai", "codex", "bin", "codex.js");
            if (File.Exists(script))
            {
                return new CliExecutable("node", [script]);
            }
        }

        return new CliExecutable(executable, []);
    }

    /// <summary>Arguments shared by every turn: non-interactive exec with JSON events, read-only sandbox.</summary>
    internal static List<string> BaseArguments(string? model) =>
    [
        "exec",
        "--json",
        "--skip-git-repo-check",
        "--sandbox", "read-only",
        .. string.IsNullOrWhiteSpace(model) ? [] : (string[])["--model", model]
    ];

    /// <summary>
    /// One turn with the helium MCP server attached; a thread id resumes that conversation. The
    /// prompt is read from standard input ("-").
    /// </summary>
    internal static List<string> TurnArguments(string? model, Uri mcpEndpoint, string? resumeThreadId) =>
    [
        .. BaseArguments(model),
        "-c", $"mcp_servers.{McpServerName}.url=\"{mcpEndpoint}\"",
        "-c", $"mcp_servers.{McpServerName}.bearer_token_env_var=\"{McpTokenVariable}\"",
        .. resumeThreadId is null ? (string[])["-"] : ["resume", resumeThreadId, "-"]
    ];

    /// <summary>A tool-free turn that leaves no session behind.</summary>
    internal static List<string> TestArguments(string? model) => [.. BaseArguments(model), "--ephemeral", "-"];

    /// <summary>Model names passed to --model as they are.</summary>
    public static IReadOnlyList<string> SuggestedModels { get; } = ["gpt-6-sol", "gpt-6-astra", "gpt-6-luna"];
}
