/*
 * Contract for AI chat: per-provider API key storage and CLI lookup, connection testing, starting
 * a session that may resume a stored conversation, and listing, loading, saving and deleting
 * conversation records by Guid.
 */
using Helium.Abstractions.Types;
using Helium.Ai;

namespace Helium.Business.Interfaces;

public interface IAiChatService
{
    bool HasApiKey(AiProvider provider);

    void SetApiKey(AiProvider provider, string apiKey);

    string LocateCli(AiProvider provider);

    Task TestConnectionAsync(
        AiProvider provider,
        AiConnectionMode mode,
        string apiKey,
        string model,
        CancellationToken cancellationToken = default);

    Task<AiSessionStart> StartSessionAsync(AiConversationRecord resumeFrom, CancellationToken cancellationToken = default);

    IReadOnlyList<AiConversationSummary> ListConversations();

    AiConversationRecord LoadConversation(Guid id);

    void SaveConversation(AiConversationRecord conversation);

    void DeleteConversation(Guid id);
}
