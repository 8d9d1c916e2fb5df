/*
 * Immutable settings for one AI session; provider, connection mode, model, MCP endpoint and token
 * must be set, while the other members may stay null.
 */
using Helium.Abstractions.Types;

namespace Helium.Ai;

public sealed record AiSessionOptions
{
    public required AiProvider Provider { get; init; }
    public required AiConnectionMode ConnectionMode { get; init; }
    public required string Model { get; init; }
    public string? ApiKey { get; init; }
    public required Uri McpEndpoint { get; init; }
    public required string McpToken { get; init; }
    public string? SystemPrompt { get; init; }
    public string? CliWorkingDirectory { get; init; }
    public string? ResumeState { get; init; }
}
