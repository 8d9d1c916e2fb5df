/*
 * Exposes MCP tools for listing, reading, creating and extending the user's playlists and smart
 * playlists. The tools that read or extend by id first check that id against the service's GetAll,
 * then fetch tracks through the track service and shape them with AiTrackList. The writing tools
 * check names and track counts, call the playlist or smart playlist service, and then publish
 * "playlists_changed" or "smart_playlists_changed" so the client can refresh. Smart playlist
 * creation maps the tool's arguments onto AiSmartPlaylistCriteria and builds the stored filter
 * with AiSmartPlaylistBuilder. All failures reach the model as McpException.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using ModelContextProtocol;
using ModelContextProtocol.Server;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// Holds no state of its own; each call asks the services again, so existence checks reflect their
/// data at call time.
/// </summary>
[McpServerToolType]
public sealed class AiPlaylistTools(IPlaylistService playlistService, ISmartPlaylistService smartPlaylistService,
    ITrackService trackService, IAiToolContext toolContext)
{
    /// <summary>Per-call cap for creating or extending playlists.</summary>
    public const int MaxTracksPerCall = 500;

    /// <summary>Hard cap on tracks from one smart playlist evaluation, enforced in code.</summary>
    private const int MaxSmartPlaylistTracks = 9_999;

    [McpServerTool(Name = "list_playlists", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("List the user's playlists with their track counts.")]
    public IReadOnlyList<AiPlaylistSummary> ListPlaylists()
        => [.. playlistService.GetAll().Select(AiPlaylistSummary.From)];

    [McpServerTool(Name = "get_playlist_tracks", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("Get the tracks of a playlist by id (from list_playlists).")]
    public AiTrackList GetPlaylistTracks(
        [Description("Playlist id from list_playlists.")] int playlistId,
        [Description("Maximum number of tracks to return.")] int? limit = null)
    {
        EnsureOwnPlaylist(playlistId);
        // The service is asked for a single page of 200 tracks; the caller's limit then applies
        // through EffectiveLimit on top of that page.
        return AiTrackList.From(trackService.GetByPlaylist(playlistId, new TrackFilter { PageSize = 200 }), AiLibraryTools.EffectiveLimit(limit));
    }

    [McpServerTool(Name = "create_playlist", Destructive = false, OpenWorld = false)]
    [Description("Create a new playlist for the user, optionally with tracks. Returns the new playlist.")]
    public AiPlaylistSummary CreatePlaylist(
        [Description("Playlist name.")] string name,
        [Description("Track ids from search_tracks to add, in order.")] int[]? trackIds = null)
    {
        // Blank or whitespace-only names are refused; accepted names are trimmed before saving.
        if (string.IsNullOrWhiteSpace(name))
            throw new McpException("Supply a playlist name.");

        // A null list counts as empty. The size check runs before the playlist is created, so an
        // oversize request leaves no empty playlist behind.
        ValidateTrackCount(trackIds ?? System.Array.Empty<int>());

        var playlist = playlistService.Add(new NewPlaylistOrFolderRequest { Name = name.Trim() });
        // Tracks are added only when ids were given; the ids are passed as they are, without an
        // existence check here.
        if (trackIds is { Length: > 0 })
            playlistService.AddTracks([.. trackIds], playlist.Id);

        toolContext.PublishClientEvent(AiStreamEvent.ClientAction("playlists_changed"));
        // TrackCount is set to the number of ids passed, duplicates included: three ids give
        // TrackCount 3.
        return AiPlaylistSummary.From(playlist) with { TrackCount = trackIds?.Length ?? 0 };
    }

    [McpServerTool(Name = "add_to_playlist", Destructive = false, OpenWorld = false)]
    [Description("Add tracks to the end of one of the user's existing playlists (id from list_playlists).")]
    public string AddToPlaylist(
        [Description("Playlist id from list_playlists.")] int playlistId,
        [Description("Track ids from search_tracks to add, in order.")] int[] trackIds)
    {
        // The playlist id is checked first, so an unknown playlist is reported before any problem
        // with the track list.
        EnsureOwnPlaylist(playlistId);

        // ValidateTrackCount checks only the upper bound, so an empty list is refused here.
        if (trackIds.Length is 0)
            throw new McpException("Supply at least one track id.");
        ValidateTrackCount(trackIds);

        playlistService.AddTracks([.. trackIds], playlistId);
        toolContext.PublishClientEvent(AiStreamEvent.ClientAction("playlists_changed"));
        // The count reports the ids passed in, not a count re-read from the playlist.
        return $"Added {trackIds.Length} track(s).";
    }

    [McpServerTool(Name = "list_smart_playlists", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("List the smart (rule-based) playlists. Use get_smart_playlist_tracks for their current tracks.")]
    public IReadOnlyList<AiSmartPlaylistSummary> ListSmartPlaylists()
        => [.. smartPlaylistService.GetAll().Select(p => new AiSmartPlaylistSummary(p.Id, p.Name ?? string.Empty))];

    [McpServerTool(Name = "get_smart_playlist_tracks", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("Get the tracks currently matching a smart playlist (id from list_smart_playlists). "
        + "To play it, pass the ids to play_tracks.")]
    public async Task<AiTrackList> GetSmartPlaylistTracks(
        [Description("Smart playlist id from list_smart_playlists.")] int smartPlaylistId,
        [Description("Maximum number of tracks to return.")] int? limit = null)
    {
        // Unknown ids fail here before the smart playlist is evaluated.
        if (smartPlaylistService.GetAll().All(p => p.Id != smartPlaylistId))
            throw new McpException($"No smart playlist with id {smartPlaylistId}.");

        // Evaluation is capped at 9,999 tracks; the caller's limit is applied afterwards through
        // EffectiveLimit.
        return AiTrackList.From(await trackService.GetBySmartPlaylist(smartPlaylistId, new TrackFilter { PageSize = MaxSmartPlaylistTracks }), AiLibraryTools.EffectiveLimit(limit));
    }

    [McpServerTool(Name = "create_smart_playlist", Destructive = false, OpenWorld = false)]
    [Description("Create a smart playlist in the user's smart playlist root folder. All criteria are "
        + "combined with AND; text criteria match partially. It is re-evaluated whenever it is played, "
        + "so new matching tracks are included automatically, and it can be edited later in Helium.")]
    public async Task<AiSmartPlaylistCreated> CreateSmartPlaylist(
        [Description("Name of the new smart playlist.")] string name,
        [Description("Artist name (partial match).")] string? artist = null,
        [Description("Track title (partial match).")] string? title = null,
        [Description("Album name (partial match).")] string? album = null,
        [Description("Genre (partial match).")] string? genre = null,
        [Description("Country of the track's artist, e.g. \"Sweden\". Use list_countries for the stored names.")] string? country = null,
        [Description("Earliest release year, inclusive.")] int? yearFrom = null,
        [Description("Latest release year, inclusive.")] int? yearTo = null,
        [Description("Minimum BPM, inclusive.")] int? bpmMin = null,
        [Description("Maximum BPM, inclusive.")] int? bpmMax = null,
        [Description("Minimum rating in stars (0-5); 5 = only 5-star tracks.")] double? minRating = null,
        [Description("Minimum temperature (energy level 1-10).")] int? temperatureMin = null,
        [Description("Maximum temperature (energy level 1-10).")] int? temperatureMax = null,
        [Description("Only the user's favourite (heart-marked) tracks.")] bool favouriteTracks = false,
        [Description("Only tracks by the user's favourite artists.")] bool favouriteArtists = false,
        [Description("Only tracks on the user's favourite albums.")] bool favouriteAlbums = false,
        [Description("Optional maximum number of tracks in the playlist.")] int? maxTracks = null,
        [Description("With maxTracks: which tracks to keep. One of: Random, HighestRating, LowestRating, MostPlayed, LeastPlayed, MostRecentlyPlayed, LeastRecentlyPlayed, MostRecentlyAdded, LeastRecentlyAdded, Artist, Album, Title, Genre")] string selectedBy = "Random")
    {
        // Names are unique case-insensitively in the current culture: if "Chill" exists, "chill"
        // is refused.
        var playlistName = name.Trim();
        if (playlistName.Length is 0)
            throw new McpException("Smart playlist name is required.");
        if (smartPlaylistService.GetAll().Any(p => string.Equals(p.Name, playlistName, System.StringComparison.CurrentCultureIgnoreCase)))
            throw new McpException($"A smart playlist named \"{playlistName}\" already exists.");

        SmartPlaylistContainer filter;
        // Builder errors of type ArgumentException become McpException, so their message reaches
        // the model as a tool error; other exceptions pass through unchanged.
        try
        {
            filter = AiSmartPlaylistBuilder.Build(new AiSmartPlaylistCriteria
            {
                Artist = artist,
                Title = title,
                Album = album,
                Genre = genre,
                Country = country,
                YearFrom = yearFrom,
                YearTo = yearTo,
                BpmMin = bpmMin,
                BpmMax = bpmMax,
                MinRating = minRating,
                TemperatureMin = temperatureMin,
                TemperatureMax = temperatureMax,
                FavouriteTracks = favouriteTracks,
                FavouriteArtists = favouriteArtists,
                FavouriteAlbums = favouriteAlbums,
                MaxTracks = maxTracks,
                SelectedBy = selectedBy
            });
        }
        catch (System.ArgumentException ex) { throw new McpException(ex.Message); }

        // The playlist is saved before it is evaluated; the evaluation only supplies the match
        // count for the reply.
        var created = smartPlaylistService.Create(playlistName, filter);
        var result = await trackService.GetBySmartPlaylist(created.Id, new TrackFilter { PageSize = MaxSmartPlaylistTracks });
        toolContext.PublishClientEvent(AiStreamEvent.ClientAction("smart_playlists_changed"));
        // Only TotalMatches is read from the evaluation, so the reply gives the match count
        // without the tracks.
        return new AiSmartPlaylistCreated(created.Id, playlistName, AiTrackList.From(result, 1).TotalMatches);
    }

    private void EnsureOwnPlaylist(int playlistId)
    {
        // Any id absent from GetAll is refused, whatever the caller passes.
        if (playlistService.GetAll().All(p => p.Id != playlistId))
            throw new McpException($"No playlist with id {playlistId}.");
    }

    private static void ValidateTrackCount(int[] trackIds)
    {
        // Only the upper bound is enforced: 500 ids pass and 501 fail.
        if (trackIds.Length > MaxTracksPerCall)
            throw new McpException($"At most {MaxTracksPerCall} tracks per call.");
    }
}
