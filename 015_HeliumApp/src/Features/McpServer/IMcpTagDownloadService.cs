using Helium.App.Features.TagDownloader;
using Helium.App.Models.Types;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Opens the Tag Downloader for the given tracks.
/// </summary>
public interface IMcpTagDownloadService
{
    /// <summary>
    /// source selects the downloader backend.
    /// </summary>
    Task OpenAsync(IReadOnlyList<HeliumTrack> tracks, TagDownloaderSource source);
}
