/*
 * Immutable records carry the inputs for track, lyrics, picture and info downloads, and a mutable
 * class holds up to three picture URLs.
 */
namespace Helium.Downloading;

/// <summary>
/// Barcode and CatalogNumber default to empty strings, so callers may pass only mode, artist and
/// album.
/// </summary>
public record TrackDownloadPayload(TrackDownloadMode Mode, string Artist, string Album, string Barcode = "",
    string CatalogNumber = "");

public record LyricsDownloadPayload(string Artist, string Title, string Album, int Duration);

/// <summary>
/// All three URLs are nullable settable properties, so any of them may be left unset.
/// </summary>
public class AlbumPictureResult
{
    public string? SmallUrl { get; set; }
    public string? Url { get; set; }
    public string? ResourceUrl { get; set; }
}

public record AlbumPictureDownloadPayload(string Artist, string Album, string Barcode, string CatalogNumber, string ReleaseId);

public record ArtistPictureDownloadPayload(string Artist, string ArtistId);

public record LabelPictureDownloadPayload(string Label);

public record LabelInfoPayload(string Label, bool UseId);

public record ArtistInfoPayload(string Artist, bool UseId);
