/*
 * Declares cancellable CD-rip metadata lookups: a search that returns result items, then release
 * details, cover art and a thumbnail. Each of the last three is addressed by a source plus a
 * release id and has a nullable result.
 */
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Entities.Response;

namespace Helium.Api.Models.Interfaces.Services;

public interface ICdRipDownloadService
{
    Task<List<CdRipSearchResultItem>> SearchAsync(CdRipSearchRequest request, CancellationToken cancellationToken);

    Task<CdRipReleaseDetail?> GetReleaseAsync(string source, string releaseId, CancellationToken cancellationToken);

    Task<CdRipCoverArtResult?> GetCoverArtAsync(string source, string releaseId, CancellationToken cancellationToken);

    Task<CdRipCoverArtResult?> GetThumbnailAsync(string source, string releaseId, CancellationToken cancellationToken);
}
