/*
 * Keeps live AI conversations in memory between turns, indexed both by id and by a random MCP
 * bearer token, so the web API and an MCP client can reach the same conversation. Create reuses
 * the same user's conversation when asked for it, and otherwise first clears idle and surplus
 * conversations before storing a new one under both keys. Every removal goes through the private
 * RemoveAsync, which unhooks both indexes and then waits for the conversation's turn lock before
 * disposing it.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace Helium.Api.Common.Ai;

/// <summary>Parks AI conversations between turns; an MCP client reattaches through the conversation's bearer token.</summary>
public sealed class AiConversationRegistry : IAiConversationRegistry, IAsyncDisposable
{
    private const int MaxConversationsPerUser = 5;
    private static readonly TimeSpan IdleTimeout = TimeSpan.FromMinutes(30);
    private readonly ConcurrentDictionary<Guid, AiConversation> _conversations = new();
    private readonly ConcurrentDictionary<string, AiConversation> _byToken = new(StringComparer.Ordinal);

    public AiConversation Create(int userId, Guid? conversationId = null)
    {
        // A requested id that is not stored falls through, so the new conversation takes that id
        // instead of a fresh Guid.
        if (conversationId is { } requested &&
            _conversations.TryGetValue(requested, out var existing))
        {
            if (existing.UserId != userId)
                throw new InvalidOperationException($"Conversation {requested} belongs to another user.");
            return existing;
        }
        RemoveExpired();
        // Keeps the user's four most recently used conversations and starts removal of the rest,
        // so after adding this one the user has at most five.
        foreach (var old in _conversations.Values
            .Where(c => c.UserId == userId)
            .OrderByDescending(c => c.LastUsedUtc)
            .Skip(MaxConversationsPerUser - 1))
            RemoveAsync(old);
        // 32 random bytes become a 64-character uppercase hex token; the token index compares it
        // ordinally.
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        var conversation = new AiConversation(conversationId ?? Guid.NewGuid(), userId, token);
        _conversations[conversation.Id] = conversation;
        _byToken[token] = conversation;
        return conversation;
    }

    public AiConversation? Get(int userId, Guid conversationId) =>
        _conversations.TryGetValue(conversationId, out var conversation) && conversation.UserId == userId
            ? conversation : null;

    public AiConversation? GetByMcpToken(string token) =>
        _byToken.TryGetValue(token, out var conversation) ? conversation : null;

    public Task RemoveAsync(int userId, Guid conversationId)
    {
        var conversation = Get(userId, conversationId);
        return conversation == null ? Task.CompletedTask : RemoveAsync(conversation);
    }

    public async ValueTask DisposeAsync()
    {
        foreach (var conversation in _conversations.Values)
            await RemoveAsync(conversation);
    }

    private void RemoveExpired()
    {
        // With a 30-minute timeout, a conversation last used at 10:00 is removed by any Create at
        // or after 10:30.
        var cutoff = DateTime.UtcNow - IdleTimeout;
        foreach (var conversation in _conversations.Values.Where(c => c.LastUsedUtc < cutoff))
            RemoveAsync(conversation);
    }

    private async Task RemoveAsync(AiConversation conversation)
    {
        // Only the caller that wins TryRemove goes on to dispose, so overlapping removals dispose
        // a conversation once.
        if (!_conversations.TryRemove(conversation.Id, out _))
            return;
        _byToken.TryRemove(conversation.McpToken, out _);
        // Waits for any running turn to release the lock, so a conversation is not disposed
        // mid-turn.
        await conversation.TurnLock.WaitAsync();
        try
        {
            await conversation.DisposeAsync();
        }
        finally
        {
            conversation.TurnLock.Release();
        }
    }
}
