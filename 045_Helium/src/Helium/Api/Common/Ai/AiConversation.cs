/*
 * Holds the live state of one user's conversation: its chat session, saved record, active view and
 * two thread-safe queues. Notes added with AddNote are consumed once by TakeNotes, and published
 * client events are cleared and drained by each turn.
 */
using System.Collections.Concurrent;
using Helium.Ai;

namespace Helium.Api.Common.Ai;

public sealed class AiConversation : IAsyncDisposable
{
  public const string HttpContextKey = "Helium.AiConversation";

  readonly ConcurrentQueue<AiStreamEvent> _clientEvents;
  readonly ConcurrentQueue<string> _notes;

  public AiConversation(Guid id, int userId, string mcpToken)
  {
    Id = id;
    UserId = userId;
    McpToken = mcpToken;
    // A semaphore with initial and maximum count 1, so only one holder at a time;
    // AiTurn.DisposeAsync releases it.
    TurnLock = new(1, 1);
    LastUsedUtc = DateTime.UtcNow;
    _clientEvents = new();
    _notes = new();
  }

  public Guid Id { get; }
  public int UserId { get; }
  public string McpToken { get; }
  public SemaphoreSlim TurnLock { get; }
  public IAiChatSession Session { get; set; }
  public AiConversationRecord Saved { get; set; }
  public AiActiveView ActiveView { get; set; }
  public DateTime LastUsedUtc { get; private set; }
  public bool IsClosed { get; private set; }

  public void Touch() => LastUsedUtc = DateTime.UtcNow;
  public void PublishClientEvent(AiStreamEvent clientEvent) => _clientEvents.Enqueue(clientEvent);
  public void AddNote(string note) => _notes.Enqueue(note);

  public IReadOnlyList<string> TakeNotes()
  {
    List<string> notes = new();
    // Dequeues until empty, so each note is returned once and a second call right after yields an
    // empty list.
    while (_notes.TryDequeue(out string note))
      notes.Add(note);
    return notes;
  }

  public void ClearClientEvents() => _clientEvents.Clear();

  public IEnumerable<AiStreamEvent> DrainClientEvents()
  {
    while (_clientEvents.TryDequeue(out AiStreamEvent clientEvent))
      yield return clientEvent;
  }

  /// <summary>
  /// Sets IsClosed first and clears Session after disposing it, so a later turn finds no session
  /// and throws ObjectDisposedException.
  /// </summary>
  public async ValueTask DisposeAsync()
  {
    IsClosed = true;
    if (Session is not null)
      await Session.DisposeAsync();
    Session = null;
  }
}
