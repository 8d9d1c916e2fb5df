/*
 * Answers the find_duplicate_albums tool with the library's duplicate album groups, read-only. It
 * validates and clamps the arguments and builds a single source library from the current
 * connection. It then sets the shared exact-match flag and asks the duplicate-finder business
 * layer for match groups. Each group is mapped to a flat DTO, filtered, and truncated to the
 * requested limit.
 */
using System.ComponentModel;
using System.Linq;

using Helium.App.Dal.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types.DuplicateFinder;
using Helium.Business.Helpers.DuplicateFinder;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;

using ModelContextProtocol;
using ModelContextProtocol.Server;

namespace Helium.App.Features.McpServer;

/// <summary>
/// MCP tools exposing Helium's find-duplicate-albums capability (the Duplicate Finder tool) read-only to MCP clients.
/// </summary>
[McpServerToolType]
public sealed class McpDuplicateFinderTools
{
  private readonly IDuplicateFinderBusiness duplicateFinderBusiness;

  /// <summary>
  /// Used when the caller omits limit; requests above MaxLimit are capped.
  /// </summary>
  private const int DefaultLimit = 50;
  private const int MaxLimit = 500;

  public McpDuplicateFinderTools(IDuplicateFinderBusiness duplicateFinderBusiness)
  {
    this.duplicateFinderBusiness = duplicateFinderBusiness;
  }

  [McpServerTool(Name = "find_duplicate_albums", ReadOnly = true, Idempotent = true, OpenWorld = false)]
  [Description("Find duplicate albums in the library, using the same matching as Helium's Duplicate Finder tool. "
               + "Albums are grouped by similar album artist and title (or title only) and compared by track count and total length. "
               + "matchRating is 50-100; higher means more certain. Nothing is changed.")]
  public async Task<McpDuplicateAlbumResult> FindDuplicateAlbums(
    [Description("Also require a similar album artist (default). false = compare album titles only.")]
    bool matchArtist = true,
    [Description("Only groups with at least one album in this folder, e.g. \"D:\\Music\\Rock\".")]
    string? folder = null,
    [Description("Allowed length difference per track in seconds (Duplicate Finder threshold).")]
    int threshold = 5,
    [Description("Only groups where at least one album has this match rating or higher (50-100).")]
    int minMatchRating = 0,
    [Description("Maximum number of groups to return.")]
    int limit = DefaultLimit)
  {
    // A negative threshold is rejected before any database work starts.
    if (threshold < 0)
    {
      throw new McpException("threshold cannot be negative.");
    }

    // Out-of-range limits are clamped rather than rejected, so limit 0 gives 1 and limit 1000
    // gives 500.
    int maxGroups = Math.Clamp(limit, 1, MaxLimit);
    IConnectionData connectionData = ConnectionDataManager.Instance.ConnectionData;

    // The search runs over one library only: the active connection, marked as source, with id 1
    // and named after its database.
    var source = new List<LibraryConnection>(1)
    {
      new()
      {
        ConnectionData = connectionData, IsSource = true, LibraryId = 1, LibraryName = connectionData.Database
      }
    };

    // The flag is static and shared, so it is set from the global setting before every search to
    // follow the current preference.
    DuplicateFinderUtils.ExactStringComparission = HeliumGlobal.Instance.DuplicateFinderUseExactMatch;
    DuplicateFinderMode mode = matchArtist ? DuplicateFinderMode.ArtistTitleMode : DuplicateFinderMode.TitleMode;

    // A null folder becomes an empty string and other values are trimmed before being passed as
    // the folder filter.
    IReadOnlyList<MatchGroup> matchGroups = await this.duplicateFinderBusiness
      .FindDuplicateAlumbsInLibrariesAsync(mode, source, HeliumGlobal.Instance.ActiveUserId, threshold,
        folder?.Trim() ?? string.Empty, true, DuplicateFileTypes.All);

    // Groups left with one album or none after mapping are dropped. A group is kept when any of
    // its albums reaches minMatchRating, so the default of 0 adds no rating filter.
    List<McpDuplicateAlbumGroup> filtered = matchGroups
      .Select(ToGroup)
      .Where(g => g.Albums.Count > 1 && g.Albums.Any(a => a.MatchRating >= minMatchRating))
      .ToList();

    // TotalGroups counts all filtered groups before truncation, so 120 matches with limit 50 give
    // TotalGroups 120 and ReturnedGroups 50.
    return new McpDuplicateAlbumResult
    {
      TotalGroups = filtered.Count,
      ReturnedGroups = Math.Min(filtered.Count, maxGroups),
      Groups = filtered.Take(maxGroups).ToList()
    };
  }

  /// <summary>
  /// Items that are not AlbumMatchItem are skipped, so Albums can be shorter than group.Items. Null
  /// strings become empty, and MatchRating is read through the AbstractMatchItem view of each item.
  /// </summary>
  private static McpDuplicateAlbumGroup ToGroup(MatchGroup group) => new()
  {
    Name = group.Name ?? string.Empty,
    Albums = group.Items
      .OfType<AlbumMatchItem>()
      .Select(a => new McpDuplicateAlbum
      {
        AlbumId = a.AlbumId,
        Title = a.Title ?? string.Empty,
        AlbumArtist = a.AlbumArtist ?? string.Empty,
        ReleaseYear = a.ReleaseYear,
        Tracks = a.AlbumItems,
        Discs = a.AlbumNumberOfDiscs,
        LengthSeconds = a.AlbumLength,
        Bitrate = a.Bitrate,
        Path = a.AlbumPath ?? string.Empty,
        MatchRating = ((AbstractMatchItem)a).MatchRating
      })
      .ToList()
  };
}
