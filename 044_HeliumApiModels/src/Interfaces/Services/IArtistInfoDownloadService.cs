using Helium.Api.Models.Entities.Request;

namespace Helium.Api.Models.Interfaces.Services;

/// <summary>
/// Fetches external artist information. DownloadIfNeededAsync writes results, while PreviewAsync
/// only reports what it would produce.
/// </summary>
public interface IArtistInfoDownloadService
{
    /// <summary>
    ///     Downloads artist info if needed. Checks PrimaryAlbumsLastFmId/SecondaryAlbumsLastFmId first,
    ///     then falls back to the LastFmId/AllMusicLink path.
    ///     If force is true, skips the already-has-info check and re-downloads.
    /// </summary>
    Task DownloadIfNeededAsync(int artistId, bool force = false);

    /// <summary>
    ///     Builds a preview of what a Last.fm-based info download would produce, without persisting anything.
    ///     Used by the UI to let the user curate which primary/secondary albums (if any) should exist on the
    ///     artist before the download actually runs.
    /// </summary>
    Task<ArtistInfoDownloadPreviewResult> PreviewAsync(int artistId);
}
