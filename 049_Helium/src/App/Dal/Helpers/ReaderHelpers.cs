/*
 * Builds one HeliumTrack from the current row of a database reader, reading each column through
 * DbHelpers by an identifier from the statically imported SqlConstants. The single method awaits
 * the string reads, plus two integer reads, one after another in initializer order. The other
 * numeric, date and boolean reads run synchronously. The caller owns the reader and its position,
 * and it supplies the track's index separately because that value is not taken from the row.
 */
using System.Data.Common;
using System.Threading.Tasks;
using Helium.App.Models.Types;
using static Helium.App.Dal.SQL.SqlConstants;

namespace Helium.App.Dal.Helpers;

/// <summary>
/// Holds no fields, so calls from different places share no state beyond the reader each one passes
/// in.
/// </summary>
public static class ReaderHelpers
{
    /// <summary>
    /// Reads only the reader's current row, so the caller must already have moved the reader onto a
    /// row before calling. The iterator argument goes into Index unchanged: passing 5 gives a track
    /// whose Index is 5, whatever row it came from. Two tracks built with the same iterator
    /// therefore get the same Index. The returned task completes only after every awaited read has
    /// finished, because each await in the initializer runs in turn. The reader must not be
    /// advanced until then.
    /// </summary>
    public static async Task<HeliumTrack> GetTrackFromReaderAsync(DbDataReader reader, int iterator)
    {
        // Artist, Album, Genre and Publisher go through string.Intern, so equal values across many
        // tracks share one string instance. Because string.Intern throws on null, these four
        // columns need a non-null string back. IsFavourite and MixMaster are true only when the
        // integer is exactly 1, so 0, 2 or -1 all give false. ReleaseType is narrowed to byte
        // before the enum cast, so in an unchecked context 257 becomes 1. Bpm and Temperature are
        // cast to float. AlbumGain and TrackGain keep GetDbFloat's result as it is. Tags and
        // PlayCounter pass -1 as an extra argument, and LastPlayed passes true.
        return new HeliumTrack
        {
            Rating = DbHelpers.GetDbInt(reader, TI_RATING),
            IsFavourite = DbHelpers.GetDbInt(reader, TI_ISFAV) == 1,
            DetailId = DbHelpers.GetDbInt(reader, TI_DETAIL_ID),
            AlbumId = DbHelpers.GetDbInt(reader, TI_ALBUM_ID),
            Artist = string.Intern(await DbHelpers.GetDbStringAsync(reader, TI_ARTIST)),
            Album = string.Intern(await DbHelpers.GetDbStringAsync(reader, TI_ALBUM)),
            Title = await DbHelpers.GetDbStringAsync(reader, TI_TITLE),
            Filename = await DbHelpers.GetDbStringAsync(reader, TI_FILENAME),
            Path = await DbHelpers.GetDbStringAsync(reader, TI_PATH),
            Subtitle = await DbHelpers.GetDbStringAsync(reader, TI_SUBTITLE),
            Remix = await DbHelpers.GetDbStringAsync(reader, TI_REMIX),
            RecordingYear = DbHelpers.GetDbInt(reader, TI_RECYEAR),
            Songlength = DbHelpers.GetDbInt(reader, TI_SONGLENGTH),
            Filesize = DbHelpers.GetDbInt(reader, TI_FILESIZE),
            Bpm = (float)DbHelpers.GetDbFloat(reader, TI_BPM),
            Genre = string.Intern(await DbHelpers.GetDbStringAsync(reader, TI_GENRE)),
            Tags = await DbHelpers.GetDbIntAsync(reader, TI_TAGS, -1),
            CurrentTrack = DbHelpers.GetDbInt(reader, TI_CURRENT_TRACK),
            TotalTracks = DbHelpers.GetDbInt(reader, TI_TOTAL_TRACKS),
            CurrentCd = DbHelpers.GetDbInt(reader, TI_CURRENT_CD),
            TotalCds = DbHelpers.GetDbInt(reader, TI_TOTAL_CDS),
            VbrCbr = DbHelpers.GetDbInt(reader, TI_VBRCBR),
            Bitrate = DbHelpers.GetDbInt(reader, TI_BITRATE),
            Frequency = DbHelpers.GetDbInt(reader, TI_FREQUENCY),
            Tempo = await DbHelpers.GetDbStringAsync(reader, TI_TEMPO),
            Mood = await DbHelpers.GetDbStringAsync(reader, TI_MOOD),
            Preference = await DbHelpers.GetDbStringAsync(reader, TI_PREFERENCE),
            Situation = await DbHelpers.GetDbStringAsync(reader, TI_SITUATION),
            ArtistSortOrder = await DbHelpers.GetDbStringAsync(reader, TI_ARTIST_SORT_ORDER),
            TitleSortOrder = await DbHelpers.GetDbStringAsync(reader, TI_TITLE_SORT_ORDER),
            AlbumSortOrder = await DbHelpers.GetDbStringAsync(reader, TI_ALBUM_SORT_ORDER),
            ItemType = DbHelpers.GetDbInt(reader, TI_ITEMTYPE),
            Comment = await DbHelpers.GetDbStringAsync(reader, TI_COMMENT),
            Composer = await DbHelpers.GetDbStringAsync(reader, TI_COMPOSER),
            Copyright = await DbHelpers.GetDbStringAsync(reader, TI_COPYRIGHT),
            EncodedBy = await DbHelpers.GetDbStringAsync(reader, TI_ENCODEDBY),
            Media = await DbHelpers.GetDbStringAsync(reader, TI_MEDIA),
            Produced = await DbHelpers.GetDbStringAsync(reader, TI_PRODUCED),
            Publisher = string.Intern(await DbHelpers.GetDbStringAsync(reader, TI_PUBLISHER)),
            ReleaseYear = DbHelpers.GetDbInt(reader, TI_RELEASEYEAR),
            SoftwareSettings = await DbHelpers.GetDbStringAsync(reader, TI_SOFTWARESETTINGS),
            Lyricist = await DbHelpers.GetDbStringAsync(reader, TI_LYRICIST),
            AlbumSubtitle = await DbHelpers.GetDbStringAsync(reader, TI_ALBUMSUBTITLE),
            Language = await DbHelpers.GetDbStringAsync(reader, TI_LANG),
            OrgArtist = await DbHelpers.GetDbStringAsync(reader, TI_ORG_ARTIST),
            OrgTitle = await DbHelpers.GetDbStringAsync(reader, TI_ORG_TITLE),
            OrgLyricist = await DbHelpers.GetDbStringAsync(reader, TI_ORG_LYRICIST),
            OrgYear = DbHelpers.GetDbInt(reader, TI_ORG_YEAR),
            Pics = DbHelpers.GetDbInt(reader, TI_PICS),
            BandOrchestra = await DbHelpers.GetDbStringAsync(reader, TI_BANDORCH),
            Conductor = await DbHelpers.GetDbStringAsync(reader, TI_CONDUCTOR),
            ParentDetailId = DbHelpers.GetDbInt(reader, TI_PARENT_DETAIL_ID),
            MixMaster = DbHelpers.GetDbInt(reader, TI_MIXMASTER) == 1,
            SongOffset = DbHelpers.GetDbInt(reader, TI_SONGOFFSET),
            ParentCurrentTrack = DbHelpers.GetDbInt(reader, TI_PARENT_CURRENT_TRACK),
            AlbumArtist = await DbHelpers.GetDbStringAsync(reader, TI_ALBUM_ARTIST),
            Custom1 = await DbHelpers.GetDbStringAsync(reader, TI_CUSTOM1),
            Custom2 = await DbHelpers.GetDbStringAsync(reader, TI_CUSTOM2),
            Custom3 = await DbHelpers.GetDbStringAsync(reader, TI_CUSTOM3),
            Custom4 = await DbHelpers.GetDbStringAsync(reader, TI_CUSTOM4),
            Custom5 = await DbHelpers.GetDbStringAsync(reader, TI_CUSTOM5),
            Custom6 = await DbHelpers.GetDbStringAsync(reader, TI_CUSTOM6),
            Custom7 = await DbHelpers.GetDbStringAsync(reader, TI_CUSTOM7),
            Custom8 = await DbHelpers.GetDbStringAsync(reader, TI_CUSTOM8),
            Custom9 = await DbHelpers.GetDbStringAsync(reader, TI_CUSTOM9),
            Custom10 = await DbHelpers.GetDbStringAsync(reader, TI_CUSTOM10),
            Obscure = DbHelpers.GetDbInt(reader, TI_OBSCURE),
            Isrc = await DbHelpers.GetDbStringAsync(reader, TI_ISRC),
            InitialKey = await DbHelpers.GetDbStringAsync(reader, TI_KEY),
            LastPlayed = DbHelpers.GetDbDateTime(reader, TI_LASTPLAYED, true),
            PlayCounter = await DbHelpers.GetDbIntAsync(reader, TI_PLAYCOUNTER, -1),
            ReleaseType = (ZalreLia.Abstractions.Types.ReleaseTypes)(byte)DbHelpers.GetDbInt(reader, TI_RELEASETYPE),
            AlbumArtistSortOrder = await DbHelpers.GetDbStringAsync(reader, TI_ALBUMARTIST_SORTORDER),
            AlbumGain = DbHelpers.GetDbFloat(reader, TI_ALBUM_GAIN),
            TrackGain = DbHelpers.GetDbFloat(reader, TI_TRACK_GAIN),
            AlbumVersion = await DbHelpers.GetDbStringAsync(reader, TI_ALBUM_VERSION),
            AddedDate = DbHelpers.GetDbDateTime(reader, TI_ADDED_DATE),
            Grouping = await DbHelpers.GetDbStringAsync(reader, TI_GROUPING),
            Owner = await DbHelpers.GetDbStringAsync(reader, TI_FILEOWNER),
            Index = iterator,
            PartOfSeries = await DbHelpers.GetDbStringAsync(reader, TI_PART_OF_SERIES),
            HasLyrics = DbHelpers.GetDbBool(reader, TI_HAS_LYRICS),
            LastModified = DbHelpers.GetDbDateTime(reader, TI_LAST_MODIFIED),
            CatalogNumber = await DbHelpers.GetDbStringAsync(reader, TI_CATALOG_ID),
            Quality = DbHelpers.GetDbInt(reader, TI_QUALITY),
            rely_mmdd = await DbHelpers.GetDbStringAsync(reader, TI_RELY_MMDD),
            recy_mmdd = await DbHelpers.GetDbStringAsync(reader, TI_RECY_MMDD),
            orgy_mmdd = await DbHelpers.GetDbStringAsync(reader, TI_ORGY_MMDD),
            BitsPerSample = DbHelpers.GetDbInt(reader, TI_BPS),
            CdSubtitle = await DbHelpers.GetDbStringAsync(reader, TI_CDSUBTITLE),
            Temperature = (float)DbHelpers.GetDbFloat(reader, TI_TEMPERATURE)
        };
    }
}
