using System.Runtime.CompilerServices;

namespace Helium.Ai.Cli;

/// <summary>
/// An <see cref="IAiChatSession"/> backed by the Codex CLI: each turn runs one <c>codex exec</c>
/// with the Helium MCP server attached, and later turns resume the thread the first one started.
/// </summary>
public sealed class CodexSession : IAiChatSession
{
    private readonly ICliProcessRunner _runner;
    private readonly CliExecutable _executable;
    private readonly string _workingDirectory;
    private readonly string _model;
    private readonly Uri _mcpEndpoint;
    private readonly string _mcpToken;
    private readonly string? _systemPrompt;
    private string? _threadId;

    public CodexSession(
        ICliProcessRunner runner,
        CliExecutable executable,
        string workingDirectory,
        string model,
        Uri mcpEndpoint,
        string mcpToken,
        string? systemPrompt,
        string? resumeThreadId = null)
    {
        _runner = runner;
        _executable = executable;
        _workingDirectory = workingDirectory;
        _model = model;
        _mcpEndpoint = mcpEndpoint;
        _mcpToken = mcpToken;
        _systemPrompt = systemPrompt;
        _threadId = resumeThreadId;
        Directory.CreateDirectory(workingDirectory);
    }

    public string? ResumeState => _threadId;

    public async IAsyncEnumerable<AiChatEvent> SendAsync(
        string userMessage,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var parser = new CodexEventParser();
        // Codex exec has no separate system prompt: it leads the first message of a new thread.
        string input = _threadId is null && !string.IsNullOrWhiteSpace(_systemPrompt)
            ? _systemPrompt + "\n\n" + userMessage
            : userMessage;
        var command = _executable.CreateCommand(
            CodexCli.TurnArguments(_model, _mcpEndpoint, _threadId),
            _workingDirectory,
            input,
            new Dictionary<string, string> { [CodexCli.McpTokenVariable] = _mcpToken });

        await foreach (var evt in CliTurn.RunAsync(_runner, command, parser, cancellationToken))
        {
            yield return evt;
        }

        // As with Claude Code, only a cleanly finished turn updates the thread resumed next.
        if (parser.Completed && parser.SessionId != null)
        {
            _threadId = parser.SessionId;
        }
    }

    public ValueTask DisposeAsync() => ValueTask.CompletedTask;
}
