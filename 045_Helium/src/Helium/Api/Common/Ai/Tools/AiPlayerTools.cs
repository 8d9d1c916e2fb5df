/*
 * Exposes MCP tools that let the AI chat drive the user's web player. Every tool except
 * get_play_queue checks its arguments, resolves the tracks and publishes a client action through
 * the tool context; the web player carries out the action, and the returned string is only a
 * summary for the model. Track ids are resolved from the tracks cache by LoadTracks, and smart
 * playlists by id or name through FindSmartPlaylist. Play modes are mapped to action names by
 * ToPlayAction. Bad input raises McpException, with messages that tell the model what to pass
 * instead.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using ModelContextProtocol;
using ModelContextProtocol.Server;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// Remote control for the user's web player. The player tools publish a client action for the player.
/// </summary>
[McpServerToolType]
public sealed class AiPlayerTools(IAiToolContext toolContext, ITracksCache tracksCache, IPlaylistService playlistService,
    ISmartPlaylistService smartPlaylistService, ITrackService trackService)
{
    /// <summary>Per-call cap on tracks sent to the player.</summary>
    public const int MaxTracks = 500;

    /// <summary>Hard cap on a smart playlist played from the chat, enforced in code.</summary>
    public const int MaxSmartPlaylistTracks = 1000;

    [McpServerTool(Name = "play_tracks", Destructive = false, OpenWorld = false)]
    [Description("Play or queue tracks in the user's web player. mode: \"now\" replaces what is playing, "
              + "\"next\" queues after the current track, \"last\" appends to the play queue.")]
    public string PlayTracks(
        [Description("Track ids from search_tracks, in play order.")] int[] trackIds,
        [Description("\"now\", \"next\" or \"last\".")] string mode = "now")
    {
        // The mode is checked before any track lookup, so an unknown mode fails without touching
        // the cache; the reply echoes mode as given, untrimmed.
        string action = ToPlayAction(mode);
        // Unknown ids are dropped and duplicates kept, so the count can differ from
        // trackIds.Length: for [5, 9, 5] with 9 missing, two tracks are sent.
        IReadOnlyList<TrackViewModel> tracks = LoadTracks(trackIds);
        toolContext.PublishClientEvent(AiStreamEvent.ClientAction(action, tracks));
        return $"Sent {tracks.Count} track(s) to the player ({mode}).";
    }

    [McpServerTool(Name = "show_tracks", ReadOnly = true, OpenWorld = false)]
    [Description("Show tracks to the user as a playable list in the chat. Use it whenever you present "
              + "specific tracks, so the user can play or queue them with one click. Don't repeat the "
              + "full list in your text reply.")]
    public string ShowTracks(
        [Description("Track ids from search_tracks, in display order.")] int[] trackIds,
        [Description("Short heading for the list.")] string? title = null)
    {
        IReadOnlyList<TrackViewModel> tracks = LoadTracks(trackIds);
        // A null title stays null; otherwise it is trimmed before being sent with the list.
        toolContext.PublishClientEvent(AiStreamEvent.ClientAction("show_tracks", tracks, title?.Trim()));
        return $"Showing {tracks.Count} track(s).";
    }

    [McpServerTool(Name = "play_smart_playlist", Destructive = false, OpenWorld = false)]
    [Description("Play a smart playlist in the user's web player, identified by id or name. mode: \"now\", "
              + "\"next\" or \"last\" as for play_tracks. At most 1000 tracks are sent to the player.")]
    public async Task<string> PlaySmartPlaylist(
        [Description("Smart playlist id from list_smart_playlists.")] int? smartPlaylistId = null,
        [Description("Smart playlist name, used when no id is given (exact match preferred, otherwise a unique partial match).")] string? name = null,
        [Description("\"now\", \"next\" or \"last\".")] string mode = "now")
    {
        // The mode is parsed before the smart playlist lookup, so a bad mode is reported first.
        string action = ToPlayAction(mode);
        var playlist = FindSmartPlaylist(smartPlaylistId, name);

        // Asks the service for one page of up to 1000 tracks; the Take below keeps the cap even if
        // the service returns more.
        TrackListViewModel result = await trackService.GetBySmartPlaylist(playlist.Id, new TrackFilter { PageSize = MaxSmartPlaylistTracks });
        // A null track list is treated as empty, which leads to the "no tracks" error rather than
        // publishing an empty action.
        var tracks = result.Tracks?.Take(MaxSmartPlaylistTracks).ToList() ?? [];
        if (tracks.Count is 0)
            throw new McpException($"The smart playlist \"{playlist.Name}\" has no tracks right now.");

        toolContext.PublishClientEvent(AiStreamEvent.ClientAction(action, tracks));
        // Only TotalMatches is read here; when it exceeds the number sent, the reply says the list
        // was cut, e.g. "first 1000 of 1500".
        int total = AiTrackList.From(result, 1).TotalMatches;
        return total > tracks.Count
            ? $"Sent the first {tracks.Count} of {total} tracks of \"{playlist.Name}\" to the player ({mode})."
            : $"Sent {tracks.Count} track(s) of \"{playlist.Name}\" to the player ({mode}).";
    }

    [McpServerTool(Name = "player_control", Destructive = false, OpenWorld = false)]
    [Description("Control the user's web player: pause, resume, toggle, stop, next or previous.")]
    public string PlayerControl(
        [Description("pause, resume, toggle, stop, next or previous.")] string command)
    {
        // Normalize yields null for any word it does not accept, which turns into the error
        // listing the six commands.
        string? normalized = AiPlayerCommand.Normalize(command)
            ?? throw new McpException("command must be one of: pause, resume, toggle, stop, next or previous.");
        // Player commands carry no tracks; the normalized command travels as the action's extra
        // value under the "player" action.
        toolContext.PublishClientEvent(AiStreamEvent.ClientAction("player", null, normalized));
        return $"Sent \"{normalized}\" to the player.";
    }

    /// <summary>
    /// A null play queue passes null tracks on to AiTrackList.From, and limit goes through the same
    /// EffectiveLimit as the library tools.
    /// </summary>
    [McpServerTool(Name = "get_play_queue", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("Get the tracks in the user's play queue. The message context says which track is playing.")]
    public AiTrackList GetPlayQueue(
        [Description("Maximum number of tracks to return.")] int? limit = null)
        => AiTrackList.From(playlistService.GetPlayQueue()?.Tracks, AiLibraryTools.EffectiveLimit(limit));

    /// <summary>
    /// Trimming and invariant lower-casing let inputs such as " Next" map to queue_next; anything
    /// else throws.
    /// </summary>
    private static string ToPlayAction(string mode) => mode.Trim().ToLowerInvariant() switch
    {
        "now" => "play_now",
        "next" => "queue_next",
        "last" => "queue_last",
        _ => throw new McpException("mode must be \"now\", \"next\" or \"last\".")
    };

    /// <summary>Resolves a smart playlist by id, or by name: exact (case-insensitive) match first, otherwise a unique partial match.</summary>
    private SmartPlaylist FindSmartPlaylist(int? smartPlaylistId, string? name)
    {
        // The list is loaded once; when an id is given it wins and name is ignored.
        var all = smartPlaylistService.GetAll().ToList();

        if (smartPlaylistId is { } id)
            return all.FirstOrDefault(p => p.Id == id)
                ?? throw new McpException($"No smart playlist with id {id}.");

        var wanted = name?.Trim() ?? string.Empty;
        if (wanted.Length is 0)
            throw new McpException("Supply smartPlaylistId or name.");

        // An exact case-insensitive match takes priority, so with "Rock" and "Rock Classics",
        // "rock" picks "Rock", while "roc" matches both partially and is reported as ambiguous
        // with their ids.
        var exact = all.Where(p => string.Equals(p.Name, wanted, System.StringComparison.CurrentCultureIgnoreCase)).ToList();
        var matches = exact.Count > 0
            ? exact
            : all.Where(p => p.Name?.Contains(wanted, System.StringComparison.CurrentCultureIgnoreCase) is true).ToList();

        return matches.Count switch
        {
            1 => matches[0],
            0 => throw new McpException($"No smart playlist named \"{wanted}\". Use list_smart_playlists to see the available ones."),
            _ => throw new McpException($"Several smart playlists match \"{wanted}\": "
                + string.Join(", ", matches.Select(p => $"\"{p.Name}\" (id {p.Id})")) + ". Ask the user which one, then pass smartPlaylistId.")
        };
    }

    /// <summary>Resolves the ids from the cache, keeping the given order.</summary>
    private IReadOnlyList<TrackViewModel> LoadTracks(int[] trackIds)
    {
        // Both bounds are checked before the cache is queried: zero ids and more than MaxTracks
        // ids are refused.
        if (trackIds.Length is 0)
            throw new McpException("Supply at least one track id.");
        if (trackIds.Length > MaxTracks)
            throw new McpException($"At most {MaxTracks} tracks per call.");

        // Duplicates are removed for the cache query; Item1 of the returned tuple holds the tracks
        // found, keyed by Id for the lookup below.
        var byId = tracksCache.GetByIdList(trackIds.Distinct().ToList()).Item1.ToDictionary(t => t.Id);
        // Walks the requested ids so the caller's order and repeats survive, skipping ids the
        // cache did not return.
        var tracks = trackIds.Where(byId.ContainsKey).Select(id => byId[id]).ToList();

        return tracks.Count is 0
            ? throw new McpException("None of the track ids exist.")
            : tracks;
    }
}
