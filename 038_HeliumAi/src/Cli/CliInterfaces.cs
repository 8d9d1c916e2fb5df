namespace Helium.Ai.Cli;

/// <summary>Runs a CLI and streams its standard output line by line.</summary>
public interface ICliProcessRunner
{
    IAsyncEnumerable<string> RunAsync(CliCommand command, CancellationToken cancellationToken = default);
}

/// <summary>Turns one line of a CLI's JSON output into chat events.</summary>
internal interface ICliEventParser
{
    /// <summary>The CLI's display name, for error messages.</summary>
    string CliName { get; }

    /// <summary>The CLI's session (thread) id, once reported.</summary>
    string? SessionId { get; }

    /// <summary>Whether the turn's final result was seen.</summary>
    bool Completed { get; }

    IReadOnlyList<AiChatEvent> Parse(string line);
}
