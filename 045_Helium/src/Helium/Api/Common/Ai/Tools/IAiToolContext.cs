namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// The logged-in user and chat conversation that a tool call belongs to. The local MCP server
/// resolves this from the short-lived per-conversation token, so a browser can never choose
/// another user.
/// </summary>
public interface IAiToolContext
{
    /// <summary>
    /// Comes from the token lookup, never from the request body.
    /// </summary>
    int UserId { get; }

    Guid ConversationId { get; }

    /// <summary>The frontend view captured when this turn began; read-only for tools.</summary>
    AiActiveView ActiveView { get; }

    /// <summary>
    /// Streams an event, such as an AiClientAction command, to the browser tab that owns this
    /// conversation.
    /// </summary>
    void PublishClientEvent(AiStreamEvent clientEvent);
}
