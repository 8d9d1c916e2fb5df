using System;
using System.IO;
using System.Text.Json;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Helium.Abstractions.Types;

namespace Helium.Ai;

/// <summary>One line of the transcript — a user message, a tool call, or an assistant reply.</summary>
/// <param name="Role">Who produced the entry.</param>
/// <param name="Text">The message, or a tool's name.</param>
/// <param name="Succeeded">Whether a tool call succeeded; <c>null</c> for messages.</param>
/// <param name="TrackIds">Tracks a tool call added or changed, so the transcript can offer to highlight them.</param>
public sealed record AiTranscriptEntry(
    AiTranscriptRole Role,
    string Text,
    bool? Succeeded = null,
    IReadOnlyList<int>? TrackIds = null);

/// <summary>A saved conversation, as shown in the session history list.</summary>
/// <param name="Id">The conversation's identifier.</param>
/// <param name="Title">A title derived from the first message.</param>
/// <param name="UpdatedUtc">When the conversation last changed.</param>
public sealed record AiConversationSummary(Guid Id, string Title, DateTimeOffset UpdatedUtc);

/// <summary>
/// A conversation as persisted to disk: what the session needs to continue, plus the transcript
/// to redisplay.
/// </summary>
public sealed record AiConversationRecord
{
    /// <summary>
    /// Upper bound on title length in characters, including the trailing ellipsis.
    /// </summary>
    private const int MaxTitleLength = 60;

    /// <summary>The conversation's identifier.</summary>
    public required Guid Id { get; init; }

    /// <summary>A title derived from the first message.</summary>
    public required string Title { get; init; }

    /// <summary>When the conversation began.</summary>
    public required DateTimeOffset CreatedUtc { get; init; }

    /// <summary>When the conversation last changed.</summary>
    public required DateTimeOffset UpdatedUtc { get; init; }

    /// <summary>The provider the conversation ran on — a conversation can't continue on another one.</summary>
    public required AiProvider Provider { get; init; }

    /// <summary>How that provider was reached.</summary>
    public required AiConnectionMode ConnectionMode { get; init; }

    /// <summary>The provider's opaque resume state, when it has one.</summary>
    public string? ResumeState { get; init; }

    /// <summary>The transcript, for redisplay. Empty for records written before it was captured.</summary>
    public IReadOnlyList<AiTranscriptEntry> Transcript { get; init; } = Array.Empty<AiTranscriptEntry>();

    /// <summary>The summary the history list works from.</summary>
    public AiConversationSummary ToSummary() => new(Id, Title, UpdatedUtc);

    /// <summary>A title for a new conversation, from its first message.</summary>
    public static string TitleFrom(string firstMessage)
    {
        // A null separator array splits on any whitespace, so runs of spaces, tabs and newlines
        // collapse to single spaces; an all-whitespace message gives an empty title.
        string condensed = string.Join(' ', firstMessage.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));
        // Long titles keep 59 characters plus the ellipsis. A 75-character message becomes its
        // first 59 characters, trailing spaces trimmed, then "…", so it is at most 60 long.
        return condensed.Length <= MaxTitleLength ? condensed : condensed[..(MaxTitleLength - 1)].TrimEnd() + "…";
    }
}

/// <summary>
/// Persists AI conversations as JSON files under the user's application data, so a conversation
/// can be continued after the app restarts.
/// </summary>
public sealed class AiConversationStore
{
    /// <summary>Older conversations beyond this count are pruned when saving.</summary>
    public const int MaxConversations = 50;

    /// <summary>
    /// Shared by reads and writes so both agree on the enum format.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        // Enums as names: the records are stable storage, and numeric forms break on reordering.
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string directory;
    /// <summary>
    /// One lock per store instance serializes list, load, save and delete, so pruning never races a
    /// read or write in the same process.
    /// </summary>
    private readonly System.Threading.Lock _lock;

    /// <summary>
    /// Initializes a new instance of the <see cref="AiConversationStore"/> class.
    /// </summary>
    /// <param name="directory">The directory conversations are saved in.</param>
    public AiConversationStore(string directory)
    {
        this.directory = directory;
        _lock = new();
    }

    /// <summary>The saved conversations, most recently updated first.</summary>
    public IReadOnlyList<AiConversationSummary> List()
    {
        // A missing directory means nothing has been saved yet, so it yields an empty list rather
        // than an error.
        using var _ = _lock.EnterScope();

        if (!Directory.Exists(directory))
            return Array.Empty<AiConversationSummary>();

        // Files that fail to parse come back as null and are dropped by OfType, so one corrupt
        // file doesn't hide the rest.
        return Directory.EnumerateFiles(directory, "*.json")
            .Select(Read)
            .OfType<AiConversationRecord>()
            .OrderByDescending(r => r.UpdatedUtc)
            .Select(r => r.ToSummary())
            .ToList();
    }

    /// <summary>Loads a conversation, or <c>null</c> when it doesn't exist or can't be read.</summary>
    /// <param name="id">The conversation's identifier.</param>
    public AiConversationRecord? Load(Guid id)
    {
        using var _ = _lock.EnterScope();
        return Read(PathFor(id));
    }

    /// <summary>Saves (or replaces) a conversation, pruning the oldest beyond <see cref="MaxConversations"/>.</summary>
    /// <param name="record">The conversation to write.</param>
    public void Save(AiConversationRecord record)
    {
        // Save failures from I/O or permissions are swallowed; the conversation simply isn't
        // persisted.
        using var _ = _lock.EnterScope();
        try
        {
            Directory.CreateDirectory(directory);
            // Writing before pruning makes this file the newest on disk, so it always survives the
            // prune.
            File.WriteAllText(PathFor(record.Id), JsonSerializer.Serialize(record, JsonOptions));
            // Pruning by file write time keeps the 50 most recently written files and deletes the
            // rest.
            Prune();
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }

    /// <summary>Deletes a conversation.</summary>
    /// <param name="id">The conversation's identifier.</param>
    public void Delete(Guid id)
    {
        using var _ = _lock.EnterScope();
        DeleteQuietly(PathFor(id));
    }

    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, so each identifier maps to exactly one
    /// file name.
    /// </summary>
    private string PathFor(Guid id) => Path.Combine(directory, $"{id:N}.json");

    private void Prune()
    {
        // Ordering uses the file system's write time, not the record's UpdatedUtc, so no file has
        // to be parsed to decide what to delete.
        foreach (var stale in new DirectoryInfo(directory).EnumerateFiles("*.json")
                     .OrderByDescending(f => f.LastWriteTimeUtc)
                     .Skip(MaxConversations))
        {
            DeleteQuietly(stale.FullName);
        }
    }

    private static AiConversationRecord? Read(string path)
    {
        try
        {
            // A missing file returns null, matching the not-found contract of Load.
            return File.Exists(path) ? JsonSerializer.Deserialize<AiConversationRecord>(File.ReadAllText(path), JsonOptions) : null;
        }
        catch (JsonException) { return null; }
        catch (IOException) { return null; }
    }

    /// <summary>
    /// Deletion failures are ignored; a file that couldn't be removed just remains until a later
    /// prune or delete.
    /// </summary>
    private static void DeleteQuietly(string path)
    {
        try { File.Delete(path); }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }
}
