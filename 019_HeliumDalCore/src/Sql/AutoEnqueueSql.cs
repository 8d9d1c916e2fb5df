/*
 * Provides lookup queries that map a track to its album, first-listed artist, genres or release
 * year, and then back to matching track ids. A caller can chain a "for track" query with the
 * matching "from" query to widen one track into related tracks.
 */
namespace Helium.Dal.Core.Sql
{
    public static class AutoEnqueueSql
    {
        public const string SQL_GET_ALBUM_ID_FROM_DETAIL_ID = "SELECT album_id FROM tblDetail WHERE detail_id={0}";
        public const string SQL_GET_ALL_ALBUM_IDS = "SELECT DISTINCT album_id FROM tblAlbums";
        public const string SQL_GET_DETAIL_IDS_FOR_ALBUM = "SELECT detail_id FROM tblDetail WHERE album_id={0}";
        /// <summary>
        /// ordernumber=1 selects only the track's first-listed artist, matching the query below.
        /// </summary>
        public const string SQL_GET_ARTIST_ID_FROM_DETAIL_ID = "SELECT artist_id FROM tblartist_x_detail WHERE detail_id={0} AND ordernumber=1";
        public const string SQL_GET_TRACKS_FROM_ARTIST = "SELECT detail_id FROM tblArtist_x_detail WHERE artist_id={0} AND ordernumber=1";
        public const string SQL_GET_ALL_TRACKS = "SELECT detail_id FROM tblDetail";
        public const string SQL_GET_GENRE_ID_FOR_TRACK = "SELECT DISTINCT genre_id FROM tblGenre_x_detail WHERE detail_id={0}";
        /// <summary>
        /// {0} takes a comma-separated id list, so "3,7" produces IN (3,7).
        /// </summary>
        public const string SQL_GET_TRACKS_FROM_GENRE = "SELECT tblGenre_x_detail.detail_id FROM tblGenre_x_detail WHERE tblGenre_x_detail.genre_id IN ({0})";
        public const string SQL_GET_YEAR_FOR_TRACK = "SELECT relyear FROM tblDetail WHERE detail_id={0}";
        public const string SQL_GET_TRACKS_FROM_YEAR = "SELECT detail_id FROM tblDetail WHERE relyear={0}";
    }
}
