/*
 * Runs one multi-turn conversation over an IChatClient, keeping the message history in memory and
 * importing or exporting it as JSON. SendAsync appends the user message and streams the reply as
 * text, tool-call and completion events. It commits the reply messages only when the stream
 * finishes, and otherwise rolls the history back.
 */
using System.Text.Json;
using Microsoft.Extensions.AI;

namespace Helium.Ai;

public sealed class ChatClientSession(IChatClient client, IReadOnlyList<AITool> tools, string? systemPrompt, IAsyncDisposable? ownedResource = null, string? resumeState = null) : IAiChatSession
{
    private readonly IChatClient _client = client;
    private readonly ChatOptions _options = new() { Tools = tools.ToList(), Instructions = systemPrompt };
    private readonly IAsyncDisposable? _ownedResource = ownedResource;
    /// <summary>
    /// A null resume state starts empty, and JSON that deserializes to null also yields an empty
    /// list.
    /// </summary>
    private readonly List<ChatMessage> _history = resumeState is null
        ? []
        : JsonSerializer.Deserialize<List<ChatMessage>>(resumeState, AIJsonUtilities.DefaultOptions) ?? [];

    public IReadOnlyList<ChatMessage> History => _history;

    public string? ResumeState => _history.Count is 0 ? null : JsonSerializer.Serialize(_history, AIJsonUtilities.DefaultOptions);

    public async IAsyncEnumerable<AiChatEvent> SendAsync(string userMessage, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // Taken before the user message is added, so a failed or abandoned turn can truncate back
        // to exactly this length.
        var originalHistoryCount = _history.Count;
        var committed = false;
        var toolCallNames = new Dictionary<string, string>();
        var updates = new List<ChatResponseUpdate>();
        UsageDetails? usage = null;

        _history.Add(new ChatMessage(ChatRole.User, userMessage));

        try
        {
            await using (var stream = _client.GetStreamingResponseAsync(_history, _options, cancellationToken).GetAsyncEnumerator(default))
            {
                while (await stream.MoveNextAsync())
                {
                    var update = stream.Current;
                    updates.Add(update);

                    foreach (var content in update.Contents)
                    {
                        switch (content)
                        {
                            case TextContent { Text.Length: > 0 } textContent:
                                yield return new AiTextDelta(textContent.Text);
                                continue;

                            case FunctionCallContent functionCall:
                                // Maps each call ID to its name so the later result, which carries
                                // only the ID, can be reported by name; an unseen ID gets an empty
                                // name.
                                toolCallNames[functionCall.CallId] = functionCall.Name;
                                yield return new AiToolCallStarted(functionCall.CallId, functionCall.Name);
                                continue;

                            case FunctionResultContent functionResult:
                                yield return new AiToolCallCompleted(
                                    functionResult.CallId,
                                    toolCallNames.GetValueOrDefault(functionResult.CallId, string.Empty),
                                    functionResult.Exception is null);
                                continue;

                            // Usage can arrive across several updates, so the counts are summed
                            // into one object created on first use.
                            case UsageContent usageContent:
                                usage ??= new UsageDetails();
                                usage.Add(usageContent.Details);
                                break;
                        }
                    }
                }
            }

            _history.AddMessages(updates);
            committed = true;
        }
        finally
        {
            // This also runs when the consumer stops enumerating early or an exception escapes, so
            // the user message is removed and the next turn starts from the earlier history.
            if (!committed)
            {
                _history.RemoveRange(originalHistoryCount, _history.Count - originalHistoryCount);
            }
        }

        // Reached only after a full stream; token counts stay null when no usage content arrived.
        yield return new AiTurnCompleted(usage?.InputTokenCount, usage?.OutputTokenCount);
    }

    public async ValueTask DisposeAsync()
    {
        _client.Dispose();

        if (_ownedResource is not null)
        {
            await _ownedResource.DisposeAsync();
        }
    }
}
