namespace Helium.Ai;

/// <summary>
/// A live conversation with an AI provider: each call to <see cref="SendAsync"/> runs one turn
/// and streams its events.
/// </summary>
public interface IAiChatSession : IAsyncDisposable
{
    /// <summary>
    /// The provider's opaque state to continue this conversation later, or null when there is none.
    /// </summary>
    string? ResumeState { get; }

    /// <summary>Sends one user message and streams the turn's events.</summary>
    IAsyncEnumerable<AiChatEvent> SendAsync(string userMessage, CancellationToken cancellationToken = default);
}

/// <summary>
/// Creates AI sessions and checks that a provider can be reached.
/// </summary>
public interface IAiChatSessionFactory
{
    Task<IAiChatSession> CreateAsync(AiSessionOptions options, CancellationToken cancellationToken = default);

    Task TestApiKeyAsync(Helium.Abstractions.Types.AiProvider provider, string apiKey, string model, CancellationToken cancellationToken = default);

    Task TestLocalCliAsync(Helium.Abstractions.Types.AiProvider provider, string? model, string workingDirectory, CancellationToken cancellationToken = default);

    string? LocateCli(Helium.Abstractions.Types.AiProvider provider);
}

/// <summary>One event of a chat turn.</summary>
public abstract record AiChatEvent;

/// <summary>A piece of the assistant's reply text.</summary>
public sealed record AiTextDelta(string Text) : AiChatEvent;

/// <summary>The model started a tool call.</summary>
public sealed record AiToolCallStarted(string CallId, string ToolName) : AiChatEvent;

/// <summary>A tool call finished.</summary>
public sealed record AiToolCallCompleted(string CallId, string ToolName, bool Succeeded) : AiChatEvent;

/// <summary>The turn ended; token counts are null when the provider reports none.</summary>
public sealed record AiTurnCompleted(long? InputTokens, long? OutputTokens) : AiChatEvent;

/// <summary>Who produced a transcript entry.</summary>
public enum AiTranscriptRole
{
    User,
    Assistant,
    Tool,
    Error,
    Attachment
}
