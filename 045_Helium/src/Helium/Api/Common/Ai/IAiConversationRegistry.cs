namespace Helium.Api.Common.Ai;

/// <summary>
/// Holds the process-wide mapping between chat conversations and short-lived MCP bearer tokens.
/// It is the only state a tool call needs to learn which user, conversation, and browser-backed
/// Helium builder state it acts on behalf of. Conversations are forgotten explicitly when a chat
/// tab closes; unfinished assistant turns have their own short lifetime.
/// </summary>
public interface IAiConversationRegistry
{
    /// <summary>
    /// Supplying an existing conversationId resumes that conversation under a fresh token instead
    /// of minting a new id.
    /// </summary>
    AiConversation Create(int userId, Guid? conversationId = null);

    AiConversation? Get(int userId, Guid conversationId);

    /// <summary>
    /// Returns null for an unknown or forgotten token, which the tool endpoint must treat as
    /// unauthorized.
    /// </summary>
    AiConversation? GetByMcpToken(string token);

    Task RemoveAsync(int userId, Guid conversationId);
}
