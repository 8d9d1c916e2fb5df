/*
 * Enums for album templates and views. They cover which album field a template shows, how a field
 * is rendered (plain text or a link to year, artist or label), and which field groups or sorts the
 * album view.
 */
using Helium.App.Models.Properties;

namespace Helium.App.Models.Templates
{
#nullable enable
#pragma warning disable CS1591

    public enum AlbumVisualFields
    {
        None = 0, // Must be here for default record to show none.
        Album = 1,
        Artist = 2,
        AlbumSubtitle = 3,
        PartOfSeries = 4,
        Label = 5,
        ReleaseYear = 6,
        TotalLength = 7,
        TotalCds = 8,
        TotalTracks = 9,
        TotalSize = 10,
        AddedDate = 11,
        AlbumVersion = 12,
        RecordingYear = 13,
        ReleaseType = 14,
    }

    /// <summary>
    /// Text is 0, so it is the value an unset field of this type holds.
    /// </summary>
    public enum AlbumTemplateFieldTypes
    {
        Text = 0,
        YearLink = 1,
        ArtistLink = 2,
        LabelLink = 3,
    }

    // Grouping and Sorting
    public enum AlbumViewGroupingFields
    {
        None = 0,
        AddedDate = 1,
        Album = 2,
        AlbumArtist = 3,
        Bitrate = 4,
        Genre = 5,
        Path = 6,
        PartOfSeries = 7,
        Label = 8,
        ReleaseType = 9,
        ReleaseYear = 10,
        TotalItems = 11,
        AlbumVersion = 12,
        RecordingYear = 13
    }

    /// <summary>
    /// Shares names with AlbumViewGroupingFields but not numbers; for example, AlbumVersion is 12
    /// there and 4 here, so a value cannot be cast from one enum to the other.
    /// </summary>
    public enum AlbumViewSortFields
    {
        None = 0,
        AddedDate = 1,
        Album = 2,
        AlbumRating = 3,
        AlbumVersion = 4,
        Artist = 5,
        Label = 6,
        RecordingYear = 7,
        ReleaseType = 8,
        ReleaseYear = 9,
        TotalTracks = 10,
        TotalLength = 11,
    }

#pragma warning restore CS1591
#nullable restore
}
