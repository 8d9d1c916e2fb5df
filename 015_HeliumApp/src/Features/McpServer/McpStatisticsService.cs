/*
 * Builds a library statistics summary for MCP clients. GetOverviewAsync opens a repository on a
 * new connection built from service-locator dependencies. It runs the library totals and the top
 * genres, artists and years queries one after another on that repository, then maps the results
 * into McpLibraryStats.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;

namespace Helium.App.Features.McpServer;

public sealed class McpStatisticsService : IMcpStatisticsService
{
    private readonly IStatisticsBusiness _statisticsBusiness;
    private readonly IImLog _log;

    public McpStatisticsService(IStatisticsBusiness statisticsBusiness, IImLog log)
    {
        _statisticsBusiness = statisticsBusiness;
        _log = log;
    }

    public async Task<McpLibraryStats> GetOverviewAsync()
    {
        // These dependencies are resolved from the global ServiceLocator at call time, not
        // injected through the constructor.
        var connectionProps = ServiceLocator.Instance.Resolve<IConnectionProps>();
        var tableGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();

        // The single repository is shared by all four queries and disposed when the method
        // returns.
        using var rep = new RepositoryBase(
            new Connection(ServiceLocator.Instance.ConnectionData, connectionProps), _log,
            HeliumGlobal.Instance, connectionProps, tableGenerator);

        var library = await _statisticsBusiness.LibraryStatistics(rep);
        var topGenres = await _statisticsBusiness.GetTopGenres(rep);
        var topArtists = await _statisticsBusiness.GetTopArtists(rep);
        var topYears = await _statisticsBusiness.GetTopYears(rep);

        return new McpLibraryStats
        {
            Tracks = library.Tracks,
            Albums = library.Albums,
            Artists = library.Artists,
            Labels = library.Labels,
            Genres = library.Genres,
            PlaytimeSeconds = library.Playtime,
            TopGenres = ToCounts(topGenres),
            TopArtists = ToCounts(topArtists),
            TopYears = ToCounts(topYears)
        };
    }

    /// <summary>
    /// A null name becomes an empty string; values are copied unchanged and order is kept.
    /// </summary>
    private static IReadOnlyList<McpNamedCount> ToCounts(IEnumerable<Helium.App.Models.Types.TextItem> items)
    {
        return items.Select(i => new McpNamedCount(i.Name ?? string.Empty, i.Value)).ToList();
    }
}
