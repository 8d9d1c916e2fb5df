/*
 * Holds the SQL text for ordinary playlists, playlist folders and smart playlists as string
 * constants, with numbered placeholders such as {0} and {1} marking where values are put in. Some
 * queries come in several engine forms: a plain one plus _MYSQL, _SQLITE and sometimes _POSTGRE
 * variants. These variants differ in how the System column is quoted, in which way the outer join
 * is written, and in their GROUP BY lists. The class holds no state. Every constant is a complete
 * statement except the four *_NAMES_IN_FOLDER queries, whose placeholder must also supply the
 * comparison operator.
 */
namespace Helium.App.Dal.SQL;
/// <summary>
/// provides categorised access to sql constants
/// for platform and server specific sql
/// </summary>
public static class PlaylistSqlConstants
{
    /// <summary>
    /// Counts entries per playlist for user {0} through an outer join, so a playlist with no
    /// entries still returns a row. COUNT over the tblEntries column skips the NULLs the join fills
    /// in, so that playlist gets cnt 0, while one with three entries gets cnt 3. Only rows whose
    /// System column is 0 are kept.
    /// </summary>
    public const string SQL_GET_PLAYLISTS = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared, tblPlaylists.created FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE System=0 AND User_Id = {0} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared, tblPlaylists.created";
    /// <summary>
    /// MySQL form, which quotes the System column with backticks.
    /// </summary>
    public const string SQL_GET_PLAYLISTS_MYSQL = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared, tblPlaylists.created FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE `System`=0 AND User_Id = {0} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared";
    /// <summary>
    /// SQLite form, which writes the join as tblPlaylists LEFT JOIN tblEntries. This keeps the same
    /// rows as the RIGHT JOIN in the plain form, and it quotes System with backticks as the MySQL
    /// form does.
    /// </summary>
    public const string SQL_GET_PLAYLISTS_SQLITE = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared, tblPlaylists.created FROM tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE `System`=0 AND User_Id = {0} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared";
    /// <summary>
    /// PostgreSQL form, which uses the LEFT JOIN shape with an unquoted lowercase system column;
    /// PostgreSQL folds unquoted names to lowercase.
    /// </summary>
    public const string SQL_GET_PLAYLISTS_POSTGRE = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared, tblPlaylists.created FROM tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE system=0 AND User_Id = {0} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared";

    /// <summary>
    /// Uses the same count-per-playlist shape, narrowed to playlist {1}, which must also belong to
    /// user {0}; another user's playlist id therefore yields no row.
    /// </summary>
    public const string SQL_GET_PLAYLIST_BY_ID = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE System=0 AND User_Id = {0} AND tblplaylists.playlist_id = {1} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared";

    /// <summary>
    /// MySQL form of the single-playlist lookup, with System quoted by backticks.
    /// </summary>
    public const string SQL_GET_PLAYLIST_BY_ID_MYSQL = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE `System`=0 AND User_Id = {0} AND tblplaylists.playlist_id = {1} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared";

    /// <summary>
    /// SQLite form of the single-playlist lookup, using the LEFT JOIN shape.
    /// </summary>
    public const string SQL_GET_PLAYLIST_BY_ID_SQLITE = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared FROM tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE `System`=0 AND User_Id = {0} AND tblplaylists.playlist_id = {1} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared";

    /// <summary>
    /// Lists playlists other users have shared: Shared=1 and User_id&lt;&gt;{0} leave out the
    /// caller's own playlists. User_Id is selected so that each row names its owner, and the
    /// empty-playlist count works as in SQL_GET_PLAYLISTS.
    /// </summary>
    public const string SQL_GET_SHARED_PLAYLISTS = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id, tblPlaylists.created FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE System=0 AND Shared=1 AND User_id<>{0} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id, tblPlaylists.created";
    public const string SQL_GET_SHARED_PLAYLISTS_MYSQL = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id, tblPlaylists.created FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE `System`=0 AND Shared=1 AND User_id<>{0} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id";
    /// <summary>
    /// SQLite form, using the LEFT JOIN shape and backtick-quoted System.
    /// </summary>
    public const string SQL_GET_SHARED_PLAYLISTS_SQLITE = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id, tblPlaylists.created FROM tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE `System`=0 AND Shared=1 AND User_id<>{0} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id";
    /// <summary>
    /// PostgreSQL form, using the LEFT JOIN shape and an unquoted lowercase system column.
    /// </summary>
    public const string SQL_GET_SHARED_PLAYLISTS_POSTGRE = "SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id, tblPlaylists.created FROM tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE system=0 AND Shared=1 AND User_id<>{0} GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id";

    /// <summary>
    /// Returns the user's folders as a flat list; Folder_parent_id on each row is what links a
    /// folder to its parent.
    /// </summary>
    public const string SQL_GET_PLAYLIST_FOLDERS = "SELECT Folder_Id, Folder_Name, Folder_parent_id FROM tblPlaylistFolders WHERE User_Id={0}";

    /// <summary>
    /// Returns full track details in playlist order by Order_ID. The INNER JOIN to tblRating with
    /// User_ID = {1} keeps only tracks that have a rating row for that user, so a track without one
    /// is missing here although SQL_GET_TRACK_IDS_FOR_PLAYLIST still lists it. A track entered
    /// twice comes back twice.
    /// </summary>
    public const string SQL_GET_TRACKS_FOR_PLAYLIST = "SELECT tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.filesize, tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, tblDetail.lyricist, tblDetail.AlbumSubtitle, tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, tblDetail.TotalArtists, tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified,  tblDetail.rely_mmdd, tbldetail.recy_mmdd, tbldetail.orgy_mmdd, tbldetail.bps FROM tblDetail INNER JOIN tblEntries ON tblDetail.Detail_ID = tblEntries.Detail_ID INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblEntries.Playlist_id={0}) AND (tblRating.User_ID = {1}) ORDER BY tblEntries.Order_ID";

    /// <summary>
    /// Returns only entry track ids and added times, in Order_ID order. There is no rating join, so
    /// every entry of the playlist comes back.
    /// </summary>
    public const string SQL_GET_TRACK_IDS_FOR_PLAYLIST = "SELECT tblEntries.Detail_id ,tblEntries.added FROM tblEntries WHERE(tblEntries.Playlist_id = {0}) ORDER BY tblEntries.Order_ID ";

    /// <summary>
    /// Has no user filter, so playlists with the same name belonging to different users all match.
    /// The placeholder sits unquoted, so a text value must carry its own quotes.
    /// </summary>
    public const string SQL_GET_PLAYLIST_ID_BY_NAME = "SELECT Playlist_Id FROM tblPlaylists WHERE Name={0}";

    /// <summary>
    /// Order_Id sets the entry's position in the playlist; SQL_GET_MAX_ORDER_ID reads the current
    /// highest position.
    /// </summary>
    public const string SQL_INSERT_ENTRY_P = "INSERT INTO tblEntries (Playlist_Id, Detail_Id, Order_Id, Added) VALUES ({0}, {1}, {2}, {3})";

    /// <summary>
    /// folder_parent_id attaches the new folder under its parent in the tree that
    /// SQL_GET_PLAYLIST_FOLDERS returns.
    /// </summary>
    public const string SQL_CREATE_PLAYLIST_FOLDER = "INSERT INTO tblPlaylistFolders (Folder_name, folder_parent_id, User_id) VALUES ({0},{1},{2})";

    /// <summary>
    /// Removes only the tblPlaylists row. Entry rows are removed by SQL_CLEAR_PLAYLIST, which this
    /// statement does not do.
    /// </summary>
    public const string SQL_DELETE_PLAYLIST = "DELETE FROM tblPlaylists WHERE playlist_id={0}";
    public const string SQL_DELETE_PLS_FOLDER = "DELETE FROM tblPlaylistFolders WHERE folder_id={0}";

    /// <summary>
    /// No comparison operator follows folder_parent_id, so {0} must carry both the operator and the
    /// value, for example "= 7" or "IS NULL".
    /// </summary>
    public const string SQL_GET_FOLDER_NAMES_IN_FOLDER = "SELECT folder_name FROM tblPlaylistFolders WHERE folder_parent_id {0}";
    
    public const string SQL_RENAME_FOLDER = "UPDATE tblPlaylistFolders SET Folder_Name = {0} WHERE folder_id={1}";

    /// <summary>
    /// Uses the same open comparison as the folder-name query: {0} supplies the operator together
    /// with the folder_id value.
    /// </summary>
    public const string SQL_GET_PLAYLIST_NAMES_IN_FOLDER = "SELECT Name FROM tblPlaylists WHERE folder_id {0}";
    
    public const string SQL_RENAME_PLAYLIST = "UPDATE tblPlaylists SET Name = {0} WHERE Playlist_Id={1}";

    /// <summary>
    /// MAX yields NULL, not 0, for a playlist with no entries. For Order_IDs 1, 2 and 5 it gives 5,
    /// because gaps left by deletions are not closed.
    /// </summary>
    public const string SQL_GET_MAX_ORDER_ID = "SELECT Max(Order_ID) FROM tblEntries WHERE playlist_id={0}";

    /// <summary>
    /// Deletes by position rather than by track. If one track sits at order 2 and again at order 4,
    /// passing 4 removes only that copy, and later order ids are not renumbered.
    /// </summary>
    public const string SQL_DELETE_FROM_PLAYLIST = "DELETE FROM tblEntries WHERE playlist_id={0} AND order_id={1}";

    public const string SQL_CLEAR_PLAYLIST = "DELETE FROM tblEntries WHERE playlist_id={0}";

    /// <summary>
    /// Counts entries, so a track listed twice is counted twice.
    /// </summary>
    public const string SQL_GET_PLAYLIST_TRACK_COUNT = "select count(entry_id) FROM tblEntries WHERE playlist_id={0}";

    /// <summary>
    /// smart playlists
    /// </summary>
    public const string SQL_GET_SMART_PLAYLISTS = "SELECT SMP_Id, Name, Folder_Id, shared FROM tblSmps WHERE User_Id={0} OR shared IS NOT NULL";

    /// <summary>
    /// Definition stores the smart playlist's definition text. GET_SMART_PLAYLIST_BY_ID reads it
    /// back and SQL_UPDATE_SMART_PLAYLIST replaces it.
    /// </summary>
    public const string SQL_CREATE_SMART_PLAYLIST = "INSERT INTO tblSmps (Name, Definition, Folder_Id, User_id) VALUES ({0}, {1}, {2}, {3})";

    /// <summary>
    /// Changes only Definition; the name and folder are changed through the rename and move
    /// statements.
    /// </summary>
    public const string SQL_UPDATE_SMART_PLAYLIST = "UPDATE tblSmps SET Definition = {0} WHERE smp_id={1}";

    public const string SQL_GET_SMART_PLAYLIST_FOLDERS = "SELECT Folder_Id, Folder_Name, Folder_parent_id FROM tblSmpFolders WHERE User_Id={0}";

    /// <summary>
    /// Has the same text as SQL_GET_SMP_NAME_BY_ID.
    /// </summary>
    public const string SQL_GET_SMART_PLAYLIST_NAME_BY_ID = "SELECT Name FROM tblSmps WHERE smp_id={0}";

    public const string GET_SMART_PLAYLIST_BY_ID = "SELECT Definition FROM tblSmps WHERE Smp_id={0}";

    /// <summary>
    /// Uses an open comparison on folder_parent_id, so {0} supplies the operator and value, as in
    /// the ordinary-folder query, but against tblSmpFolders.
    /// </summary>
    public const string SQL_GET_SMP_FOLDER_NAMES_IN_FOLDER = "SELECT folder_name FROM tblSmpFolders WHERE folder_parent_id {0}";

    /// <summary>
    /// Smart-playlist folders live in tblSmpFolders, a tree separate from the ordinary playlist
    /// folders.
    /// </summary>
    public const string SQL_CREATE_SMP_PLAYLIST_FOLDER = "INSERT INTO tblSmpFolders (Folder_name, folder_parent_id, User_id) VALUES ({0},{1},{2})";
    public const string SQL_DELETE_SMART_PLAYLIST = "DELETE FROM tblSmps WHERE smp_id={0}";
    public const string SQL_DELETE_SMP_FOLDER = "DELETE FROM tblSmpFolders WHERE folder_id={0}";
    public const string SQL_RENAME_SMP_FOLDER = "UPDATE tblSmpFolders SET Folder_Name = {0} WHERE folder_id={1}";

    /// <summary>
    /// Uses an open comparison: {0} supplies the operator and the folder_id value.
    /// </summary>
    public const string SQL_GET_SMART_PLAYLIST_NAMES_IN_FOLDER = "SELECT Name FROM tblSmps WHERE folder_id {0}";
    public const string SQL_RENAME_SMART_PLAYLIST = "UPDATE tblSmps SET Name = {0} WHERE smp_Id={1}";
    
    /// <summary>
    /// Moving a playlist only rewrites its Folder_id; its entries are unaffected.
    /// </summary>
    public const string SQL_MOVE_PLAYLIST = "UPDATE tblPlaylists SET Folder_id = {0} WHERE playlist_id={1}";
    public const string SQL_MOVE_SMART_PLAYLIST = "UPDATE tblSmps SET Folder_id = {0} WHERE smp_id={1}";

    /// <summary>
    /// Has the same text as SQL_GET_SMART_PLAYLIST_NAME_BY_ID.
    /// </summary>
    public const string SQL_GET_SMP_NAME_BY_ID = "SELECT Name FROM tblSmps WHERE smp_id={0}";
}
