using System;

namespace Helium.Abstractions.Interfaces.Models; 

/// <summary>
/// One album of the library as the templates and views read it.
/// </summary>
public interface INeonAlbum {
    int AlbumId { get; }
    string AlbumName { get; }
    string AlbumArtist { get; }
    /// <summary>
    /// "AlbumArtist - AlbumName".
    /// </summary>
    string AlbumNameWithArtist { get; }
    string AlbumSortOrder { get; }
    string AlbumSubtitle { get; }
    string AlbumVersion { get; }
    string ArtistSortOrder { get; }
    string AlbumLabel { get; }
    string AlbumPath { get; }
    byte Rating { get; }
    string RatingText { get; }
    int TotalCds { get; }
    int ReleaseYear { get; }
    int RecordingYear { get; }
    string ReleaseTypeString { get; }
    string ItemTypeString { get; }
    int TotalItems { get; }
    int TotalLength { get; }
    string PartOfSeries { get; }
    DateTime AddedDate { get; }
}
