using ZalreLia.Abstractions.Types;
using System.Data.Common;
using Helium.App.Models.Types;

namespace Helium.Dal.Helpers
{
    /// <summary>
    /// Maps data reader rows onto HeliumTrack objects by fixed column ordinal, so each method
    /// depends on the exact column order of the query that produced the reader.
    /// </summary>
    public static class ReaderHelpers
    {
        /// <summary>
        /// Reads the full track row: ordinals 0 to 87 must match the full select list, and some
        /// ordinals are skipped, so adding or moving a column shifts every read after it.
        /// </summary>
        public static HeliumTrack GetTrackFromReader(DbDataReader reader, int iterator)
        {
            HeliumTrack track = new HeliumTrack();
            track.Rating = DbHelpers.GetDbInt(reader, 3);
            track.IsFavourite = DbHelpers.GetDbInt(reader, 4) == 1;
            track.DetailId = DbHelpers.GetDbInt(reader, 0);
            track.AlbumId = DbHelpers.GetDbInt(reader, 1);
            // Artist, album, genre and publisher repeat across many tracks, so interning them lets
            // equal values share one string instance in memory.
            track.Artist = string.Intern(DbHelpers.GetDbString(reader, 7));
            track.Album = string.Intern(DbHelpers.GetDbString(reader, 10));
            track.Title = DbHelpers.GetDbString(reader, 8);
            track.Filename = DbHelpers.GetDbString(reader, 6);
            track.Path = DbHelpers.GetDbString(reader, 5);
            track.Subtitle = DbHelpers.GetDbString(reader, 9);
            track.Remix = DbHelpers.GetDbString(reader, 11);
            track.RecordingYear = DbHelpers.GetDbInt(reader, 12);
            track.Songlength = DbHelpers.GetDbInt(reader, 13);
            track.Filesize = DbHelpers.GetDbInt(reader, 14);
            track.Bpm = DbHelpers.GetDbInt(reader, 15);
            track.Genre = string.Intern(DbHelpers.GetDbString(reader, 16));
            track.Tags = DbHelpers.GetDbInt(reader, 17);
            track.CurrentTrack = DbHelpers.GetDbInt(reader, 18);
            track.TotalTracks = DbHelpers.GetDbInt(reader, 19);
            // Unlike the light reader, a zero or negative CD number is kept as read here rather
            // than forced to 1.
            int currentCd = DbHelpers.GetDbInt(reader, 20);
            track.CurrentCd = currentCd;
            track.TotalCds = DbHelpers.GetDbInt(reader, 21);
            track.VbrCbr = DbHelpers.GetDbInt(reader, 22);
            track.Bitrate = DbHelpers.GetDbInt(reader, 23);
            track.Frequency = DbHelpers.GetDbInt(reader, 24);
            track.Tempo = DbHelpers.GetDbString(reader, 25);
            track.Mood = DbHelpers.GetDbString(reader, 26);
            track.Preference = DbHelpers.GetDbString(reader, 27);
            track.Situation = DbHelpers.GetDbString(reader, 28);
            track.ArtistSortOrder = DbHelpers.GetDbString(reader, 29);
            track.TitleSortOrder = DbHelpers.GetDbString(reader, 30);
            track.AlbumSortOrder = DbHelpers.GetDbString(reader, 31);
            track.ItemType = DbHelpers.GetDbInt(reader, 32);
            track.Comment = DbHelpers.GetDbString(reader, 33);
            track.Composer = DbHelpers.GetDbString(reader, 34);
            track.Copyright = DbHelpers.GetDbString(reader, 35);
            track.EncodedBy = DbHelpers.GetDbString(reader, 36);
            track.Media = DbHelpers.GetDbString(reader, 37);
            track.Produced = DbHelpers.GetDbString(reader, 38);
            track.Publisher = string.Intern(DbHelpers.GetDbString(reader, 39));
            track.ReleaseYear = DbHelpers.GetDbInt(reader, 40);
            track.SoftwareSettings = DbHelpers.GetDbString(reader, 41);
            track.Lyricist = DbHelpers.GetDbString(reader, 42);
            track.AlbumSubtitle = DbHelpers.GetDbString(reader, 43);
            track.Language = DbHelpers.GetDbString(reader, 44);
            track.OrgArtist = DbHelpers.GetDbString(reader, 45);
            track.OrgTitle = DbHelpers.GetDbString(reader, 46);
            track.OrgLyricist = DbHelpers.GetDbString(reader, 47);
            track.OrgYear = DbHelpers.GetDbInt(reader, 48);
            track.Pics = DbHelpers.GetDbInt(reader, 49);
            track.BandOrchestra = DbHelpers.GetDbString(reader, 50);
            track.Conductor = DbHelpers.GetDbString(reader, 51);
            // Ordinal 2 is read late but belongs to the leading id columns; assignment order does
            // not matter, only the ordinal does.
            track.ParentDetailId = DbHelpers.GetDbInt(reader, 2);
            track.MixMaster = DbHelpers.GetDbInt(reader, 52) == 1;
            track.SongOffset = DbHelpers.GetDbInt(reader, 53);
            track.ParentCurrentTrack = DbHelpers.GetDbInt(reader, 54);
            track.AlbumArtist = DbHelpers.GetDbString(reader, 59);
            track.Custom1 = DbHelpers.GetDbString(reader, 72);
            track.Custom2 = DbHelpers.GetDbString(reader, 73);
            track.Custom3 = DbHelpers.GetDbString(reader, 74);
            track.Custom4 = DbHelpers.GetDbString(reader, 75);
            track.Custom5 = DbHelpers.GetDbString(reader, 76);
            track.Custom6 = DbHelpers.GetDbString(reader, 77);
            track.Custom7 = DbHelpers.GetDbString(reader, 78);
            track.Custom8 = DbHelpers.GetDbString(reader, 79);
            track.Custom9 = DbHelpers.GetDbString(reader, 80);
            track.Custom10 = DbHelpers.GetDbString(reader, 81);
            track.Obscure = DbHelpers.GetDbInt(reader, 68);
            track.Isrc = DbHelpers.GetDbString(reader, 63);
            track.InitialKey = DbHelpers.GetDbString(reader, 83);
            // The extra true argument is passed only for LastPlayed, in both readers, while
            // AddedDate and LastModified use the default.
            track.LastPlayed = DbHelpers.GetDbDateTime(reader, 65, true);
            track.PlayCounter = DbHelpers.GetDbInt(reader, 64);
            track.ReleaseType = (ReleaseTypes)DbHelpers.GetDbInt(reader, 56);
            track.AlbumArtistSortOrder = DbHelpers.GetDbString(reader, 69);
            track.AlbumGain = DbHelpers.GetDbFloat(reader, 71);
            track.TrackGain = DbHelpers.GetDbFloat(reader, 70);
            track.AlbumVersion = DbHelpers.GetDbString(reader, 86);
            track.AddedDate = DbHelpers.GetDbDateTime(reader, 62);
            track.Grouping = DbHelpers.GetDbString(reader, 60);
            track.Owner = DbHelpers.GetDbString(reader, 67);
            // Index is the caller's running row counter, not a database value.
            track.Index = iterator;
            track.PartOfSeries = DbHelpers.GetDbString(reader, 58);
            track.HasLyrics = DbHelpers.GetDbBool(reader, 82);
            track.LastModified = DbHelpers.GetDbDateTime(reader, 87);
            track.CatalogNumber = DbHelpers.GetDbString(reader, 61);
            
            return track;
        }

        /// <summary>
        /// Reads the shorter select list used for light loading; ordinals 0 to 51 follow a
        /// different layout from the full reader, so the two queries cannot be swapped.
        /// </summary>
        public static HeliumTrack GetTrackFromReaderLight(DbDataReader reader, int iterator)
        {
            HeliumTrack track = new HeliumTrack();
            track.DetailId = DbHelpers.GetDbInt(reader, 0);
            track.AlbumId = DbHelpers.GetDbInt(reader, 1);
            track.ParentDetailId = DbHelpers.GetDbInt(reader, 2);
            track.Rating = DbHelpers.GetDbInt(reader, 3);
            track.IsFavourite = DbHelpers.GetDbInt(reader, 4) == 1;
            track.Path = DbHelpers.GetDbString(reader, 5);
            track.Filename = DbHelpers.GetDbString(reader, 6);
            track.Artist = DbHelpers.GetDbString(reader, 7);
            track.Title = DbHelpers.GetDbString(reader, 8);
            track.Subtitle = DbHelpers.GetDbString(reader, 9);
            track.Album = DbHelpers.GetDbString(reader, 10);
            track.Remix = DbHelpers.GetDbString(reader, 11);
            track.RecordingYear = DbHelpers.GetDbInt(reader, 12);
            track.Songlength = DbHelpers.GetDbInt(reader, 13);
            track.Genre = DbHelpers.GetDbString(reader, 14);
            track.CurrentTrack = DbHelpers.GetDbInt(reader, 15);
            track.TotalTracks = DbHelpers.GetDbInt(reader, 16);
            int currentCd = DbHelpers.GetDbInt(reader, 17);
            // A missing, zero or negative CD number becomes 1, so a track with no disc data still
            // sorts as disc 1.
            if (!(currentCd > 0))
                currentCd = 1;
            track.CurrentCd = currentCd;
            track.TotalCds = DbHelpers.GetDbInt(reader, 18);
            track.Publisher = DbHelpers.GetDbString(reader, 19);
            track.ReleaseYear = DbHelpers.GetDbInt(reader, 20);
            track.MixMaster = DbHelpers.GetDbInt(reader, 21) == 1;
            track.SongOffset = DbHelpers.GetDbInt(reader, 22);
            track.ParentCurrentTrack = DbHelpers.GetDbInt(reader, 23);
            track.AlbumArtist = DbHelpers.GetDbString(reader, 25);
            track.Custom1 = DbHelpers.GetDbString(reader, 26);
            track.Custom2 = DbHelpers.GetDbString(reader, 27);
            track.Custom3 = DbHelpers.GetDbString(reader, 28);
            track.Custom4 = DbHelpers.GetDbString(reader, 29);
            track.Custom5 = DbHelpers.GetDbString(reader, 30);
            track.Custom6 = DbHelpers.GetDbString(reader, 31);
            track.Custom7 = DbHelpers.GetDbString(reader, 32);
            track.Custom8 = DbHelpers.GetDbString(reader, 33);
            track.Custom9 = DbHelpers.GetDbString(reader, 34);
            track.Custom10 = DbHelpers.GetDbString(reader, 35);
            track.Obscure = DbHelpers.GetDbInt(reader, 36);
            track.Isrc = DbHelpers.GetDbString(reader, 37);
            track.InitialKey = DbHelpers.GetDbString(reader, 38);
            track.Language = DbHelpers.GetDbString(reader, 39);
            track.LastPlayed = DbHelpers.GetDbDateTime(reader, 40, true);
            // Tempo, mood and preference are not in ordinal order in this layout: mood is 41,
            // preference 42, tempo 43.
            track.Tempo = DbHelpers.GetDbString(reader, 43);
            track.Mood = DbHelpers.GetDbString(reader, 41);
            track.Preference = DbHelpers.GetDbString(reader, 42);
            track.Situation = DbHelpers.GetDbString(reader, 44);
            track.PlayCounter = DbHelpers.GetDbInt(reader, 45);
            track.Composer = DbHelpers.GetDbString(reader, 46);
            track.Lyricist = DbHelpers.GetDbString(reader, 47);
            // Release type sits at ordinal 24, between the parent track and album artist columns.
            track.ReleaseType = (ReleaseTypes)DbHelpers.GetDbInt(reader, 24);
            track.AlbumArtistSortOrder = DbHelpers.GetDbString(reader, 51);
            track.AlbumGain = DbHelpers.GetDbFloat(reader, 50);
            track.TrackGain = DbHelpers.GetDbFloat(reader, 49);
            track.Index = iterator;
            return track;
        }
    }
}
