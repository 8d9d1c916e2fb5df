/*
 * Holds the SQL text for playlist storage. Regular playlists live in tblPlaylists, their ordered
 * track entries in tblEntries and their folders in tblPlaylistFolders, while smart playlists and
 * their folders use tblSmps and tblSmpFolders. Each constant is a template whose {n} slots are
 * filled with text. String slots have no quotes around them, so the value put in must already be a
 * complete SQL literal. Playlist order rests on Order_Id, which the entry insert, the entry delete
 * and both track queries all use.
 */
namespace Helium.Dal.SQL
{
    public static class PlaylistSqlConstants
    {
        /// <summary>
        /// The RIGHT JOIN keeps playlists that have no entries, and COUNT skips the NULL entry
        /// column those rows produce. An empty playlist therefore gets cnt 0, and one with 3
        /// entries gets cnt 3. System = 0 leaves out system playlists.
        /// </summary>
        public const string SQL_GET_PLAYLISTS = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE System= 0 AND User_Id = {0} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id";
        public const string SQL_GET_PLAYLIST_FOLDERS = "SELECT Folder_Id, Folder_Name, Folder_parent_id FROM tblPlaylistFolders WHERE User_Id={0}";
        /// <summary>
        /// Both INNER JOINs drop any entry whose track has no tblRating row for user {1}, so this
        /// can return fewer rows than SQL_GET_PLAYLIST_TRACK_COUNT counts. Rows come back in
        /// Order_ID order, which is the playlist order, and a track entered twice appears twice.
        /// </summary>
        public const string SQL_GET_TRACKS_FOR_PLAYLIST = "SELECT tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.filesize, tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, tblDetail.lyricist, tblDetail.AlbumSubtitle, tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, tblDetail.TotalArtists, tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified FROM tblDetail INNER JOIN tblEntries ON tblDetail.Detail_ID = tblEntries.Detail_ID INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblEntries.Playlist_id={0}) AND (tblRating.User_ID = {1}) ORDER BY tblEntries.Order_ID";
        /// <summary>
        /// Uses the same joins, filter and order as SQL_GET_TRACKS_FOR_PLAYLIST but returns only
        /// the ids, so the two results line up position by position.
        /// </summary>
        public const string SQL_GET_TRACK_IDS_FOR_PLAYLIST = "SELECT tblDetail.Detail_id FROM tblDetail INNER JOIN tblEntries ON tblDetail.Detail_ID = tblEntries.Detail_ID INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblEntries.Playlist_id={0}) AND (tblRating.User_ID = {1}) ORDER BY tblEntries.Order_ID";
        /// <summary>
        /// System is fixed at 0, so a playlist created here shows up in SQL_GET_PLAYLISTS. {0} is
        /// the name and must arrive as a quoted literal.
        /// </summary>
        public const string SQL_CREATE_PLAYLIST = "INSERT INTO tblPlaylists (Name, System, User_Id, folder_id) VALUES ({0}, 0, {1}, {2})";
        /// <summary>
        /// Matches on the name alone with no user filter, so when several playlists share a name,
        /// more than one id comes back.
        /// </summary>
        public const string SQL_GET_PLAYLIST_ID_BY_NAME = "SELECT Playlist_Id FROM tblPlaylists WHERE Name={0}";
        /// <summary>
        /// Order_Id sets the entry's position in the playlist. SQL_GET_MAX_ORDER_ID reads the
        /// current highest value for a playlist.
        /// </summary>
        public const string SQL_INSERT_ENTRY = "INSERT INTO tblEntries (Playlist_Id, Detail_Id, Order_Id) VALUES ({0}, {1}, {2})";
        public const string SQL_CREATE_PLAYLIST_FOLDER = "INSERT INTO tblPlaylistFolders (Folder_name, folder_parent_id, User_id) VALUES ({0},{1},{2})";
        /// <summary>
        /// Only the tblPlaylists row is named here. Removing the playlist's tblEntries rows is what
        /// SQL_CLEAR_PLAYLIST does.
        /// </summary>
        public const string SQL_DELETE_PLAYLIST = "DELETE FROM tblPlaylists WHERE playlist_id={0}";
        public const string SQL_DELETE_PLS_FOLDER = "DELETE FROM tblPlaylistFolders WHERE folder_id={0}";
        /// <summary>
        /// {0} holds the whole comparison, operator included. For example, '= 5' gives
        /// 'folder_parent_id = 5', so the caller picks the test.
        /// </summary>
        public const string SQL_GET_FOLDER_NAMES_IN_FOLDER = "SELECT folder_name FROM tblPlaylistFolders WHERE folder_parent_id {0}";
        public const string SQL_RENAME_FOLDER = "UPDATE tblPlaylistFolders SET Folder_Name = {0} WHERE folder_id={1}";
        /// <summary>
        /// Uses the same slot rule as SQL_GET_FOLDER_NAMES_IN_FOLDER: {0} must carry the operator
        /// as well as the value.
        /// </summary>
        public const string SQL_GET_PLAYLIST_NAMES_IN_FOLDER = "SELECT Name FROM tblPlaylists WHERE folder_id {0}";
        public const string SQL_RENAME_PLAYLIST = "UPDATE tblPlaylists SET Name = {0} WHERE Playlist_Id={1}";
        /// <summary>
        /// MAX yields NULL when the playlist has no entries, so whoever reads this value must
        /// handle that case before doing arithmetic on it.
        /// </summary>
        public const string SQL_GET_MAX_ORDER_ID = "SELECT Max(Order_ID) FROM tblEntries WHERE playlist_id={0}";
        /// <summary>
        /// Removes every entry at that Order_ID and leaves the other Order_ID values unchanged, so
        /// a gap remains. For example, removing 2 from 1, 2, 3 leaves 1, 3.
        /// </summary>
        public const string SQL_DELETE_FROM_PLAYLIST = "DELETE FROM tblEntries WHERE playlist_id={0} AND order_id={1}";
        public const string SQL_CLEAR_PLAYLIST = "DELETE FROM tblEntries WHERE playlist_id={0}";
        /// <summary>
        /// Counts all entries, without the tblRating join that the track queries use.
        /// </summary>
        public const string SQL_GET_PLAYLIST_TRACK_COUNT = "select count(entry_id) FROM tblEntries WHERE playlist_id={0}";
        /// <summary>
        /// Smart playlists keep their rule in the Definition column. This list reads only the id,
        /// name and folder.
        /// </summary>
        public const string SQL_GET_SMART_PLAYLISTS = "SELECT SMP_Id, Name, Folder_Id FROM tblSmps WHERE User_Id={0}";
        public const string SQL_CREATE_SMART_PLAYLIST = "INSERT INTO tblSmps (Name, Definition, Folder_Id, User_id) VALUES ({0}, {1}, {2}, {3})";
        /// <summary>
        /// Changes only the stored Definition. The name and folder change through
        /// SQL_RENAME_SMART_PLAYLIST and SQL_MOVE_SMART_PLAYLIST.
        /// </summary>
        public const string SQL_UPDATE_SMART_PLAYLIST = "UPDATE tblSmps SET Definition = {0} WHERE smp_id={1}";
        public const string SQL_GET_SMART_PLAYLIST_FOLDERS = "SELECT Folder_Id, Folder_Name, Folder_parent_id FROM tblSmpFolders WHERE User_Id={0}";
        public const string SQL_GET_SMART_PLAYLIST_NAME_BY_ID = "SELECT Name FROM tblSmps WHERE smp_id={0}";
        public const string GET_SMART_PLAYLIST_BY_ID = "SELECT Definition FROM tblSmps WHERE Smp_id={0}";
        /// <summary>
        /// As with the regular folder query, {0} carries the comparison operator along with the
        /// value.
        /// </summary>
        public const string SQL_GET_SMP_FOLDER_NAMES_IN_FOLDER = "SELECT folder_name FROM tblSmpFolders WHERE folder_parent_id {0}";
        public const string SQL_CREATE_SMP_PLAYLIST_FOLDER = "INSERT INTO tblSmpFolders (Folder_name, folder_parent_id, User_id) VALUES ({0},{1},{2})";
        public const string SQL_DELETE_SMART_PLAYLIST = "DELETE FROM tblSmps WHERE smp_id={0}";
        public const string SQL_DELETE_SMP_FOLDER = "DELETE FROM tblSmpFolders WHERE folder_id={0}";
        public const string SQL_RENAME_SMP_FOLDER = "UPDATE tblSmpFolders SET Folder_Name = {0} WHERE folder_id={1}";
        /// <summary>
        /// {0} again holds the full comparison, operator included.
        /// </summary>
        public const string SQL_GET_SMART_PLAYLIST_NAMES_IN_FOLDER = "SELECT Name FROM tblSmps WHERE folder_id {0}";
        public const string SQL_RENAME_SMART_PLAYLIST = "UPDATE tblSmps SET Name = {0} WHERE smp_Id={1}";
        /// <summary>
        /// {0} is the target folder id. The playlist's entries are not touched.
        /// </summary>
        public const string SQL_MOVE_PLAYLIST = "UPDATE tblPlaylists SET Folder_id = {0} WHERE playlist_id={1}";
        public const string SQL_MOVE_SMART_PLAYLIST = "UPDATE tblSmps SET Folder_id = {0} WHERE smp_id={1}";
        public const string SQL_GET_SMP_NAME_BY_ID = "SELECT Name FROM tblSmps WHERE smp_id={0}";
    }
}
