/*
 * Describes one track's file location, tags, numbering, flags and counters; TrackEntry extends it
 * with queue fields, and Album holds an enumerable of them.
 */
using System.Text.Json.Serialization;

namespace Helium.Api.Models.Entities;

public class Track
{
    public int Id { get; set; }
    /// <summary>
    /// Nullable, so a track can have no parent.
    /// </summary>
    public int? ParentId { get; set; }
    public int AlbumId { get; set; }
    public string Path { get; set; }
    public string Filename { get; set; }
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public string Remix { get; set; }
    public string Artist { get; set; }
    public string Language { get; set; }
    /// <summary>
    /// A byte, so ratings range 0 to 255, as with Album.Rating.
    /// </summary>
    public byte Rating { get; set; }
    public int Bpm { get; set; }
    public int Bitrate { get; set; }
    public int CurrentTrack { get; set; }
    public int CurrentCd { get; set; }
    public int TotalCds { get; set; }
    public int TotalTracks { get; set; }
    public int ReleaseYear { get; set; }
    public string Comment { get; set; }
    public string CatalogNumber { get; set; }
    public bool IsFavourite { get; set; }
    public bool IsSubtrack { get; set; }
    public bool HasSubtracks { get; set; }
    public int SongLength { get; set; }
    public int Offset { get; set; }
    public string AlbumName { get; set; }
    /// <summary>
    /// Ten free text fields, Custom1 to Custom10, all plain strings.
    /// </summary>
    public string Custom1 { get; set; }
    public string Custom2 { get; set; }
    public string Custom3 { get; set; }
    public string Custom4 { get; set; }
    public string Custom5 { get; set; }
    public string Custom6 { get; set; }
    public string Custom7 { get; set; }
    public string Custom8 { get; set; }
    public string Custom9 { get; set; }
    public string Custom10 { get; set; }
    public float Temperature { get; set; }
    public string InitialKey { get; set; }
    public string CdSubtitle { get; set; }
    public int PlayCounter { get; set; }
    /// <summary>
    /// JsonIgnore makes System.Text.Json neither write nor read CdGrouping when a Track is
    /// serialized or deserialized.
    /// </summary>
    [JsonIgnore]
    public string? CdGrouping { get; set; }
    /// <summary>
    /// Label id and name are both nullable, so a track can carry no label.
    /// </summary>
    public int? LabelId { get; set; }
    public string? LabelName { get; set; }
}
