/*
 * Describes one track record. It holds tag text, technical numbers, ratings and sort orders, plus
 * the file location and a few derived strings. Most members are settable. Identity, file location
 * and the string forms of typed values are get-only. Nullable or range rules are not fixed here,
 * except the documented 0 to 100 for Quality.
 */
using ZalreLia.Abstractions.Types;

namespace Helium.Abstractions.Interfaces.Models; 

public interface INeonTrack {
    string orgy_mmdd { get; set; }
    string recy_mmdd { get; set; }
    string rely_mmdd { get; set; }
    int Rating { get; set; }
    bool IsFavourite { get; set; }
    /// <summary>
    /// DetailId and AlbumId have no setter, so callers can read a track's identity but cannot
    /// reassign it through this interface.
    /// </summary>
    int DetailId { get; }
    int AlbumId { get; }
    string Artist { get; set; }
    string Album { get; set; }
    string Title { get; set; }
    string Genre { get; set; }
    /// <summary>
    /// Filename and Path are read-only, like FullFilename further down, so a rename or move cannot
    /// be made by assigning these members.
    /// </summary>
    string Filename { get; }
    string Path { get; }
    string Subtitle { get; set; }
    string Remix { get; set; }
    /// <summary>
    /// This is the year the track was recorded
    /// </summary>
    int RecordingYear { get; set; } 
    int Songlength { get; set; }
    int Filesize { get; set; }
    /// <summary>
    /// Bpm is a float, so fractional tempos fit, while Songlength, Filesize and Bitrate are ints.
    /// </summary>
    float Bpm { get; set; }
    int Tags { get; set; }
    int CurrentTrack { get; set; }
    int TotalTracks { get; set; }
    int CurrentCd { get; set; }
    int TotalCds { get; set; }
    int VbrCbr { get; set; }
    int Bitrate { get; set; }
    int Frequency { get; set; }
    string Tempo { get; set; }
    string Mood { get; set; }
    string Preference { get; set; }
    string Situation { get; set; }
    string ArtistSortOrder { get; set; }
    string TitleSortOrder { get; set; }
    string AlbumSortOrder { get; set; }
    int ItemType { get; set; }
    string Comment { get; set; }
    string Composer { get; set; }
    string Copyright { get; set; }
    string EncodedBy { get; set; }
    string Media { get; set; }
    string Produced { get; set; }
    string Publisher { get; set; }
    /// <summary>
    /// This is the year that the physical media was released.  I.E. an album recorded in
    /// 1978 and reissued on CD in 1994 (releasing year of phsyical media) and re-released with additional tracks in 2020 (year of the downloaded copy)
    /// </summary>
    int ReleaseYear { get; set; }
    string SoftwareSettings { get; set; }
    string Lyricist { get; set; }
    string AlbumSubtitle { get; set; }
    string Language { get; set; }
    string OrgArtist { get; set; }
    string OrgTitle { get; set; }
    string OrgLyricist { get; set; }
    int OrgYear { get; set; }
    int Pics { get; set; }
    string BandOrchestra { get; set; }
    string Conductor { get; set; }
    int ParentDetailId { get; set; }
    bool MixMaster { get; set; }
    int SongOffset { get; set; }
    int ParentCurrentTrack { get; set; }
    string AlbumArtist { get; set; }
    /// <summary>
    /// Custom1 to Custom10 are ten free-form string slots whose meaning this interface does not
    /// fix.
    /// </summary>
    string Custom1 { get; set; }
    string Custom2 { get; set; }
    string Custom3 { get; set; }
    string Custom4 { get; set; }
    string Custom5 { get; set; }
    string Custom6 { get; set; }
    string Custom7 { get; set; }
    string Custom8 { get; set; }
    string Custom9 { get; set; }
    string Custom10 { get; set; }
    int Obscure { get; set; }
    string Isrc { get; set; }
    string InitialKey { get; set; }
    int PlayCounter { get; set; }
    /// <summary>
    /// ReleaseType uses an enum from another abstractions library, so its members are defined
    /// outside this contract.
    /// </summary>
    ReleaseTypes ReleaseType { get; set; }
    float Temperature { get; set; }
    string FullFilename { get; }
    /// <summary>
    /// The AcoustId associated with this track, if any.
    /// </summary>
    string AcoustId { get; set; }
    bool IgnoreChanges { get; set; }
    string AlbumArtistSortOrder { get; set; }
    /// <summary>
    /// AlbumGain and TrackGain are doubles, unlike the other numeric fields, which are int or
    /// float.
    /// </summary>
    double AlbumGain { get; set; }
    double TrackGain { get; set; }
    string AlbumVersion { get; set; }
    /// <summary>
    /// ReleaseTypeString and FileTypeString are get-only, so text forms cannot be assigned through
    /// this interface.
    /// </summary>
    string ReleaseTypeString { get; }
    string FileTypeString { get; }
    string Owner { get; set; }
    string PartOfSeries { get; set; }
    string Grouping { get; set; }
    string CatalogNumber { get; set; }
    string Lyrics { get; set; }

    /// <summary>
    /// 0 -> 100
    /// </summary>
    int Quality { get; set; }
    string Biography { get; set; }
    /// <summary>
    /// GetMultipleArtistString is a get-only property despite its verb-style name, so it is read
    /// without parentheses.
    /// </summary>
    string GetMultipleArtistString { get; }
    
    int Iterator { get; set; }
}
