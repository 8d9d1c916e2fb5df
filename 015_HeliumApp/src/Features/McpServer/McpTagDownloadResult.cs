namespace Helium.App.Features.McpServer;

/// <summary>Outcome of asking Helium to open the tag downloader.</summary>
public sealed record McpTagDownloadResult(
    string Source,
    int TracksIncluded,
    IReadOnlyList<int> UnknownTrackIds,
    string Message);
