/*
 * Carries one track's tag, file and library data as settable properties; the only logic is
 * FullFilename, which joins Path and Filename. Non-nullable strings start empty, and numbers,
 * flags and gains start at zero or false, so a fresh instance holds defaults rather than nulls.
 * Only the three sort-order strings are declared nullable. Bpm is a property backed by the private
 * _bpm field, with no extra logic in either accessor.
 */
using System.IO;
using System.Text.Json.Serialization;
using ZalreLia.Abstractions.Types;

namespace NeonScripting.Models;

public class NeonScriptTrack
{
    /// <summary>
    /// Backing store for Bpm; both accessors pass the value through unchanged, so setting 120.5f
    /// reads back 120.5f.
    /// </summary>
    private float _bpm = 0f;
    
    public int Rating { get; set; } = 0;
    public bool IsFavourite { get; set; } = false;

    public int DetailId { get; set; } = 0;
    public int AlbumId { get; set; } = 0;

    public string Artist { get; set; } = string.Empty;
    public string Album { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Genre { get; set; } = string.Empty;

    public string Filename { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;

    public string Subtitle { get; set; } = string.Empty;
    public string Remix { get; set; } = string.Empty;

    public int RecordingYear { get; set; } = 0;
    public int Songlength { get; set; } = 0;
    public int Filesize { get; set; } = 0;

    public float Bpm 
    { 
        get
        {
            return _bpm;
        }
        set
        {
            _bpm = value;
        }
    }

    public int Tags { get; set; } = 0;

    public int CurrentTrack { get; set; } = 0;
    public int TotalTracks { get; set; } = 0;

    public int CurrentCd { get; set; } = 0;
    public int TotalCds { get; set; } = 0;

    public int VbrCbr { get; set; } = 0;
    public int Bitrate { get; set; } = 0;
    public int Frequency { get; set; } = 0;

    public string Tempo { get; set; } = string.Empty;
    public string Mood { get; set; } = string.Empty;
    public string Preference { get; set; } = string.Empty;
    public string Situation { get; set; } = string.Empty;

    /// <summary>
    /// The three sort orders are nullable although they start empty, so code reading them must
    /// allow for null if a caller assigns it.
    /// </summary>
    public string? ArtistSortOrder { get; set; } = string.Empty;
    public string? TitleSortOrder { get; set; } = string.Empty;
    public string? AlbumSortOrder { get; set; } = string.Empty;

    public int ItemType { get; set; } = 0;

    public string Comment { get; set; } = string.Empty;
    public string Composer { get; set; } = string.Empty;
    public string Copyright { get; set; } = string.Empty;
    public string EncodedBy { get; set; } = string.Empty;
    public string Media { get; set; } = string.Empty;
    public string Produced { get; set; } = string.Empty;
    public string Publisher { get; set; } = string.Empty;

    public int ReleaseYear { get; set; } = 0;
    public string SoftwareSettings { get; set; } = string.Empty;
    public string Lyricist { get; set; } = string.Empty;
    public string AlbumSubtitle { get; set; } = string.Empty;

    public string Language { get; set; } = string.Empty;
    public string OrgArtist { get; set; } = string.Empty;
    public string OrgTitle { get; set; } = string.Empty;
    public string OrgLyricist { get; set; } = string.Empty;

    public int OrgYear { get; set; } = 0;
    public int Pics { get; set; } = 0;
    public string BandOrchestra { get; set; } = string.Empty;
    public string Conductor { get; set; } = string.Empty;
    public int ParentDetailId { get; set; } = 0;
    public bool MixMaster { get; set; } = false;
    public int SongOffset { get; set; } = 0;
    public int ParentCurrentTrack { get; set; } = 0;

    public string AlbumArtist { get; set; } = string.Empty;

    public string Custom1 { get; set; } = string.Empty;
    public string Custom2 { get; set; } = string.Empty;
    public string Custom3 { get; set; } = string.Empty;
    public string Custom4 { get; set; } = string.Empty;
    public string Custom5 { get; set; } = string.Empty;
    public string Custom6 { get; set; } = string.Empty;
    public string Custom7 { get; set; } = string.Empty;
    public string Custom8 { get; set; } = string.Empty;
    public string Custom9 { get; set; } = string.Empty;
    public string Custom10 { get; set; } = string.Empty;

    public int Obscure { get; set; } = 0;
    public string Isrc { get; set; } = string.Empty;
    public string InitialKey { get; set; } = string.Empty;
    public int PlayCounter { get; set; } = 0;

    /// <summary>
    /// Computed on every read and never stored, so it tracks later changes to Path and Filename.
    /// </summary>
    public string FullFilename
    {
        get
        {
            // Both parts must be non-empty; a track with Filename "a.mp3" but an empty Path yields
            // an empty string rather than a bare filename.
            if (string.IsNullOrEmpty(Path) == false && string.IsNullOrEmpty(Filename) == false)
            {
                // Fully qualified because the class's own Path property would otherwise shadow
                // System.IO.Path; Path "Music" and Filename "a.mp3" join with the platform
                // directory separator.
                return System.IO.Path.Combine(Path, Filename);
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public string AcoustId { get; set; } = string.Empty;
    public bool IgnoreChanges { get; set; } = false;
    public string AlbumArtistSortOrder { get; set; } = string.Empty;
    public double AlbumGain { get; set; } = 0.0;
    public double TrackGain { get; set; } = 0.0;
    public string AlbumVersion { get; set; } = string.Empty;
    public string FileTypeString { get; set; } = string.Empty;

    public string PartOfSeries { get; set; } = string.Empty;

    public bool ClearPictures { get; set; } = false;

    /// <summary>
    /// Only used when scanning track (used to get MCLIPL) or writing MCLIPL to track
    /// </summary>
    public string Lyrics { get; set; } = string.Empty;

    public string Grouping { get; set; } = string.Empty;
    public int Quality { get; set; } = 0;

    public string Biography { get; set; } = string.Empty;
    public string CatalogNumber { get; set; } = string.Empty;
    public string MultipleArtistsString { get; set; } = string.Empty;

    /// <summary>
    /// Month and day for the release, recording and original years are separate ints, each 0 by
    /// default.
    /// </summary>
    public int ReleaseYearMonth { get; set; } = 0;
    public int ReleaseYearDay { get; set; } = 0;

    public int RecordingYearMonth { get; set; } = 0;
    public int RecordingYearDay { get; set; } = 0;

    public int OriginalYearMonth { get; set; } = 0;
    public int OriginalYearDay { get; set; } = 0;

    /// <summary>
    /// An enum from ZalreLia.Abstractions.Types, unlike the byte ReleaseType on NeonScriptAlbum.
    /// </summary>
    public ReleaseTypes ReleaseType { get; set; } = ReleaseTypes.Undefined;

    /// <summary>
    /// A float like Bpm, the same pairing CalculateBpmAndTemperature returns, though nothing in
    /// this class links the two.
    /// </summary>
    public float Temperature { get; set; } = 0.0f;
    public int BitsPerSample { get; set; } = 0;
}
