/*
 * Holds the tag values parsed from one filename. GetResultSet fills the properties whose names
 * match template fields and sets Match on success. The ResultSetExtensions methods walk every
 * public, readable and writable string property by reflection. A new string property is therefore
 * picked up by trimming, prefix, suffix and word removal, and capitalization without further code.
 * Properties marked with ReflectionIgnoreAttribute are skipped by those passes.
 */
namespace Helium.FilenameToTag
{
    /// <summary>
    /// A marker only. Here just Match carries it, and as a bool it is already excluded by the
    /// string-type filter.
    /// </summary>
    public class ReflectionIgnoreAttribute : Attribute { }

    public class ResultSet
    {
        [ReflectionIgnore]
        public bool Match { get; set; } = false;
        public string? Artist { get; set; }
        public string? AlbumArtist { get; set; }
        public string? Title { get; set; }
        public string? Subtitle { get; set; }
        public string? Remix { get; set; }
        public string? Comment { get; set; }
        public string? Album { get; set; }
        public string? AlbumSubtitle { get; set; }
        /// <summary>
        /// Named by TRACK_FIELD in StringToTag. A template whose first field is this one counts as
        /// having the track in front when candidates are compared.
        /// </summary>
        public string? CurrentTrack { get; set; }
        public string? TotalTracks { get; set; }
        public string? CurrentCD { get; set; }
        public string? TotalCDs { get; set; }
        public string? RecordingYear { get; set; }
        public string? ReleaseYear { get; set; }
        public string? BPM { get; set; }
        public string? Composer { get; set; }
        public string? Lyricist { get; set; }
        public string? Genre { get; set; }
        public string? Mood { get; set; }
        public string? Situation { get; set; }
        public string? Language { get; set; }
        public string? Tempo { get; set; }
        public string? Preference { get; set; }
        public string? Studio { get; set; }
        public string? BandOrchestra { get; set; }
        public string? Conductor { get; set; }
        public string? PartOfSeries { get; set; }
        public string? Media { get; set; }
        public string? CatalogNumber { get; set; }
        public string? ProducedNotice { get; set; }
        public string? Label { get; set; }
        public string? Copyright { get; set; }
        public string? Grouping { get; set; }
        public string? EncodedBy { get; set; }
        public string? SoftwareSettings { get; set; }
        public string? FileOwner { get; set; }
        public string? OriginalArtist { get; set; }
        public string? OriginalTitle { get; set; }
        public string? OriginalYear { get; set; }
        public string? OriginalLyricist { get; set; }
        public string? OriginalFilename { get; set; }
        public string? FeaturedArtist { get; set; }
        public string? ISRC { get; set; }
        /// <summary>
        /// Named by the DELETE_FIELD constant, which is dropped from the field count when templates
        /// are scored. Unlike its neighbours, it is declared non-nullable.
        /// </summary>
        public string DELETE { get; set; }
        public string? Custom1 { get; set; }
        public string? Custom2 { get; set; }
        public string? Custom3 { get; set; }
        public string? Custom4 { get; set; }
        public string? Custom5 { get; set; }
        public string? Custom6 { get; set; }
        public string? Custom7 { get; set; }
        public string? Custom8 { get; set; }
        public string? Custom9 { get; set; }
        public string? Custom10 { get; set; }
    }
}
