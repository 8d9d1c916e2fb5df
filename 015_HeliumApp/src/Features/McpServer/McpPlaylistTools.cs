/*
 * Exposes playlist reading and editing as MCP tools: two read-only tools list playlists and return
 * a playlist's tracks, and two write tools create a playlist in the root folder or append tracks
 * to an existing one. Reads go straight to the playlist business layer and are reshaped into MCP
 * result records. Writes first resolve each requested track id through the track view business,
 * split the ids into known and unknown, and report the unknown ones back rather than failing on
 * them. After a successful write, the tool sets the shared playlist state's dirty flag and
 * publishes UI events through the notifier so the running app sees the change.
 */
using System.ComponentModel;
using Helium.App.Infrastructure.Events;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using ModelContextProtocol;
using ModelContextProtocol.Server;

namespace Helium.App.Features.McpServer;

/// <summary>
/// MCP tools for reading and modifying playlists.
/// </summary>
[McpServerToolType]
public sealed class McpPlaylistTools
{
    /// <summary>
    /// The playlist root folder.
    /// </summary>
    private const int RootFolderId = -1;

    /// <summary>
    /// Upper bound on track ids accepted in one create or add call; longer arrays are rejected
    /// before any track lookup happens.
    /// </summary>
    private const int MaxPlaylistTracks = 5000;

    private readonly IPlaylistBusiness _playlistBusiness;
    private readonly ITrackViewBusiness _trackViewBusiness;
    private readonly Dal.Interfaces.IHeliumPlaylistState _playlistState;
    private readonly IMcpUiNotifier _uiNotifier;
    private readonly McpServerSettings _settings;

    public McpPlaylistTools(
        IPlaylistBusiness playlistBusiness,
        ITrackViewBusiness trackViewBusiness,
        Dal.Interfaces.IHeliumPlaylistState playlistState,
        IMcpUiNotifier uiNotifier,
        McpServerSettings settings)
    {
        _playlistBusiness = playlistBusiness;
        _trackViewBusiness = trackViewBusiness;
        _playlistState = playlistState;
        _uiNotifier = uiNotifier;
        _settings = settings;
    }

    [McpServerTool(Name = "list_playlists", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("List the user's playlists with their ids and track counts.")]
    public async Task<IReadOnlyList<McpPlaylistInfo>> ListPlaylists()
    {
        var playlists = await _playlistBusiness.GetPlaylistsAsync();
        return playlists
            .Select(p => new McpPlaylistInfo(p.PlaylistId, p.Name ?? string.Empty, p.FolderId, p.Count))
            .ToList();
    }

    [McpServerTool(Name = "get_playlist_tracks", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("Get the tracks in a playlist, in playlist order.")]
    public async Task<McpTrackList> GetPlaylistTracks(
        [Description("Playlist id from list_playlists.")] int playlistId,
        [Description("Maximum number of tracks to return.")] int? limit = null)
    {
        // The whole playlist is fetched here, and the cap below only trims what is passed on to
        // the result.
        var tracks = await _playlistBusiness.GetTracksForPlaylistAsync(playlistId, false);
        // The caller's limit falls back to MaxResults and is forced into 1..MaxResults; with
        // MaxResults 200, a limit of 0 becomes 1, 500 becomes 200, and null gives 200.
        var cap = Math.Clamp(limit ?? _settings.MaxResults, 1, _settings.MaxResults);
        return McpTrackList.From(tracks, cap);
    }

    [McpServerTool(Name = "create_playlist", Destructive = false, Idempotent = false, OpenWorld = false)]
    [Description("Create a new playlist in Helium's playlist root folder and add the given tracks in order.")]
    public async Task<McpPlaylistCreated> CreatePlaylist(
        [Description("Name of the new playlist.")] string name,
        [Description("Track ids to add, in the desired order.")] int[] trackIds)
    {
        // A null name becomes empty, so null, empty and whitespace-only names all hit the same
        // required-name error.
        var playlistName = name?.Trim() ?? string.Empty;
        if (playlistName.Length == 0)
            throw new McpException("Playlist name is required.");
        // An empty array passes both checks here, so an empty playlist can be created.
        if (trackIds.Length > MaxPlaylistTracks)
            throw new McpException($"At most {MaxPlaylistTracks} tracks per playlist.");

        // Known keeps input order and duplicates; for ids [5, 9, 5, 7] with 9 missing from the
        // library, known is [5, 5, 7].
        var known = trackIds.Where(id => _trackViewBusiness.GetTrackById(id) != null).ToList();
        // Except already yields distinct values, so for the example above unknown is [9].
        var unknown = trackIds.Except(known).Distinct().ToList();

        // The playlist is created before any tracks are added, so it exists and its id is returned
        // even when every id was unknown.
        var playlistId = _playlistBusiness.CreatePlaylist(playlistName, RootFolderId, false);
        if (known.Count > 0)
            _playlistBusiness.AddTracksFromDetailIds(playlistId, known);

        // The dirty flag and events are raised once the playlist exists, and both events fire
        // because the app sees a creation plus an add.
        _playlistState.IsDirty = true;
        await _uiNotifier.PublishAsync(new PlaylistCreatedEvent());
        await _uiNotifier.PublishAsync(new ItemsAddedToPlaylistEvent());

        // The reported count is known.Count, which includes duplicate ids.
        return new McpPlaylistCreated(playlistId, playlistName, known.Count, unknown);
    }

    [McpServerTool(Name = "add_to_playlist", Destructive = false, Idempotent = false, OpenWorld = false)]
    [Description("Add tracks to the end of an existing playlist, in the given order.")]
    public async Task<McpPlaylistTracksAdded> AddToPlaylist(
        [Description("Playlist id from list_playlists.")] int playlistId,
        [Description("Track ids to add, in the desired order.")] int[] trackIds)
    {
        // Unlike create_playlist, an empty id list is an error here because there is nothing to
        // add.
        if (trackIds.Length == 0)
            throw new McpException("Supply at least one track id.");
        if (trackIds.Length > MaxPlaylistTracks)
            throw new McpException($"At most {MaxPlaylistTracks} tracks per call.");

        // The playlist is found by scanning the full list, which both confirms it exists and
        // supplies the name for the result.
        var playlists = await _playlistBusiness.GetPlaylistsAsync();
        var playlist = playlists.FirstOrDefault(p => p.PlaylistId == playlistId)
                       ?? throw new McpException($"No playlist with id {playlistId}. Use list_playlists.");

        var tracks = new List<Models.Types.HeliumTrack>();
        var unknown = new List<int>();
        // Order and duplicates are kept in tracks; unknown may collect the same id twice and is
        // deduplicated only in the return value.
        foreach (var id in trackIds)
        {
            var track = _trackViewBusiness.GetTrackById(id);
            if (track != null)
                tracks.Add(track);
            else
                unknown.Add(id);
        }
        // If nothing resolves, the call fails before the playlist is touched, so no dirty flag or
        // event is raised.
        if (tracks.Count == 0)
            throw new McpException("None of the track ids exist in the library.");

        var added = await _playlistBusiness.AddTracksToPlaylistAsync(playlistId, tracks);
        // A false result becomes an MCP error, which also skips the dirty flag and the UI event
        // below.
        if (!added)
            throw new McpException("Helium could not add the tracks to the playlist.");

        _playlistState.IsDirty = true;
        await _uiNotifier.PublishAsync(new ItemsAddedToPlaylistEvent());

        return new McpPlaylistTracksAdded(playlistId, playlist.Name ?? string.Empty, tracks.Count, unknown.Distinct().ToList());
    }
}
