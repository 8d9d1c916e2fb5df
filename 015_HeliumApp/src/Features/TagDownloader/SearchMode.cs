namespace Helium.App.Features.TagDownloader;

/// <summary>
/// What a downloader script searches by; handed to the scripts as the searchMode* globals (see
/// ScriptMetadata.SupportsAlbumArtist/SupportsBarcode/SupportsCatalogNumber).
/// </summary>
public enum SearchMode
{
    AlbumArtist,

    Barcode,

    [Obsolete("Scripts search by barcode; the catalogue number stays for older scripts.")]
    CatalogNumber
}
