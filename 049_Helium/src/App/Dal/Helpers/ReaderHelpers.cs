using System.Data.Common;
using System.Threading.Tasks;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Helpers;

/// <summary>
/// Holds no state; every method works only on the reader and arguments passed in, and the reader
/// must already be positioned on a row.
/// </summary>
public static class ReaderHelpers
{
    /// <summary>
    /// Maps one row to a track purely by column ordinal, so the SELECT that opens the reader must
    /// return columns in exactly these positions; reordering, inserting or dropping a column in
    /// that query silently shifts values into the wrong properties rather than failing. The
    /// initializer reads ordinals out of order (3 before 0, 72 before 68), which assumes the reader
    /// allows random column access within the current row; a sequential-access reader would reject
    /// the backward reads. Ordinals 55, 66 and 84–85 are never read, so the query may put anything
    /// there. The iterator argument is not read from the row; it is stored as Index so the caller
    /// decides the track's position.
    /// </summary>
    public static async Task<HeliumTrack> GetTrackFromReaderAsync(DbDataReader reader, int iterator)
    {
        // Artist, Album, Genre and Publisher are passed through string.Intern because these values
        // repeat across many rows, so equal strings share one instance in memory; interned strings
        // stay alive for the life of the process. string.Intern throws on null, so these four rely
        // on GetDbStringAsync returning a non-null string.
        return new HeliumTrack
        {
            Rating = DbHelpers.GetDbInt(reader, 3),
            IsFavourite = DbHelpers.GetDbInt(reader, 4) == 1,
            DetailId = DbHelpers.GetDbInt(reader, 0),
            AlbumId = DbHelpers.GetDbInt(reader, 1),
            Artist = string.Intern(await DbHelpers.GetDbStringAsync(reader, 7)),
            Album = string.Intern(await DbHelpers.GetDbStringAsync(reader, 10)),
            Title = await DbHelpers.GetDbStringAsync(reader, 8),
            Filename = await DbHelpers.GetDbStringAsync(reader, 6),
            Path = await DbHelpers.GetDbStringAsync(reader, 5),
            Subtitle = await DbHelpers.GetDbStringAsync(reader, 9),
            Remix = await DbHelpers.GetDbStringAsync(reader, 11),
            RecordingYear = DbHelpers.GetDbInt(reader, 12),
            Songlength = DbHelpers.GetDbInt(reader, 13),
            Filesize = DbHelpers.GetDbInt(reader, 14),
            Bpm = (float)DbHelpers.GetDbFloat(reader, 15),
            Genre = string.Intern(await DbHelpers.GetDbStringAsync(reader, 16)),
            Tags = await DbHelpers.GetDbIntAsync(reader, 17, -1),
            CurrentTrack = DbHelpers.GetDbInt(reader, 18),
            TotalTracks = DbHelpers.GetDbInt(reader, 19),
            CurrentCd = DbHelpers.GetDbInt(reader, 20),
            TotalCds = DbHelpers.GetDbInt(reader, 21),
            VbrCbr = DbHelpers.GetDbInt(reader, 22),
            Bitrate = DbHelpers.GetDbInt(reader, 23),
            Frequency = DbHelpers.GetDbInt(reader, 24),
            Tempo = await DbHelpers.GetDbStringAsync(reader, 25),
            Mood = await DbHelpers.GetDbStringAsync(reader, 26),
            Preference = await DbHelpers.GetDbStringAsync(reader, 27),
            Situation = await DbHelpers.GetDbStringAsync(reader, 28),
            ArtistSortOrder = await DbHelpers.GetDbStringAsync(reader, 29),
            TitleSortOrder = await DbHelpers.GetDbStringAsync(reader, 30),
            AlbumSortOrder = await DbHelpers.GetDbStringAsync(reader, 31),
            ItemType = DbHelpers.GetDbInt(reader, 32),
            Comment = await DbHelpers.GetDbStringAsync(reader, 33),
            Composer = await DbHelpers.GetDbStringAsync(reader, 34),
            Copyright = await DbHelpers.GetDbStringAsync(reader, 35),
            EncodedBy = await DbHelpers.GetDbStringAsync(reader, 36),
            Media = await DbHelpers.GetDbStringAsync(reader, 37),
            Produced = await DbHelpers.GetDbStringAsync(reader, 38),
            Publisher = string.Intern(await DbHelpers.GetDbStringAsync(reader, 39)),
            ReleaseYear = DbHelpers.GetDbInt(reader, 40),
            SoftwareSettings = await DbHelpers.GetDbStringAsync(reader, 41),
            Lyricist = await DbHelpers.GetDbStringAsync(reader, 42),
            AlbumSubtitle = await DbHelpers.GetDbStringAsync(reader, 43),
            Language = await DbHelpers.GetDbStringAsync(reader, 44),
            OrgArtist = await DbHelpers.GetDbStringAsync(reader, 45),
            OrgTitle = await DbHelpers.GetDbStringAsync(reader, 46),
            OrgLyricist = await DbHelpers.GetDbStringAsync(reader, 47),
            OrgYear = DbHelpers.GetDbInt(reader, 48),
            Pics = DbHelpers.GetDbInt(reader, 49),
            BandOrchestra = await DbHelpers.GetDbStringAsync(reader, 50),
            Conductor = await DbHelpers.GetDbStringAsync(reader, 51),
            ParentDetailId = DbHelpers.GetDbInt(reader, 2),
            MixMaster = DbHelpers.GetDbInt(reader, 52) == 1,
            SongOffset = DbHelpers.GetDbInt(reader, 53),
            ParentCurrentTrack = DbHelpers.GetDbInt(reader, 54),
            AlbumArtist = await DbHelpers.GetDbStringAsync(reader, 59),
            Custom1 = await DbHelpers.GetDbStringAsync(reader, 72),
            Custom2 = await DbHelpers.GetDbStringAsync(reader, 73),
            Custom3 = await DbHelpers.GetDbStringAsync(reader, 74),
            Custom4 = await DbHelpers.GetDbStringAsync(reader, 75),
            Custom5 = await DbHelpers.GetDbStringAsync(reader, 76),
            Custom6 = await DbHelpers.GetDbStringAsync(reader, 77),
            Custom7 = await DbHelpers.GetDbStringAsync(reader, 78),
            Custom8 = await DbHelpers.GetDbStringAsync(reader, 79),
            Custom9 = await DbHelpers.GetDbStringAsync(reader, 80),
            Custom10 = await DbHelpers.GetDbStringAsync(reader, 81),
            Obscure = DbHelpers.GetDbInt(reader, 68),
            Isrc = await DbHelpers.GetDbStringAsync(reader, 63),
            InitialKey = await DbHelpers.GetDbStringAsync(reader, 83),
            LastPlayed = DbHelpers.GetDbDateTime(reader, 65, true),
            PlayCounter = await DbHelpers.GetDbIntAsync(reader, 64, -1),
            ReleaseType = (ZalreLia.Abstractions.Types.ReleaseTypes)(byte)DbHelpers.GetDbInt(reader, 56),
            AlbumArtistSortOrder = await DbHelpers.GetDbStringAsync(reader, 69),
            AlbumGain = DbHelpers.GetDbFloat(reader, 71),
            TrackGain = DbHelpers.GetDbFloat(reader, 70),
            AlbumVersion = await DbHelpers.GetDbStringAsync(reader, 86),
            AddedDate = DbHelpers.GetDbDateTime(reader, 62),
            Grouping = await DbHelpers.GetDbStringAsync(reader, 60),
            Owner = await DbHelpers.GetDbStringAsync(reader, 67),
            Index = iterator,
            PartOfSeries = await DbHelpers.GetDbStringAsync(reader, 58),
            HasLyrics = DbHelpers.GetDbBool(reader, 82),
            LastModified = DbHelpers.GetDbDateTime(reader, 87),
            CatalogNumber = await DbHelpers.GetDbStringAsync(reader, 61),
            Quality = DbHelpers.GetDbInt(reader, 57),
            rely_mmdd = await DbHelpers.GetDbStringAsync(reader, 88),
            recy_mmdd = await DbHelpers.GetDbStringAsync(reader, 89),
            orgy_mmdd = await DbHelpers.GetDbStringAsync(reader, 90),
            BitsPerSample = DbHelpers.GetDbInt(reader, 91),
            CdSubtitle = await DbHelpers.GetDbStringAsync(reader, 92),
            Temperature = (float)DbHelpers.GetDbFloat(reader, 93)
        };
    }
}
