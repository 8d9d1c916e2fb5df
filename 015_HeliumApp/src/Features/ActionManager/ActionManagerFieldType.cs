/*
 * Tag fields an action can target, numbered 0 through 63 in declaration order. There is no
 * Undefined member, so Rating, at 0, is what an unassigned value of this type reads as.
 */
namespace Helium.App.Features.ActionManager;

public enum ActionManagerFieldType
{
    Rating,
    
    Artist,
    
    Album,
    
    Title,
    
    Genre,
    
    Subtitle,
    
    Remix,

    RecordingYear,

    ReleaseYear,

    Bpm,
    
    CurrentTrack,

    TotalTracks,

    CurrentCd,

    TotalCds,

    Tempo,

    Mood,

    Preference,

    Situation,

    ArtistSortOrder,

    TitleSortOrder,
    
    AlbumSortOrder,

    Comment,

    Composer,

    Copyright,

    EncodedBy,

    Media,

    Produced,

    Publisher,

    SoftwareSettings,

    Lyricist,

    AlbumSubtitle,

    Language,

    OrgArtist,

    OrgTitle,

    OrgLyricist,

    OrgYear,

    Pics,

    BandOrchestra,

    Conductor,

    /// <summary>
    /// Custom1 through Custom10 hold values 39 to 48, so CustomN equals 38 plus N, e.g. Custom5 is
    /// 43.
    /// </summary>
    Custom1,
    Custom2,
    Custom3,
    Custom4,
    Custom5,
    Custom6,
    Custom7,
    Custom8,
    Custom9,
    Custom10,

    AlbumArtist,

    Obscure,

    Isrc,

    InitialKey,

    AcoustId,

    AlbumArtistSortOrder,

    AlbumVersion,

    PartOfSeries,

    Lyrics,

    Grouping,

    Quality,

    Biography,

    CatalogNumber,

    ReleaseType,

    Temperature
}
