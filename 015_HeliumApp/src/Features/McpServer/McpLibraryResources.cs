/*
 * Publishes three read-only MCP resources: a statistics overview, all playlists and all genre
 * names. Each handler fetches data from an injected business service and returns it serialized as
 * a JSON string. The genres resource is synchronous and the other two are awaited.
 */
using System.ComponentModel;
using System.Linq;
using System.Text.Json;

using Helium.Business.Interfaces;

using ModelContextProtocol.Server;

namespace Helium.App.Features.McpServer;

/// <summary>
/// MCP resources exposing Helium's library for browsing/attaching without a tool call.
/// </summary>
[McpServerResourceType]
public sealed class McpLibraryResources
{
  /// <summary>
  /// A single instance is shared by all handlers; web defaults give camelCase property names.
  /// </summary>
  private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

  private readonly IMcpStatisticsService statisticsService;
  private readonly IPlaylistBusiness playlistBusiness;
  private readonly IGenreViewBusiness genreViewBusiness;

  public McpLibraryResources(IMcpStatisticsService statisticsService, IPlaylistBusiness playlistBusiness,
    IGenreViewBusiness genreViewBusiness)
  {
    this.statisticsService = statisticsService;
    this.playlistBusiness = playlistBusiness;
    this.genreViewBusiness = genreViewBusiness;
  }

  [McpServerResource(UriTemplate = "helium://stats/overview", Name = "Library overview", MimeType = "application/json")]
  [Description("Track/album/artist counts, playtime and top genres, artists and years of the Helium library.")]
  public async Task<string> StatsOverview()
  {
    // The statistics object is serialized as-is, so its shape is whatever the service returns.
    McpLibraryStats stats = await this.statisticsService.GetOverviewAsync();
    return JsonSerializer.Serialize(stats, JsonOptions);
  }

  [McpServerResource(UriTemplate = "helium://playlists/all", Name = "All playlists", MimeType = "application/json")]
  [Description("All playlists with ids and track counts.")]
  public async Task<string> AllPlaylists()
  {
    IReadOnlyList<Models.Types.HeliumPlaylist> playlists = await this.playlistBusiness.GetPlaylistsAsync();
    // Each playlist becomes a small DTO with a null name mapped to an empty string. The projection
    // is lazy and is only enumerated by the serializer.
    var dtos = playlists.Select(p => new McpPlaylistInfo(p.PlaylistId, p.Name ?? string.Empty, p.FolderId, p.Count));
    return JsonSerializer.Serialize(dtos, JsonOptions);
  }

  [McpServerResource(UriTemplate = "helium://genres/all", Name = "All genres", MimeType = "application/json")]
  [Description("All genre names in the library.")]
  public string AllGenres()
  {
    IReadOnlyList<Models.Types.HeliumGenre> genres = this.genreViewBusiness.GetGenres();
    // Repeated genre names collapse into one entry and are sorted with the default string
    // comparer, giving a flat JSON array of strings.
    var names = genres.Select(g => g.Genre).Distinct().OrderBy(g => g);
    return JsonSerializer.Serialize(names, JsonOptions);
  }
}
