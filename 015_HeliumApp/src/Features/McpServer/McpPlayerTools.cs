/*
 * Exposes three MCP tools over the play queue and player. play_tracks resolves the given ids
 * through the track view business layer and hands the found tracks to the playback service.
 * player_control maps a loosely worded action onto a player action and then reports the resulting
 * playing state. get_now_playing reads that state directly, clamping the requested count to 0
 * through 50, so 100 yields 50. Input errors are thrown as McpException before the playback
 * service is called, and RunAsync rewraps InvalidOperationException from the queue and control
 * calls the same way.
 */
using System.ComponentModel;
using Helium.Business.Interfaces;
using ModelContextProtocol;
using ModelContextProtocol.Server;

namespace Helium.App.Features.McpServer;

/// <summary>MCP tools that drive Helium's play queue and player</summary>
[McpServerToolType]
public sealed class McpPlayerTools(ITrackViewBusiness trackViewBusiness, IMcpPlaybackService playback)
{
    /// <summary>
    /// Upper bound on ids per play_tracks call, checked before any lookup, so 1001 ids are rejected
    /// outright.
    /// </summary>
    private const int MaxQueueTracks = 1000;
    /// <summary>
    /// Default count of upcoming tracks returned, and one tenth of the most that get_now_playing
    /// allows.
    /// </summary>
    private const int UpNextCount = 5;

    /// <summary>Adds tracks to the play queue, at the requested position.</summary>
    [McpServerTool(Name = "play_tracks", Destructive = false, Idempotent = false, OpenWorld = false)]
    [Description(
        "Add tracks to Helium's play queue. position: \"now\" = insert them next and start playing the first one immediately; \"next\" = insert them after the current track without interrupting playback; \"last\" = add them to the end of the queue. Tracks keep the given order.")]
    public async Task<McpQueueResult> PlayTracks(
        [Description("Track ids from search_tracks, in the desired order.")]
        int[] trackIds,
        [Description("now, next or last.")]
        string position = "next")
    {
        // Parsing is trimmed and case-insensitive, so " Now " is accepted; a null position fails
        // the parse and gets the same error.
        if (!Enum.TryParse(position?.Trim(), true, out McpQueuePosition queuePosition))
        {
            throw new McpException("position must be now, next or last.");
        }

        if (trackIds.Length == 0)
        {
            throw new McpException("Supply at least one track id.");
        }

        if (trackIds.Length > MaxQueueTracks)
        {
            throw new McpException($"At most {MaxQueueTracks} tracks per call.");
        }

        var tracks = new List<Models.Types.HeliumTrack>();
        var unknown = new List<int>();

        // Each id is looked up in the given order, so a duplicate id is queued twice; ids with no
        // track are collected and reported instead of failing the call, unless none resolve.
        foreach (var trackId in trackIds)
        {
            var track = trackViewBusiness.GetTrackById(trackId);

            if (track is null)
            {
                unknown.Add(trackId);
                continue;
            }

            tracks.Add(track);
        }

        if (tracks.Count == 0)
        {
            throw new McpException("None of the track ids exist in the library.");
        }

        await RunAsync(() => playback.QueueAsync(tracks, queuePosition));

        // For now, the first resolved track is the one that starts: three found tracks give
        // "Playing "Artist - Title"; 2 more track(s) queued after it."
        var message = queuePosition switch
        {
            McpQueuePosition.Now =>
                $"Playing \"{tracks[0].Artist} - {tracks[0].Title}\"; {tracks.Count - 1} more track(s) queued after it.",
            McpQueuePosition.Next =>
                $"{tracks.Count} track(s) queued to play next.",
            _ =>
                $"{tracks.Count} track(s) added to the end of the queue."
        };

        return new McpQueueResult(queuePosition.ToString(), tracks.Count, unknown, message);
    }

    /// <summary>Plays, pauses, toggles, skips or stops playback.</summary>
    [McpServerTool(Name = "player_control", Destructive = false, Idempotent = false, OpenWorld = false)]
    [Description(
        "Control Helium's player: play, pause, toggle (play/pause), next, previous or stop. Returns what is playing afterwards.")]
    public async Task<McpNowPlaying> PlayerControl(
        [Description("play, pause, toggle, next, previous or stop.")]
        string action)
    {
        // Besides the documented names, the aliases resume, playpause, play/pause, skip, prev and
        // back are accepted; the throw inside the switch rejects anything else, including null,
        // before the player is touched.
        var playerAction = (action?.Trim().ToLowerInvariant()) switch
        {
            "play" or "resume" => McpPlayerAction.Play,
            "pause" => McpPlayerAction.Pause,
            "toggle" or "playpause" or "play/pause" => McpPlayerAction.TogglePlayPause,
            "next" or "skip" => McpPlayerAction.Next,
            "prev" or "back" or "previous" => McpPlayerAction.Previous,
            "stop" => McpPlayerAction.Stop,
            _ => throw new McpException("action must be play, pause, toggle, next, previous or stop."),
        };

        await RunAsync(() => playback.ControlAsync(playerAction));

        // This is read only after the control call has completed, so the result reflects the
        // player after the action.
        return await playback.GetNowPlayingAsync(UpNextCount);
    }

    /// <summary>What is currently playing, the position and the next tracks in the queue.</summary>
    [McpServerTool(Name = "get_now_playing", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description(
        "What Helium is playing: player state, current track, position and the next tracks in the play queue.")]
    public Task<McpNowPlaying> GetNowPlaying(
        [Description("How many upcoming queue tracks to include.")]
        int upNext = UpNextCount) =>
        playback.GetNowPlayingAsync(Math.Clamp(upNext, 0, UpNextCount * 10));

    /// <summary>
    /// Turns an InvalidOperationException from the playback service into an McpException carrying
    /// the same message; other exception types pass through unchanged.
    /// </summary>
    private static async Task RunAsync(Func<Task> action)
    {
        try
        {
            await action();
        }
        catch (InvalidOperationException ex)
        {
            throw new McpException(ex.Message);
        }
    }
}
