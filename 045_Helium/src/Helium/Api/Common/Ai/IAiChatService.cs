/*
 * Declares the per-user chat operations: reporting readiness, opening a turn in a new or existing
 * conversation, ending, listing, reading and deleting conversations, plus admin settings,
 * connection checks and composing a message from a request.
 */
using Helium.Ai;
using Helium.Api.Common.Ai.Tools;

namespace Helium.Api.Common.Ai;

/// <summary>Coordinates one user chat turn and the local tools it may call.</summary>
public interface IAiChatService
{
    AiStatusViewModel GetStatus(int userId);

    Task<AiTurn> BeginTurnAsync(
        int userId,
        Guid? conversationId,
        CancellationToken cancellationToken);

    Task EndConversationAsync(int userId, Guid conversationId);

    IReadOnlyList<AiConversationSummary> ListConversations(int userId);

    AiConversationView GetConversation(int userId, Guid conversationId);

    Task DeleteConversationAsync(int userId, Guid conversationId);

    AiSettingsViewModel GetSettings();

    void UpdateSettings(AiSettingsRequest request);

    /// <summary>
    /// Takes the same request type as UpdateSettings, so a connection can be tried with values that
    /// are not saved.
    /// </summary>
    Task TestConnectionAsync(AiSettingsRequest request, CancellationToken cancellationToken);

    bool IsAdmin(int userId);

    string ComposeMessage(AiChatRequest request);
}
