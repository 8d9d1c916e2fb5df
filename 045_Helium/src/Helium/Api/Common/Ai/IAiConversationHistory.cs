using Helium.Ai;

namespace Helium.Api.Common.Ai;

/// <summary>
/// Persists chat conversations per user, so the user can delete one — live or not — from the
/// sidebar. A live conversation's CLI session holds the real agent memory, so deleting a removed
/// conversation's history never breaks or alters one that is still running.
/// </summary>
public interface IAiConversationHistory
{
    IReadOnlyList<AiConversationSummary> List(int userId);

    /// <summary>
    /// Returns null when the user has no conversation with that id, so callers must handle a
    /// missing record.
    /// </summary>
    AiConversationRecord? Load(int userId, Guid conversationId);

    /// <summary>
    /// Keyed by userId as well, so one user can never read or overwrite another's conversation.
    /// </summary>
    void Save(int userId, AiConversationRecord conversation);

    void Delete(int userId, Guid conversationId);
}
