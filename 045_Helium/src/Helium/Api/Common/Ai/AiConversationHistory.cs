/*
 * Sends each history call to a per-user AiConversationStore that is created on first use and
 * cached in a concurrent dictionary, so each user's records live in their own subdirectory.
 */
using System.Collections.Concurrent;
using System.Globalization;
using Helium.Ai;

namespace Helium.Api.Common.Ai;

public sealed class AiConversationHistory : IAiConversationHistory
{
  string _directory;
  readonly ConcurrentDictionary<int, AiConversationStore> _stores;

  public AiConversationHistory(string directory)
  {
    _directory = directory;
    _stores = new();
  }

  public IReadOnlyList<AiConversationSummary> List(int userId) => StoreFor(userId).List();
  public AiConversationRecord Load(int userId, Guid conversationId) => StoreFor(userId).Load(conversationId);
  public void Save(int userId, AiConversationRecord conversation) => StoreFor(userId).Save(conversation);
  public void Delete(int userId, Guid conversationId) => StoreFor(userId).Delete(conversationId);

  /// <summary>
  /// User 42 maps to Path.Combine(_directory, "42"); the invariant culture keeps locale formatting
  /// out of the folder name.
  /// </summary>
  AiConversationStore StoreFor(int userId) => _stores.GetOrAdd(userId, id =>
    new AiConversationStore(System.IO.Path.Combine(_directory, id.ToString(CultureInfo.InvariantCulture))));
}
