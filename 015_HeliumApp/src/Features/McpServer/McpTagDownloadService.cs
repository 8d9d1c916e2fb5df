/*
 * Opens the tag downloader window for a set of tracks by marshalling the call onto the WPF
 * application's dispatcher, and fails with InvalidOperationException when there is no application
 * or it is shutting down.
 */
using System.Windows.Threading;
using Helium.App.Features.TagDownloader;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;

namespace Helium.App.Features.McpServer;

/// <summary>Opens Helium's tag downloader wizard, on its dispatcher.</summary>
public sealed class McpTagDownloadService : IMcpTagDownloadService
{
    /// <inheritdoc />
    public async Task OpenAsync(IReadOnlyList<HeliumTrack> tracks, TagDownloaderSource source)
    {
        var dispatcher = System.Windows.Application.Current?.Dispatcher;

        if (dispatcher is null || dispatcher.HasShutdownStarted)
        {
            throw new InvalidOperationException("Helium's UI is not available.");
        }

        var files = tracks.ToList().ToIMFileList();
        // Discogs picks the Discogs-internal downloader; any other source falls to
        // MusicBrainz-internal.
        var downloaderFile =
            source == TagDownloaderSource.Discogs ? "Discogs-internal" : "MusicBrainz-internal";

        await dispatcher.InvokeAsync(() =>
            TagDownloaderWindow.InvokeTagDownloader(files, source, downloaderFile));
    }
}
