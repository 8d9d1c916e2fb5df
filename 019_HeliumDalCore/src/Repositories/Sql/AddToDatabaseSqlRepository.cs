/*
 * Holds the SQL used when importing tracks: lookups of existing artists, albums, volumes and add
 * paths, inserts for detail rows, comments, lyrics, albums, artists and ratings, and deletes by id
 * or name. New albums are inserted with an @IsNew value, CreateAlbumRating then gives each album
 * with IsNew=1 a zero rating for @user_id, and ClearIsNewAlbum resets the flag on every album.
 * Running CreateAlbumRating again before the clear would try to insert the same rating rows a
 * second time.
 */
using System.Linq;

namespace Helium.Dal.Core.Repositories.Sql
{
    public static class AddToDatabaseSqlRepository
    {
        public static string GetExistingArtists()
        {
            return "SELECT Artist_Id, ArtistName, ArtistSortOrder FROM tblArtists";
        }

        public static string GetExistingAlbums()
        {
            return "SELECT Album_ID, AlbumName, AlbumPath FROM tblAlbums";
        }

        public static string GetVolumes()
        {
            // Skips volumes whose parent_id is NULL and those with an empty path.
            return "SELECT collection_id, path FROM tblVolumes WHERE parent_id IS NOT NULL AND path <> ''";
        }

        /// <summary>
        /// The column list and the VALUES list are positional and must keep the same order and
        /// count; each column binds a parameter of the same name, so adding a field means editing
        /// both lists and the caller's parameter set.
        /// </summary>
        public static string InsertNewDetailSubtrackEntity()
        {
            return "INSERT INTO tblDetail (" +
                "current_track, total_tracks, artist, title, remix, subtitle, relyear, bpm, songlength, genre, mood, preference, situation, tempo, lyricist, composer, band_orch, conductor, current_cd, total_cds, Obscure, Parent_Detail_ID, recyear, TotalArtists, Album_ID, album, path, filename, songoffset, ParentCurrentTrack, AlbumArtist, vbr_cbr, bitrate, frequency, PlayCounter, copyright, media, produced, publisher, AlbumSubtitle,catalog_id, AlbumVersion, encoded_by, software_settings, AddedDate, titlesortorder, artistsortorder, AlbumArtistSortOrder, albumsortorder, track_gain, album_gain, lang, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10) " +
                "VALUES (" +
                "@current_track, @total_tracks, @artist, @title, @remix, @subtitle, @relyear, @bpm, @songlength, @genre, @mood, @preference, @situation, @tempo, @lyricist, @composer, @band_orch, @conductor, @current_cd, @total_cds, @Obscure, @Parent_Detail_ID, @recyear, @TotalArtists, @Album_ID, @album, @path, @filename, @songoffset, @ParentCurrentTrack, @AlbumArtist, @vbr_cbr, @bitrate, @frequency, @PlayCounter, @copyright, @media, @produced, @publisher, @AlbumSubtitle,@catalog_id, @AlbumVersion, @encoded_by, @software_settings, @AddedDate, @titlesortorder, @artistsortorder, @AlbumArtistSortOrder, @albumsortorder, @track_gain, @album_gain, @lang, @custom1, @custom2, @custom3, @custom4, @custom5, @custom6, @custom7, @custom8, @custom9, @custom10" +
                " )";
        }

        public static string AddComment()
        {
            // @desc fills CommentName and @cont fills CommentContent, so the parameter names do
            // not match the column names.
            return "INSERT INTO tblComments (CommentName, CommentContent, Detail_id) VALUES (@desc,@cont,@detailId)";
        }

        public static string AddLyrics()
        {
            return "INSERT INTO tblLyrics (Detail_ID, lyrics ) VALUES (@detailId,@lyrics)";
        }

        public static string AddTrackToVolume()
        {
            // Links one track to one volume; a track on several volumes needs one call per volume.
            return "INSERT INTO tblvolume_x_detail (detail_id, volume_id) VALUES (@detailid, @volid)";
        }

        public static string InsertAlbum()
        {
            // The caller binds @IsNew; passing 1 makes this album one that CreateAlbumRating picks
            // up.
            return "INSERT INTO tblAlbums (AlbumName, AlbumArtist, AlbumPath, AlbumPicturePath, IsNew) VALUES (@AlbumName, @AlbumArtist, @AlbumPath, @AlbumPicturePath, @IsNew)";
        }

        public static string UpdateAlbumNameById()
        {
            return "UPDATE tblAlbums SET AlbumName = @name WHERE Album_ID = @id";
        }

        public static string CreateAlbumRating()
        {
            // INSERT ... SELECT adds one row per album with IsNew=1, all with rating 0 for
            // @user_id; when no album is flagged it inserts nothing.
            return "INSERT INTO tblAlbumRating (Album_ID, User_Id, Rating) SELECT tblAlbums.Album_ID, @user_id, 0 FROM tblAlbums WHERE tblAlbums.IsNew=1";
        }

        public static string ClearIsNewAlbum()
        {
            // Clears the flag on every album, not only the flagged ones, and sets it to NULL, so
            // later IsNew=1 filters skip them.
            return "UPDATE tblAlbums SET IsNew = NULL";
        }

        public static string UpdateAlbumIdForDetail(string ids)
        {
            return "UPDATE tblDetail SET Album_ID = @albumid WHERE detail_id IN (" + ids + ")";
        }

        public static string InsertArtist()
        {
            return "INSERT INTO tblArtists (ArtistName, ArtistSortOrder) VALUES (@name,@sort)";
        }

        public static string SelectArtistNameAndId()
        {
            return "SELECT artistname, artist_id from tblartists";
        }

        public static string InsertArtistRating()
        {
            // Inserts one rating row for an artist and user; the caller supplies both the rating
            // and the favourite flag.
            return "INSERT INTO tblArtistRating (Artist_id, user_id, rating, isfavourite) VALUES (@artid,@userid,@rating,@isfav)";
        }

        public static string GetAddPaths()
        {
            return "SELECT Path FROM tblAddPaths ";
        }

        public static string AddAddPath()
        {
            // New add paths are stored with AutoSync fixed at 0.
            return "INSERT INTO tblAddPaths (Path, AutoSync) VALUES(@path, 0)";
        }

        public static string UpdateHasLyrics()
        {
            // Sets only the haslyrics flag; the lyrics text itself is written by AddLyrics.
            return "UPDATE tbldetail SET haslyrics=1 WHERE detail_id=@detailId";
        }

        public static string DeleteFromDetail()
        {
            return "DELETE FROM tblDetail WHERE detail_id=@detailid";
        }

        public static string DeleteFromAlbum()
        {
            return "DELETE FROM tblAlbums WHERE Album_ID=@albumid";
        }

        public static string DeleteFromArtist()
        {
            // Deletes by ArtistName, so every artist row sharing that exact name is removed.
            return "DELETE FROM tblArtists WHERE ArtistName=@artist";
        }
    }
}
