using System.Runtime.CompilerServices;
using Helium.Ai;

namespace Helium.Ai.Cli;

/// <summary>
/// An <see cref="IAiChatSession"/> backed by the Claude Code CLI. Each call to
/// <see cref="SendAsync"/> runs one headless turn: the process is started, the Helium MCP server
/// is attached, and the turn's JSON stream is mapped to
/// <see cref="AiChatEvent"/>s. After a turn completes the CLI's session id is captured and every
/// later turn resumes it, which is how context persists across questions.
/// </summary>
public sealed class ClaudeCodeSession : IAiChatSession
{
    private readonly ICliProcessRunner _runner;
    private readonly string _executablePath;
    private readonly string _workingDirectory;
    private readonly string _model;
    private readonly string _mcpConfigPath;
    private readonly string _systemPromptPath;
    private string? _sessionId;

    public ClaudeCodeSession(
        ICliProcessRunner runner,
        string executablePath,
        string workingDirectory,
        string model,
        Uri mcpEndpoint,
        string mcpToken,
        string systemPrompt,
        string? resumeSessionId = null)
    {
        _runner = runner;
        // A non-null resume id makes the very first turn resume that CLI session instead of
        // starting a new one.
        _sessionId = resumeSessionId;
        _executablePath = executablePath;
        _workingDirectory = workingDirectory;
        _model = model;

        Directory.CreateDirectory(workingDirectory);
        // A fresh GUID per session keeps concurrent sessions sharing one working directory from
        // overwriting each other's config and prompt files.
        var baseName = Path.Combine(workingDirectory, $"helium-{Guid.NewGuid():N}");
        _mcpConfigPath = baseName + ".mcp.json";
        _systemPromptPath = baseName + ".prompt.txt";
        File.WriteAllText(_mcpConfigPath, ClaudeCodeCli.McpConfigJson(mcpEndpoint, mcpToken));
        // A null prompt is written as an empty file so the path handed to every turn always points
        // at an existing file.
        File.WriteAllText(_systemPromptPath, systemPrompt ?? string.Empty);
    }

    /// <summary>
    /// Null until a turn completes cleanly, unless a resume id was passed in.
    /// </summary>
    public string? ResumeState => _sessionId;

    public async IAsyncEnumerable<AiChatEvent> SendAsync(
        string userMessage,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // The parser is created per turn, so Completed and SessionId reflect only this turn's
        // stream.
        var parser = new ClaudeCodeEventParser(requireHeliumMcp: true);
        var command = new CliCommand(
            _executablePath,
            ClaudeCodeCli.TurnArguments(_model, _mcpConfigPath, _systemPromptPath, _sessionId),
            _workingDirectory,
            userMessage);

        await foreach (var evt in CliTurn.RunAsync(_runner, command, parser, cancellationToken))
        {
            yield return evt;
        }

        // Only remember the session once the turn finished cleanly — a failed turn (e.g. an
        // expired login) must not poison the session we resume next time.
        if (parser.Completed && parser.SessionId != null)
        {
            // This runs only if the caller enumerates to the end; abandoning or cancelling the
            // enumeration leaves the previous session id in place.
            _sessionId = parser.SessionId;
        }
    }

    public ValueTask DisposeAsync()
    {
        // Deleting the files ends their use; SendAsync after disposal would point the CLI at
        // missing paths.
        DeleteQuietly(_mcpConfigPath);
        DeleteQuietly(_systemPromptPath);
        return ValueTask.CompletedTask;
    }

    private static void DeleteQuietly(string path)
    {
        try
        {
            File.Delete(path);
        }
        catch (IOException)
        {
            // Best effort: a leaked temp file is harmless.
        }
        catch (UnauthorizedAccessException)
        {
        }
    }
}
