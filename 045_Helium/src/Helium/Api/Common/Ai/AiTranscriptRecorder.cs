/*
 * Builds one turn's transcript from its stream events, starting with the user's message.
 * Consecutive text chunks join into a single assistant entry, tool calls are added when they start
 * and updated by call id when they finish, and errors and show_tracks actions become their own
 * entries.
 */
using Helium.Ai;

namespace Helium.Api.Common.Ai;

/// <summary>Records a turn's stream events as transcript entries (text, tool, error, attachment).</summary>
public sealed class AiTranscriptRecorder
{
    private readonly List<AiTranscriptEntry> _entries;
    private readonly Dictionary<string, int> _toolIndexes = new();

    public AiTranscriptRecorder(string userMessage)
    {
        // Because the user entry is always first, the list is never empty, so reading the last
        // entry during text recording is valid.
        _entries = new List<AiTranscriptEntry> { new(AiTranscriptRole.User, userMessage) };
    }

    public IReadOnlyList<AiTranscriptEntry> Entries => _entries;

    public void Record(AiStreamEvent streamEvent)
    {
        switch (streamEvent.Type)
        {
            case "text":
                if (string.IsNullOrEmpty(streamEvent.Text)) break;
                var last = _entries[^1];
                // Text after a tool or error entry starts a new assistant entry, so text around a
                // tool call stays in separate pieces.
                if (last is { Role: AiTranscriptRole.Assistant })
                    _entries[^1] = last with { Text = last.Text + streamEvent.Text };
                else
                    _entries.Add(new AiTranscriptEntry(AiTranscriptRole.Assistant, streamEvent.Text));
                break;
            case "tool_started":
                // The index is the position the tool entry is about to take; a missing call id is
                // keyed as an empty string, so a later call without an id replaces it.
                _toolIndexes[streamEvent.CallId ?? string.Empty] = _entries.Count;
                _entries.Add(new AiTranscriptEntry(AiTranscriptRole.Tool, streamEvent.Tool ?? string.Empty,
                    Succeeded: false));
                break;
            case "tool_completed":
                // A completion for an unknown call id is ignored, and a missing Succeeded value
                // records failure.
                if (_toolIndexes.TryGetValue(streamEvent.CallId ?? string.Empty, out var index))
                    _entries[index] = _entries[index] with { Succeeded = streamEvent.Succeeded ?? false };
                break;
            case "error":
                _entries.Add(new AiTranscriptEntry(AiTranscriptRole.Error, streamEvent.Message ?? string.Empty));
                break;
            case "client_action":
                // Only show_tracks is persisted (as an attachment).
                if (streamEvent is { Action: "show_tracks", Tracks.Count: > 0 })
                    _entries.Add(new AiTranscriptEntry(AiTranscriptRole.Attachment, streamEvent.Title ?? string.Empty,
                        TrackIds: streamEvent.Tracks.Select(t => t.Id).ToList()));
                break;
        }
    }
}
