/*
 * Turns the current row of an open DbDataReader into a HeliumTrack, reading each column through
 * DbHelpers. Neither method calls Read, so the caller positions the reader and passes its own
 * counter as iterator, which becomes Index. GetTrackFromReader fills the full property set through
 * the TI_ constants imported from SqlConstants. GetTrackFromReaderLight fills a subset from fixed
 * ordinals up to 51, so its query must return columns in exactly that order.
 */
using ZalreLia.Abstractions.Types;
using System.Data.Common;
using Helium.App.Models.Types;
using static Helium.Dal.SQL.SqlConstants;

namespace Helium.Dal.Helpers
{
    public static class ReaderHelpers
    {
        public static HeliumTrack GetTrackFromReader(DbDataReader reader, int iterator)
        {
            HeliumTrack track = new HeliumTrack();
            track.Rating = DbHelpers.GetDbInt(reader, TI_RATING);
            // Only a stored 1 counts as favourite; 0 and any other number give false. MixMaster
            // below follows the same rule.
            track.IsFavourite = DbHelpers.GetDbInt(reader, TI_ISFAV) == 1;
            track.DetailId = DbHelpers.GetDbInt(reader, TI_DETAIL_ID);
            track.AlbumId = DbHelpers.GetDbInt(reader, TI_ALBUM_ID);
            // Artist, album, genre and publisher values repeat across many tracks, so interning
            // makes equal values share one string instance. string.Intern throws on null, so these
            // lines need GetDbString to return a string. Interned strings stay alive for the life
            // of the process.
            track.Artist = string.Intern(DbHelpers.GetDbString(reader, TI_ARTIST));
            track.Album = string.Intern(DbHelpers.GetDbString(reader, TI_ALBUM));
            track.Title = DbHelpers.GetDbString(reader, TI_TITLE);
            track.Filename = DbHelpers.GetDbString(reader, TI_FILENAME);
            track.Path = DbHelpers.GetDbString(reader, TI_PATH);
            track.Subtitle = DbHelpers.GetDbString(reader, TI_SUBTITLE);
            track.Remix = DbHelpers.GetDbString(reader, TI_REMIX);
            track.RecordingYear = DbHelpers.GetDbInt(reader, TI_RECYEAR);
            track.Songlength = DbHelpers.GetDbInt(reader, TI_SONGLENGTH);
            track.Filesize = DbHelpers.GetDbInt(reader, TI_FILESIZE);
            track.Bpm = DbHelpers.GetDbInt(reader, TI_BPM);
            track.Genre = string.Intern(DbHelpers.GetDbString(reader, TI_GENRE));
            track.Tags = DbHelpers.GetDbInt(reader, TI_TAGS);
            track.CurrentTrack = DbHelpers.GetDbInt(reader, TI_CURRENT_TRACK);
            track.TotalTracks = DbHelpers.GetDbInt(reader, TI_TOTAL_TRACKS);
            // CurrentCd is copied as stored, including 0, whereas the light reader turns values
            // below 1 into 1.
            int currentCd = DbHelpers.GetDbInt(reader, TI_CURRENT_CD);
            track.CurrentCd = currentCd;
            track.TotalCds = DbHelpers.GetDbInt(reader, TI_TOTAL_CDS);
            track.VbrCbr = DbHelpers.GetDbInt(reader, TI_VBRCBR);
            track.Bitrate = DbHelpers.GetDbInt(reader, TI_BITRATE);
            track.Frequency = DbHelpers.GetDbInt(reader, TI_FREQUENCY);
            track.Tempo = DbHelpers.GetDbString(reader, TI_TEMPO);
            track.Mood = DbHelpers.GetDbString(reader, TI_MOOD);
            track.Preference = DbHelpers.GetDbString(reader, TI_PREFERENCE);
            track.Situation = DbHelpers.GetDbString(reader, TI_SITUATION);
            track.ArtistSortOrder = DbHelpers.GetDbString(reader, TI_ARTIST_SORT_ORDER);
            track.TitleSortOrder = DbHelpers.GetDbString(reader, TI_TITLE_SORT_ORDER);
            track.AlbumSortOrder = DbHelpers.GetDbString(reader, TI_ALBUM_SORT_ORDER);
            track.ItemType = DbHelpers.GetDbInt(reader, TI_ITEMTYPE);
            track.Comment = DbHelpers.GetDbString(reader, TI_COMMENT);
            track.Composer = DbHelpers.GetDbString(reader, TI_COMPOSER);
            track.Copyright = DbHelpers.GetDbString(reader, TI_COPYRIGHT);
            track.EncodedBy = DbHelpers.GetDbString(reader, TI_ENCODEDBY);
            track.Media = DbHelpers.GetDbString(reader, TI_MEDIA);
            track.Produced = DbHelpers.GetDbString(reader, TI_PRODUCED);
            track.Publisher = string.Intern(DbHelpers.GetDbString(reader, TI_PUBLISHER));
            track.ReleaseYear = DbHelpers.GetDbInt(reader, TI_RELEASEYEAR);
            track.SoftwareSettings = DbHelpers.GetDbString(reader, TI_SOFTWARESETTINGS);
            track.Lyricist = DbHelpers.GetDbString(reader, TI_LYRICIST);
            track.AlbumSubtitle = DbHelpers.GetDbString(reader, TI_ALBUMSUBTITLE);
            track.Language = DbHelpers.GetDbString(reader, TI_LANG);
            track.OrgArtist = DbHelpers.GetDbString(reader, TI_ORG_ARTIST);
            track.OrgTitle = DbHelpers.GetDbString(reader, TI_ORG_TITLE);
            track.OrgLyricist = DbHelpers.GetDbString(reader, TI_ORG_LYRICIST);
            track.OrgYear = DbHelpers.GetDbInt(reader, TI_ORG_YEAR);
            track.Pics = DbHelpers.GetDbInt(reader, TI_PICS);
            track.BandOrchestra = DbHelpers.GetDbString(reader, TI_BANDORCH);
            track.Conductor = DbHelpers.GetDbString(reader, TI_CONDUCTOR);
            track.ParentDetailId = DbHelpers.GetDbInt(reader, TI_PARENT_DETAIL_ID);
            track.MixMaster = DbHelpers.GetDbInt(reader, TI_MIXMASTER) == 1;
            track.SongOffset = DbHelpers.GetDbInt(reader, TI_SONGOFFSET);
            track.ParentCurrentTrack = DbHelpers.GetDbInt(reader, TI_PARENT_CURRENT_TRACK);
            track.AlbumArtist = DbHelpers.GetDbString(reader, TI_ALBUM_ARTIST);
            track.Custom1 = DbHelpers.GetDbString(reader, TI_CUSTOM1);
            track.Custom2 = DbHelpers.GetDbString(reader, TI_CUSTOM2);
            track.Custom3 = DbHelpers.GetDbString(reader, TI_CUSTOM3);
            track.Custom4 = DbHelpers.GetDbString(reader, TI_CUSTOM4);
            track.Custom5 = DbHelpers.GetDbString(reader, TI_CUSTOM5);
            track.Custom6 = DbHelpers.GetDbString(reader, TI_CUSTOM6);
            track.Custom7 = DbHelpers.GetDbString(reader, TI_CUSTOM7);
            track.Custom8 = DbHelpers.GetDbString(reader, TI_CUSTOM8);
            track.Custom9 = DbHelpers.GetDbString(reader, TI_CUSTOM9);
            track.Custom10 = DbHelpers.GetDbString(reader, TI_CUSTOM10);
            track.Obscure = DbHelpers.GetDbInt(reader, TI_OBSCURE);
            track.Isrc = DbHelpers.GetDbString(reader, TI_ISRC);
            track.InitialKey = DbHelpers.GetDbString(reader, TI_KEY);
            track.LastPlayed = DbHelpers.GetDbDateTime(reader, TI_LASTPLAYED, true);
            track.PlayCounter = DbHelpers.GetDbInt(reader, TI_PLAYCOUNTER);
            // The cast does not check the value, so an integer with no matching ReleaseTypes
            // member still becomes a ReleaseTypes value.
            track.ReleaseType = (ReleaseTypes)DbHelpers.GetDbInt(reader, TI_RELEASETYPE);
            track.AlbumArtistSortOrder = DbHelpers.GetDbString(reader, TI_ALBUMARTIST_SORTORDER);
            track.AlbumGain = DbHelpers.GetDbFloat(reader, TI_ALBUM_GAIN);
            track.TrackGain = DbHelpers.GetDbFloat(reader, TI_TRACK_GAIN);
            track.AlbumVersion = DbHelpers.GetDbString(reader, TI_ALBUM_VERSION);
            track.AddedDate = DbHelpers.GetDbDateTime(reader, TI_ADDED_DATE);
            track.Grouping = DbHelpers.GetDbString(reader, TI_GROUPING);
            track.Owner = DbHelpers.GetDbString(reader, TI_FILEOWNER);
            // Index comes from the caller's iterator, not from any column.
            track.Index = iterator;
            track.PartOfSeries = DbHelpers.GetDbString(reader, TI_PART_OF_SERIES);
            track.HasLyrics = DbHelpers.GetDbBool(reader, TI_HAS_LYRICS);
            track.LastModified = DbHelpers.GetDbDateTime(reader, TI_LAST_MODIFIED);
            track.CatalogNumber = DbHelpers.GetDbString(reader, TI_CATALOG_ID);
            
            return track;
        }

        /// <summary>
        /// Reads a narrower column list by ordinal, and no strings are interned here. Filesize,
        /// Bitrate, Comment, every sort order except the album artist's, and every other field not
        /// set here are left as a new HeliumTrack has them.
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
            // A CD number of 0 or below becomes 1, so 0 or -2 give 1 while 3 stays 3. TotalCds is
            // not adjusted.
            if (!(currentCd > 0))
                currentCd = 1;
            track.CurrentCd = currentCd;
            track.TotalCds = DbHelpers.GetDbInt(reader, 18);
            track.Publisher = DbHelpers.GetDbString(reader, 19);
            track.ReleaseYear = DbHelpers.GetDbInt(reader, 20);
            track.MixMaster = DbHelpers.GetDbInt(reader, 21) == 1;
            track.SongOffset = DbHelpers.GetDbInt(reader, 22);
            track.ParentCurrentTrack = DbHelpers.GetDbInt(reader, 23);
            // Ordinal 24 is skipped here and read further down as ReleaseType, so the column list
            // must still place release type at 24.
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
            // Ordinals 41 to 44 map to Mood, Preference, Tempo and Situation in that order, even
            // though Tempo is assigned first.
            track.Tempo = DbHelpers.GetDbString(reader, 43);
            track.Mood = DbHelpers.GetDbString(reader, 41);
            track.Preference = DbHelpers.GetDbString(reader, 42);
            track.Situation = DbHelpers.GetDbString(reader, 44);
            track.PlayCounter = DbHelpers.GetDbInt(reader, 45);
            track.Composer = DbHelpers.GetDbString(reader, 46);
            track.Lyricist = DbHelpers.GetDbString(reader, 47);
            track.ReleaseType = (ReleaseTypes)DbHelpers.GetDbInt(reader, 24);
            // Ordinal 48 is not read. 49 is TrackGain, 50 AlbumGain and 51 the album artist sort
            // order.
            track.AlbumArtistSortOrder = DbHelpers.GetDbString(reader, 51);
            track.AlbumGain = DbHelpers.GetDbFloat(reader, 50);
            track.TrackGain = DbHelpers.GetDbFloat(reader, 49);
            track.Index = iterator;
            return track;
        }
    }
}
