/*
 * Exposes smart playlists to MCP clients: list them, create one from search criteria, and queue
 * one for playback. Creating a playlist validates the name and criteria and turns them into search
 * holders through McpSearchQueryBuilder. Each holder is mapped onto the shared SearchFieldTypes
 * instances and wrapped with a limiter in a SmartPlaylistContainer, which is stored as JSON. The
 * new playlist's id is then found by re-reading the playlist list. Playing a playlist looks it up
 * by id or name, resolves its tracks from the stored container, caps their number and hands them
 * to the playback service. Failures reach the client as McpException messages.
 */
using System.ComponentModel;
using System.Text.Json;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Business.Interfaces;
using ModelContextProtocol;
using ModelContextProtocol.Server;

namespace Helium.App.Features.McpServer;

/// <summary>A smart playlist as exposed to the MCP client.</summary>
public sealed record McpSmartPlaylistInfo(int Id, string Name, string Folder, bool Shared);

/// <summary>Result of creating a smart playlist.</summary>
public sealed record McpSmartPlaylistCreated(int SmartPlaylistId, string Name, int MatchingTracks);

/// <summary>
/// Smart (rule-based) playlist tools. A smart playlist's track set is resolved on
/// demand from its stored criteria, so new library tracks that match it are included
/// automatically.
/// </summary>
[McpServerToolType]
public sealed class McpSmartPlaylistTools
{
    // -1 = Helium's root smart playlist folder.
    private const int RootFolderId = -1;
    /// <summary>
    /// Stored as the limiter's Number when maxTracks is omitted; UseLimitor is false in that case,
    /// so the number is not applied.
    /// </summary>
    private const int DefaultLimitNumber = 25;
    /// <summary>
    /// Cap on tracks handed to playback: a playlist matching 12000 tracks queues 5000, and 5000 is
    /// the count reported back.
    /// </summary>
    private const int MaxQueueTracks = 5000;

    /// <summary>
    /// Allow-list checked in BuildLimiter after Enum.TryParse, which accepts any member name or
    /// number of LimitToSelectedByType; SelectableByList spells out the same names for the client,
    /// so change both together.
    /// </summary>
    private static readonly LimitToSelectedByType[] SelectableBy =
    [
        LimitToSelectedByType.Random,
        LimitToSelectedByType.HighestRating,
        LimitToSelectedByType.LowestRating,
        LimitToSelectedByType.MostPlayed,
        LimitToSelectedByType.LeastPlayed,
        LimitToSelectedByType.MostRecentlyPlayed,
        LimitToSelectedByType.LeastRecentlyPlayed,
        LimitToSelectedByType.MostRecentlyAdded,
        LimitToSelectedByType.LeastRecentlyAdded,
        LimitToSelectedByType.Artist,
        LimitToSelectedByType.Album,
        LimitToSelectedByType.Title,
        LimitToSelectedByType.Genre
    ];

    /// <summary>
    /// A const so it can be concatenated into the selectedBy Description attribute as well as into
    /// error messages.
    /// </summary>
    private const string SelectableByList =
        "Random, HighestRating, LowestRating, MostPlayed, LeastPlayed, MostRecentlyPlayed, " +
        "LeastRecentlyPlayed, MostRecentlyAdded, LeastRecentlyAdded, Artist, Album, Title, Genre";

    private readonly IPlaylistBusiness _playlistBusiness;
    private readonly ITrackViewBusiness _trackViewBusiness;
    private readonly IQueryEngine _queryEngine;
    private readonly IMcpPlaybackService _playback;
    private readonly IMcpUiNotifier _uiNotifier;

    public McpSmartPlaylistTools(IPlaylistBusiness playlistBusiness, ITrackViewBusiness trackViewBusiness,
        IQueryEngine queryEngine, IMcpPlaybackService playback, IMcpUiNotifier uiNotifier)
    {
        _playlistBusiness = playlistBusiness;
        _trackViewBusiness = trackViewBusiness;
        _queryEngine = queryEngine;
        _playback = playback;
        _uiNotifier = uiNotifier;
    }

    [McpServerTool(Name = "list_smart_playlists", ReadOnly = true, Idempotent = true, OpenWorld = false), Description(
        "List the user's smart playlists (rule-based playlists whose tracks are resolved " +
        "from criteria) with ids and folders.")]
    public async Task<IReadOnlyList<McpSmartPlaylistInfo>> ListSmartPlaylists()
    {
        // Grouping by FolderId keeps the first name per id, so duplicate folder rows don't make
        // ToDictionary throw; a null name becomes empty.
        var folders = (await _playlistBusiness.GetSmartPlaylistFoldersAsync())
            .GroupBy(f => f.FolderId)
            .ToDictionary(g => g.Key, g => g.First().FolderName ?? string.Empty);

        var playlists = await _playlistBusiness.GetSmartPlaylistsAsync();
        // A playlist whose FolderId is not in the folder map gets an empty Folder; results are
        // sorted by name, ignoring case, under the current culture.
        return playlists.Select(p => new McpSmartPlaylistInfo(
                p.PlaylistId,
                p.Name ?? string.Empty,
                folders.GetValueOrDefault(p.FolderId, string.Empty),
                p.Shared))
            .OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
    }

    [McpServerTool(Name = "create_smart_playlist", Destructive = false, Idempotent = false, OpenWorld = false), Description(
        "Create a smart playlist in Helium's smart playlist root folder. All criteria are " +
        "combined with AND; text criteria match partially. The playlist is re-evaluated " +
        "whenever it is opened or played, so new matching tracks are included automatically. " +
        "It can be edited later in Helium's smart playlist editor.")]
    public async Task<McpSmartPlaylistCreated> CreateSmartPlaylist(
        [Description("Name of the new smart playlist.")]
        string name,
        [Description("Artist name (partial match).")]
        string? artist = null,
        [Description("Track title (partial match).")]
        string? title = null,
        [Description("Album name (partial match).")]
        string? album = null,
        [Description("Genre (partial match).")]
        string? genre = null,
        [Description("Earliest release year, inclusive.")]
        int? yearFrom = null,
        [Description("Latest release year, inclusive.")]
        int? yearTo = null,
        [Description("Minimum BPM, inclusive.")]
        int? bpmMin = null,
        [Description("Maximum BPM, inclusive.")]
        int? bpmMax = null,
        [Description("Minimum rating in stars (0-5); 5 = only 5-star tracks.")]
        double? minRating = null,
        [Description("Minimum temperature (energy level 1-10).")]
        int? temperatureMin = null,
        [Description("Maximum temperature (energy level 1-10).")]
        int? temperatureMax = null,
        [Description("Optional maximum number of tracks in the playlist.")]
        int? maxTracks = null,
        [Description("With maxTracks: which tracks to keep. One of: " + SelectableByList)]
        string? selectedBy = "Random")
    {
        // A null, empty or whitespace-only name is rejected; the trimmed name is the one stored
        // and checked.
        var playlistName = name?.Trim() ?? string.Empty;
        if (playlistName.Length == 0)
            throw new McpException("Smart playlist name is required.");

        // Duplicates are checked only among names in the root folder, ignoring case, so "Rock" is
        // refused when "rock" exists there.
        var siblingNames = await _playlistBusiness.GetSmartPlaylistNamesInFolderAsync(RootFolderId);
        if (siblingNames.Any(n => string.Equals(n, playlistName, StringComparison.CurrentCultureIgnoreCase)))
            throw new McpException($"A smart playlist named \"{playlistName}\" already exists.");

        var criteria = new McpSearchCriteria
        {
            Artist = artist,
            Title = title,
            Album = album,
            Genre = genre,
            YearFrom = yearFrom,
            YearTo = yearTo,
            BpmMin = bpmMin,
            BpmMax = bpmMax,
            MinRating = minRating,
            TemperatureMin = temperatureMin,
            TemperatureMax = temperatureMax
        };

        List<AdvancedSearchFieldHolder> holders;
        try
        {
            // The builder signals bad criteria with ArgumentException; rethrowing it as
            // McpException passes its message to the client.
            holders = McpSearchQueryBuilder.Build(criteria);
        }
        catch (ArgumentException argEx)
        {
            throw new McpException(argEx.Message);
        }

        // If the builder returns no holders, for example when every criterion is null, the
        // playlist is refused.
        if (holders.Count == 0)
            throw new McpException("Supply at least one criterion.");

        // BuildLimiter throws McpException for a bad selectedBy or maxTracks, so nothing is stored
        // in that case.
        var container = new SmartPlaylistContainer
        {
            Items = holders.Select(ToEditorHolder).ToList(),
            Limiter = BuildLimiter(maxTracks, selectedBy)
        };

        // The serialized container is what gets stored. The same in-memory container is also
        // evaluated below to count matches, so the count does not come from re-reading the stored
        // playlist.
        var json = JsonSerializer.Serialize(container);
        _playlistBusiness.CreateSmartPlaylist(playlistName, json, RootFolderId);

        // The create call's result is not used, so the id is recovered by taking the root-folder
        // playlist with this name that has the highest id; if none is found, -1 is returned.
        var created = (await _playlistBusiness.GetSmartPlaylistsAsync())
            .Where(p => p.FolderId == RootFolderId
                        && string.Equals(p.Name, playlistName, StringComparison.CurrentCultureIgnoreCase))
            .MaxBy(p => p.PlaylistId);

        var tracks = await _trackViewBusiness.GetSmartPlaylistTracksBySmp(container, _queryEngine);
        // The UI is notified after the match count has been computed.
        await _uiNotifier.PublishAsync<SmartPlaylistCreatedEvent>(new SmartPlaylistCreatedEvent());

        return new McpSmartPlaylistCreated(created?.PlaylistId ?? -1, playlistName, tracks.Count);
    }

    [McpServerTool(Name = "play_smart_playlist", Destructive = false, Idempotent = false, OpenWorld = false), Description(
        "Play a smart playlist in Helium, identified by id or name. position: \"now\" = replace playback and start playing immediately; " +
        "\"next\" = queue after the current track; \"last\" = add to the end of the queue.")]
    public async Task<McpQueueResult> PlaySmartPlaylist(
        [Description("Smart playlist id from list_smart_playlists.")]
        int? smartPlaylistId = null,
        [Description("Smart playlist name, used when no id is given (exact match preferred, otherwise a unique partial match).")]
        string? name = null,
        [Description("now, next or last.")] string position = "now")
    {
        // A null or unknown position fails to parse and is reported with the allowed values.
        if (!Enum.TryParse(position?.Trim(), ignoreCase: true, out McpQueuePosition queuePosition))
            throw new McpException("position must be now, next or last.");

        // Throws McpException when nothing matches or when the name is ambiguous.
        var playlist = await FindSmartPlaylistAsync(smartPlaylistId, name);

        // Tracks are resolved from the stored criteria on each call, so tracks added to the
        // library since creation are included.
        var container = await _playlistBusiness.GetSmartPlaylistByIdAsync(playlist.PlaylistId);
        var tracks = await _trackViewBusiness.GetSmartPlaylistTracksBySmp(container, _queryEngine);

        if (tracks.Count == 0)
            throw new McpException($"Smart playlist \"{playlist.Name}\" has no matching tracks.");

        var queued = tracks.Take(MaxQueueTracks).ToList();

        try
        {
            // The playback service's InvalidOperationException is rethrown as McpException so its
            // message reaches the client.
            await _playback.QueueAsync(queued, queuePosition);
        }
        catch (InvalidOperationException ex)
        {
            throw new McpException(ex.Message);
        }

        // Any position other than Now or Next gets the end-of-queue wording.
        var message = queuePosition switch
        {
            McpQueuePosition.Now => $"Playing smart playlist \"{playlist.Name}\" ({queued.Count} tracks).",
            McpQueuePosition.Next => $"Smart playlist \"{playlist.Name}\" ({queued.Count} tracks) queued to play next.",
            _ => $"Smart playlist \"{playlist.Name}\" ({queued.Count} tracks) added to the end of the queue."
        };

        return new McpQueueResult(queuePosition.ToString(), queued.Count, Array.Empty<int>(), message);
    }

    /// <summary>
    /// An id takes precedence, and the name is ignored when an id is given. Name lookup compares
    /// ignoring case under the current culture.
    /// </summary>
    private async Task<HeliumPlaylist> FindSmartPlaylistAsync(int? id, string? name)
    {
        var playlists = await _playlistBusiness.GetSmartPlaylistsAsync();

        if (id is not null)
            return playlists.FirstOrDefault(p => p.PlaylistId == id.Value)
                   ?? throw new McpException($"No smart playlist with id {id.Value}.");

        var wanted = name?.Trim() ?? string.Empty;
        if (wanted.Length == 0)
            throw new McpException("Supply smartPlaylistId or name.");

        // Exact matches win over partial ones. With "Rock" and "Rock Classics", "rock" resolves to
        // "Rock", while "roc" matches both and throws with both ids listed. Two exact matches with
        // the same name also throw.
        var exact = playlists.Where(p => string.Equals(p.Name, wanted, StringComparison.CurrentCultureIgnoreCase)).ToList();
        var matches = exact.Count > 0
            ? exact
            : playlists.Where(p => p.Name?.Contains(wanted, StringComparison.CurrentCultureIgnoreCase) ?? false).ToList();

        return matches.Count switch
        {
            0 => throw new McpException($"No smart playlist named \"{wanted}\". Use list_smart_playlists to see the available ones."),
            1 => matches[0],
            _ => throw new McpException($"Several smart playlists match \"{wanted}\": " +
                                        string.Join(", ", matches.Select(p => $"\"{p.Name}\" (id {p.PlaylistId})")) +
                                        ". Ask the user which one, then pass smartPlaylistId.")
        };
    }

    /// <summary>
    /// selectedBy is validated even without maxTracks, so passing null explicitly is refused rather
    /// than falling back to the "Random" default.
    /// </summary>
    private static SmartPlaylistLimiter BuildLimiter(int? maxTracks, string? selectedBy)
    {
        if (!Enum.TryParse(selectedBy?.Trim(), ignoreCase: true, out LimitToSelectedByType selector)
            || !SelectableBy.Contains(selector))
        {
            throw new McpException($"selectedBy must be one of: {SelectableByList}.");
        }

        // Zero or negative limits are refused; a null maxTracks disables the limiter.
        if (maxTracks is { } max && max < 1)
            throw new McpException("maxTracks must be 1 or greater.");

        return new SmartPlaylistLimiter
        {
            UseLimitor = maxTracks is not null,
            Number = maxTracks ?? DefaultLimitNumber,
            LimitToType = LimitToType.Songs,
            LimitToSelectedByType = selector
        };
    }

    // Resolve the holder's field and combine type onto the canonical SearchFieldTypes instances.
    private static AdvancedSearchFieldHolder ToEditorHolder(AdvancedSearchFieldHolder holder)
    {
        // The holder is changed in place and returned. Fields are matched by DbField ignoring
        // case, and combine types by CombineType; when no match is found, the builder's own
        // instance is kept.
        var field = SearchFieldTypes.SearchFields.FirstOrDefault(f =>
            string.Equals(f.DbField, holder.AdvancedSearchField.DbField, StringComparison.OrdinalIgnoreCase));

        var combine = SearchFieldTypes.ExpressionSeparatorFields.FirstOrDefault(c =>
            c.CombineType == holder.ExpressionCombineField.CombineType);

        holder.AdvancedSearchField = field ?? holder.AdvancedSearchField;
        holder.ExpressionCombineField = combine ?? holder.ExpressionCombineField;
        return holder;
    }
}
