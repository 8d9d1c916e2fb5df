/*
 * SQL for a per-user play queue, stored as a tblPlaylists row flagged System=1 plus ordered rows
 * in tblEntries. The queue id comes from SQL_GET_PQ_ID or its MySQL form, and SQL_CREATE_PQ makes
 * that row. The entry statements read, clear and insert tblEntries rows by that id.
 */
namespace Helium.App.Dal.SQL
{
    public class PlayQueueSqlConstants
    {
        public const string SQL_GET_PQ_ID = "SELECT Playlist_ID FROM tblPlaylists WHERE System=1 AND User_ID={0}";
        /// <summary>
        /// Same query with System quoted in backticks, MySQL's identifier quoting.
        /// </summary>
        public const string SQL_GET_PQ_ID_MYSQL = "SELECT Playlist_ID FROM tblPlaylists WHERE `System`=1 AND User_ID={0}";
        /// <summary>
        /// {0} and {1} are the name and comment as SQL literals. System is fixed at 1 so the lookup
        /// queries find the row.
        /// </summary>
        public const string SQL_CREATE_PQ = "INSERT INTO tblPlaylists (Name, Comment, System, User_Id) VALUES ({0}, {1}, 1, {2})";


        /// <summary>
        /// {0} is the user whose rating row is joined and {1} the queue's playlist id. The INNER
        /// JOIN on tblRating drops queued tracks without a rating row for that user, and rows come
        /// back in queue order.
        /// </summary>
        public const string SQL_GET_PLAY_QUEUE = "SELECT " +
            "tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, " +
            "tblDetail.filesize, tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, " +
            "tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, " +
            "tblDetail.lyricist, tblDetail.AlbumSubtitle, tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, tblDetail.songoffset, tblDetail.ParentCurrentTrack, " +
            "tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, " +
            "tblDetail.TotalArtists, tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, " +
            "tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified,  " +
            "tblDetail.rely_mmdd, tbldetail.recy_mmdd, tbldetail.orgy_mmdd, tbldetail.bps " +
            "FROM tblDetail INNER JOIN tblEntries ON tblDetail.Detail_ID = tblEntries.Detail_ID INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE " +
            "(tblRating.User_ID = {0}) AND (tblEntries.Playlist_ID = {1}) ORDER BY tblEntries.Order_ID";

        /// <summary>
        /// Has no rating join, so every entry of playlist {0} is returned, with its Manual flag, in
        /// queue order.
        /// </summary>
        public const string SQL_GET_PLAY_QUEUE_IDS = "SELECT tblDetail.Detail_ID, tblEntries.Manual FROM tblDetail INNER JOIN tblEntries ON " +
            "tblDetail.Detail_ID = tblEntries.Detail_ID WHERE " +
            "(tblEntries.Playlist_ID = {0}) " +
            "ORDER BY tblEntries.Order_ID";

        /// <summary>
        /// Removes every entry of the playlist but leaves the playlist row itself.
        /// </summary>
        public const string SQL_CLEAR_PLAYQUEUE = "DELETE FROM tblEntries WHERE Playlist_ID={0}";


        /// <summary>
        /// {2} is the position read back by the ORDER BY Order_ID queries, and {3} is stored as
        /// Manual.
        /// </summary>
        public const string SQL_INSERT_PQ_ENTRY = "INSERT INTO tblEntries (Playlist_ID, Detail_ID, Order_ID, Manual) VALUES ({0}, {1}, {2}, {3})";

    }
}
