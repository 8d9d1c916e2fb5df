namespace Helium.App.Features.McpServer;

/// <summary>
/// Read-only access to library statistics.
/// </summary>
public interface IMcpStatisticsService
{
    /// <summary>
    /// Returns overview statistics for the whole library.
    /// </summary>
    Task<McpLibraryStats> GetOverviewAsync();
}
