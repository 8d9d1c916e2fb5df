/*
 * Turns a stored transcript into chat messages for the UI: each user entry becomes its own
 * message, and each run of non-user entries merges into one assistant message. Assistant text is
 * joined, tool entries become tool chips, attachments become track cards, and an error entry sets
 * the message error.
 */
using Helium.Api.Models.ViewModels;
using Helium.Ai;

namespace Helium.Api.Common.Ai;

public static class AiConversationViews
{
    /// <summary>Rebuilds UI messages from transcript entries, resolving attachment track ids via loadTracks.</summary>
    public static AiConversationView From(
        AiConversationRecord record,
        Func<IReadOnlyList<int>, IReadOnlyList<TrackViewModel>?> loadTracks)
    {
        var messages = new List<AiMessageView>();
        foreach (var entry in record.Transcript)
        {
            if (entry.Role == AiTranscriptRole.User)
            {
                messages.Add(new AiMessageView { Role = "user", Text = entry.Text });
                continue;
            }
            // An assistant-side entry opens a new assistant message only after a user message or
            // at the start. For example, User, Assistant "Hi", Tool "search", Assistant " there"
            // gives two messages, the second with text "Hi there" and one tool.
            if (messages.Count == 0 || messages[^1].Role != "assistant")
                messages.Add(new AiMessageView { Role = "assistant" });
            var message = messages[^1];
            // Messages are records, so each entry swaps in an updated copy at the last position.
            messages[^1] = entry.Role switch
            {
                AiTranscriptRole.Assistant => message with { Text = message.Text + entry.Text },
                AiTranscriptRole.Tool => message with
                {
                    Tools = message.Tools.Concat([new AiToolView(entry.Text, entry.Succeeded ?? false)]).ToArray(),
                },
                AiTranscriptRole.Attachment => loadTracks(entry.TrackIds ?? Array.Empty<int>()) is { Count: > 0 } tracks
                    ? message with
                    {
                        Cards = message.Cards.Concat([new AiTrackCardView(entry.Text.Length > 0 ? entry.Text : null, tracks)]).ToArray(),
                    }
                    : message,
                AiTranscriptRole.Error => message with { Error = entry.Text },
                _ => message,
            };
        }
        return new AiConversationView(record.Id, record.Title, record.UpdatedUtc, messages);
    }
}
