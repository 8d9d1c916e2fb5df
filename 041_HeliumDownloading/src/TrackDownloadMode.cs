namespace Helium.Downloading;

/// <summary>
/// What a track-information download searches by: artist and album, barcode, catalogue number, a
/// release id of one service, or the tags of the files at hand.
/// </summary>
public enum TrackDownloadMode
{
    Unknown,
    ArtistAlbum,
    Barcode,
    CatalogNumber,
    DiscogsAlbum,
    MusicBrainzAlbum,
    CurrentSelection,
    SingleTrack,
    File,
    FileMetadata
}
