/*
 * Holds the SQL text for library updates: changing ratings and album data, finding files under a
 * path, and deleting tracks, subtracks, albums and their genre and label links, with numbered
 * placeholders filled in by position.
 */
using System;

namespace Helium.Dal.Core.Sql
{
    /// <summary>
    /// Being const, these strings are copied into any calling assembly at compile time, so edits
    /// need those callers rebuilt.
    /// </summary>
    public static class UpdateLibrarySqlConstants
    {
        public const String SQL_UPDATE_RATING = "UPDATE tblRating SET rating={0} WHERE user_id={1} AND detail_id={2}";
        /// <summary>
        /// Max collapses the detail rows of one album into a single name and yields NULL when the
        /// album has no rows.
        /// </summary>
        public const String SQL_GET_ALBUM_NAME_FROM_DETAIL = "SELECT Max(tblDetail.Album) FROM tblDetail WHERE album_id={0}";
        public const String SQL_UPDATE_ALBUM_NAME = "UPDATE tblAlbums SET AlbumName={0} WHERE Album_id={1}";
        /// <summary>
        /// The argument must carry its own LIKE wildcards, and the IS NULL test keeps subtracks out
        /// of the result.
        /// </summary>
        public const String SQL_GET_ALL_FILES_IN_PATH = "SELECT filename, LastModified, filesize, path, detail_id, totalartists, artist, album_id, mixmaster FROM tblDetail WHERE path LIKE {0} AND Parent_Detail_ID IS NULL ";
        public const String SQL_UPDATE_PATH_FOR_ITEM = "UPDATE tblDetail SET path = {0} WHERE detail_id = {1}";
        public const String SQL_DELETE_ITEM = "DELETE FROM tblDetail WHERE detail_id = {0}";
        /// <summary>
        /// Removes only child rows of the given item, not the item itself.
        /// </summary>
        public const String SQL_DELETE_ITEM_ST = "DELETE FROM tblDetail WHERE parent_detail_id = {0}";
        /// <summary>
        /// A count of zero means no tracks reference the album.
        /// </summary>
        public const String SQL_GET_FILES_FROM_ALBUM = "SELECT count(detail_id) FROM tblDetail WHERE album_id={0}";
        public const String SQL_DELETE_ALBUM = "DELETE FROM tblAlbums WHERE album_id={0}";
        public const String SQL_DELETE_SUBTRACKS = "DELETE FROM tblDetail WHERE parent_detail_id={0}";
        /// <summary>
        /// Gathers artists from an item's subtracks, not from the item's own row.
        /// </summary>
        public const String SQL_GET_ARTISTS_FROM_SUBTRACK = "SELECT tblArtist_x_Detail.artist FROM tblArtist_x_Detail INNER JOIN tblDetail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID WHERE tblDetail.Parent_Detail_ID = {0}";
        public const String SQL_GET_SYNC_FOLDERS = "SELECT AddPath_ID, Path FROM tblAddPaths ORDER BY Path";
        public const String SQL_GET_ALBUM_PICTURE = "SELECT AlbumPicturePath, AlbumPath FROM tblAlbums WHERE Album_ID = {0}";
        public const String SQL_UPDATE_ALBUM_PICTURE = "UPDATE tblAlbums SET AlbumPicturePath = {0} WHERE Album_ID = {1}";
        public const String SQL_GET_ALBUM_DATA = "SELECT AlbumName, AlbumArtist, AlbumPicturePath, AlbumPath, AlbumVersion, AlbumLabel FROM tblAlbums WHERE Album_ID = {0}";
        public const String SQL_GET_ARTISTS_FOR_TRACK = "SELECT Artist FROM tblArtist_x_Detail WHERE Detail_id={0}";
        public const String SQL_DELETE_GENRE_ENTRY = "DELETE FROM tblGenre_x_Detail WHERE Detail_ID={0}";
        public const String SQL_DELETE_LABEL_ENTRY = "DELETE FROM tblLabels_x_Detail WHERE Detail_ID={0}";
    }
}
