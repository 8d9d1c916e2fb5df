using Helium.Api.Models.Entities.Request;

namespace Helium.Api.Models.Interfaces.Services;

/// <summary>
/// Manages the artist picture file on disk. The artist row itself is updated through
/// IArtistService.
/// </summary>
public interface IArtistPictureService
{
    /// <summary>
    ///     Persists the user-supplied image bytes to the artist's cover cache path. Path resolution
    ///     uses the existing convention: Artists/{first-letter-upper}/{artistId}.jpg.
    /// </summary>
    Task SetPicture(int artistId, ArtistPictureUploadRequest request);

    /// <summary>
    ///     Deletes the existing artist cover JPG from disk. The artist row is cleared in
    ///     <see cref="IArtistService.UpdateArtist" />; this only handles the file.
    /// </summary>
    Task ClearPicture(int artistId);

    /// <summary>
    ///     Looks up the artist on Discogs, picks the first artist image, downloads the bytes, and
    ///     persists them via <see cref="SetPicture" />. Returns a status indicating whether anything
    ///     was written, so the API layer can surface a clear status without re-querying Discogs.
    /// </summary>
    Task<ArtistPictureDownloadResult> DownloadFromDiscogs(int artistId);
}
