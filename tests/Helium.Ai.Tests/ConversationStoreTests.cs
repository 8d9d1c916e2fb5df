/*
 * Checks AiConversationStore and AiConversationRecord.TitleFrom. The store saves each conversation
 * as a JSON file named by its id, lists summaries newest first, keeps at most MaxConversations and
 * passes over files it cannot read. TitleFrom builds a short title from a message.
 */
using Helium.Abstractions.Types;
using Helium.Ai;

namespace Helium.Ai.Tests;

public class ConversationStoreTests
{
    private static AiConversationRecord Record(Guid id, DateTimeOffset updated) => new()
    {
        Id = id,
        Title = "t",
        CreatedUtc = updated,
        UpdatedUtc = updated,
        Provider = AiProvider.OpenAI,
        ConnectionMode = AiConnectionMode.ApiKey,
        ResumeState = "state",
        Transcript = [new AiTranscriptEntry(AiTranscriptRole.User, "hi"), new AiTranscriptEntry(AiTranscriptRole.Tool, "search_tracks", true, [1, 2])]
    };

    [Fact]
    public void Saved_conversations_load_back_and_list_newest_first_with_the_oldest_pruned()
    {
        string dir = Path.Combine(Path.GetTempPath(), "helium-ai-store-" + Guid.NewGuid().ToString("N"));
        AiConversationStore store = new(dir);
        Assert.Empty(store.List());

        DateTimeOffset start = DateTimeOffset.UtcNow.AddHours(-2);
        List<Guid> ids = new();
        for (int i = 0; i < AiConversationStore.MaxConversations + 2; i++)
        {
            Guid id = Guid.NewGuid();
            ids.Add(id);
            store.Save(Record(id, start.AddMinutes(i)));
            // File times are set explicitly, so the order does not depend on how fast the loop
            // runs. The file names use the N format of the id.
            File.SetLastWriteTimeUtc(Path.Combine(dir, $"{id:N}.json"), start.AddMinutes(i).UtcDateTime);
        }
        // An unreadable file, given the oldest time, must neither break the listing nor appear in
        // it.
        File.WriteAllText(Path.Combine(dir, "broken.json"), "{not json");
        File.SetLastWriteTimeUtc(Path.Combine(dir, "broken.json"), start.AddMinutes(-10).UtcDateTime);

        IReadOnlyList<AiConversationSummary> list = store.List();
        // Two more than the limit were saved. The list holds exactly the limit, with the
        // last-saved conversation first and the first-saved one gone.
        Assert.Equal(AiConversationStore.MaxConversations, list.Count);
        Assert.Equal(ids[^1], list[0].Id);
        Assert.DoesNotContain(list, s => s.Id == ids[0]);

        AiConversationRecord loaded = store.Load(ids[^1]);
        Assert.Equal(AiProvider.OpenAI, loaded.Provider);
        // The track ids on a tool transcript entry survive the save and load.
        Assert.Equal(new[] { 1, 2 }, loaded.Transcript[1].TrackIds);

        store.Delete(ids[^1]);
        // Loading a deleted id gives null.
        Assert.Null(store.Load(ids[^1]));
    }

    [Theory]
    [InlineData("  play\t some\n\nmusic ", "play some music")]
    [InlineData("   ", "")]
    [InlineData("0123456789012345678901234567890123456789012345678 0123456789012345678901234", "0123456789012345678901234567890123456789012345678 012345678…")]
    public void Title_condenses_whitespace_and_caps_length(string message, string title)
    {
        // Each run of whitespace becomes one space and the ends are trimmed. The 75-character
        // message is cut to its first 59 characters plus an ellipsis, 60 in all.
        Assert.Equal(title, AiConversationRecord.TitleFrom(message));
    }
}
