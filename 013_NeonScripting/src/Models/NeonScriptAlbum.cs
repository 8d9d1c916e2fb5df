/*
 * Carries one album's data between host and script as plain settable properties with no logic.
 * Every string starts empty rather than null, and numbers and flags start at zero or false.
 */
using System;

namespace NeonScripting.Models;

public class NeonScriptAlbum
{
    public string AlbumArtist { get; set; } = string.Empty;
    public string AggregatedAlbumName { get; set; } = string.Empty;
    public string AlbumPath { get; set; } = string.Empty;
    public int AlbumId { get; set; }
    public string AlbumSortOrder { get; set; } = string.Empty;
    public string AlbumSubtitle { get; set; } = string.Empty;
    public string AlbumPicturePath { get; set; } = string.Empty;
    public string AlbumLabel { get; set; } = string.Empty;
    public int TotalItems { get; set; }
    public int TotalLength { get; set; }
    public int TotalSize { get; set; }
    /// <summary>
    /// Returns the type of Release of the album
    /// </summary>
    public byte ReleaseType { get; set; }
    public int ReleaseYear { get; set; }
    public string PartOfSeries { get; set; } = string.Empty;
    public int TotalCds { get; set; }
    public string ArtistSortOrder { get; set; } = string.Empty;
    /// <summary>
    /// Not initialised, so it holds DateTime.MinValue until set.
    /// </summary>
    public DateTime AddedDate { get; set; }
    public string AlbumVersion { get; set; } = string.Empty;
    public int RecordingYear { get; set; }
    /// <summary>
    /// Rating is a byte here, while NeonScriptTrack.Rating is an int.
    /// </summary>
    public byte Rating { get; set; }
    public bool IsFavourite { get; set; }
    public bool IsVA { get; set; }
    /// <summary>
    /// Returns the album image in binary format
    /// </summary>
    public string AlbumImage { get; set; } = string.Empty;
}
