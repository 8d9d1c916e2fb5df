/*
 * Holds the SQL text for library and listening statistics. This covers totals over tracks,
 * artists, genres, years and labels, rankings by track count or play count, play history split by
 * date, hour, weekday and week, and rating spreads. Play figures join tblHistory, where each row
 * is one play, so a track played 3 times adds 3. Library figures count tblDetail rows or
 * link-table rows. Ranking templates have a slot right after SELECT and another after ORDER BY,
 * which are where SQL Server's TOP n and MySQL's LIMIT n go. Several queries come in a DATEPART
 * form and a _MYSQL form.
 */
using System.Linq;

namespace Helium.Dal.SQL
{
    public static class StatisticsSql
    {
        /// <summary>
        /// Has no FROM clause, so the caller must append the FROM, joins and filters. The trailing
        /// space lets that text be added directly.
        /// </summary>
        public const string SQL_GET_TOTAL_TRACKS = "SELECT COUNT(tblDetail.detail_id) ";

        /// <summary>
        /// Returns one row per distinct release year rather than a count, so the total is the
        /// number of rows read.
        /// </summary>
        public const string SQL_GET_TOTAL_YEARS = "SELECT DISTINCT releaseyear FROM tblAlbums";

        public const string SQL_GET_TOTAL_ARTISTS = "SELECT Count(artist_id) FROM tblArtists";

        public const string SQL_GET_TOTAL_GENRES = "SELECT Count(genre_id) FROM tblGenres";

        /// <summary>
        /// Counts history rows, which are plays, not distinct tracks.
        /// </summary>
        public const string SQL_GET_TOTAL_PLAYS_FOR_USER = "SELECT Count(detail_id) FROM tblHistory WHERE user_id={0}";

        /// <summary>
        /// {1} is the user id. If one Rock track is played 3 times and another once, Rock gets cnt
        /// 4. Empty genre names are left out.
        /// </summary>
        public const string SQL_MOST_PLAYED_GENRES = "SELECT {0} Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName FROM tblGenres INNER JOIN tblGenre_x_Detail ON tblGenres.Genre_ID = tblGenre_x_Detail.Genre_ID INNER JOIN tblDetail ON tblGenre_x_Detail.Detail_ID = tblDetail.Detail_ID INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID where (tblGenres.GenreName <> '') and (tblHistory.User_id = {1}) group by tblGenres.GenreName order by cnt desc {2}";

        /// <summary>
        /// Grouped by ArtistName alone, so two artists who share a name fold into one row.
        /// </summary>
        public const string SQL_MOST_PLAYED_ARTISTS = "SELECT {0} Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName FROM tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID INNER JOIN tblDetail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID where tblHistory.User_id = {1} group by tblArtists.ArtistName order by cnt desc {2}";

        /// <summary>
        /// Counts plays per tblDetail.relyear. Years of 0 or below are left out.
        /// </summary>
        public const string SQL_MOST_PLAYED_YEARS = "SELECT {0} count(tblDetail.detail_id) cnt, tblDetail.relyear FROM tblDetail INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID WHERE (tblDetail.relyear > 0) and (tblHistory.User_id = {1}) GROUP BY tblDetail.relyear ORDER BY cnt DESC {2}";
        
        /// <summary>
        /// Counts tracks per genre across the whole library rather than plays, with no user filter.
        /// A track linked to two genres counts once in each.
        /// </summary>
        public const string SQL_TOP_GENRES = "SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblGenres.GenreName FROM tblDetail INNER JOIN tblGenre_x_Detail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID INNER JOIN tblGenres ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID WHERE tblGenres.GenreName <> '' GROUP BY tblGenres.GenreName ORDER BY cnt DESC {1}";
        
        public const string SQL_TOP_ARTISTS = "SELECT {0} Count(tblArtist_x_Detail.Detail_ID) as cnt, tblArtists.ArtistName FROM tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID WHERE tblArtists.ArtistName <> '' GROUP BY tblArtists.ArtistName ORDER BY cnt desc {1}";

        public const string SQL_TOP_YEARS = "SELECT {0} Count(tblDetail.Detail_ID) as cnt, tblDetail.relyear FROM tblDetail WHERE tblDetail.relyear > 0 GROUP BY tblDetail.relyear ORDER BY cnt DESC {1}";

        public const string SQL_TOP_FILETYPES = "SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ItemType FROM tblDetail GROUP BY tblDetail.ItemType ORDER BY cnt DESC {1}";

        /// <summary>
        /// COUNT runs over joined rows, one per track-label link, not over distinct albums. An
        /// album of 10 tracks under one label therefore adds 10.
        /// </summary>
        public const string SQL_TOP_LABELS = "SELECT {0} COUNT(tblAlbums.Album_id) as cnt, tblLabels.LabelName FROM tblAlbums INNER JOIN tblDetail ON tbldetail.album_id = tblalbums.album_id INNER JOIN tblLabels_x_Detail ON tblDetail.Detail_ID = tblLabels_x_Detail.Detail_ID INNER JOIN tblLabels ON tblLabels_x_Detail.Label_ID = tblLabels.Label_ID WHERE tblLabels.LabelName <> '' GROUP BY tblLabels.LabelName ORDER BY cnt DESC {1}";

        /// <summary>
        /// Fixed at TOP 8 in SQL Server form, with no slots. It returns label ids rather than names
        /// and leaves out label id 1.
        /// </summary>
        public const string SQL_TOP_LABELS_EX = "SELECT TOP 8 COUNT(tbldetail.Album_id) as cnt, tbllabels_x_detail.label_id FROM tbldetail INNER JOIN tbllabels_x_detail ON tbllabels_x_detail.detail_id = tbldetail.detail_id WHERE tbllabels_x_detail.label_id<> 1 GROUP BY tbllabels_x_detail.label_id ORDER BY cnt DESC ";

        public const string SQL_TOP_RELEASETYPES = "SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ReleaseType FROM tblDetail WHERE tblDetail.ReleaseType <> 0 GROUP BY tblDetail.ReleaseType ORDER BY cnt DESC {1}";

        /// <summary>
        /// The dates sit inside quotes, so {0} and {1} take bare date text. BETWEEN includes both
        /// ends. Grouping is by the stored playeddate value, which gives one row per distinct
        /// value.
        /// </summary>
        public const string SQL_PLAYED_THIS_MONTH = "SELECT Count(detail_id), playeddate FROM tblHistory where playeddate between '{0}' and '{1}' AND user_id={2} group by playeddate ";

        /// <summary>
        /// DATEPART is the SQL Server form, and the next query is the MySQL form. This version has
        /// no user filter, so it covers every user's plays.
        /// </summary>
        public const string SQL_PLAYED_HOURS = "select DATEPART(hour, PlayedDate) as ph, count(history_id) from tblHistory group by DATEPART(hour, PlayedDate) order by ph asc ";

        /// <summary>
        /// WHERE 1 is always true, so every user's plays are counted here too.
        /// </summary>
        public const string SQL_PLAYED_HOURS_MYSQL = "SELECT HOUR(PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC";

        /// <summary>
        /// SQL Server numbers weekdays 1 to 7, based on the server's first-day setting. MySQL's
        /// WEEKDAY gives 0 for Monday through 6 for Sunday, so code reading the two forms must map
        /// days differently.
        /// </summary>
        public const string SQL_PLAYED_WEEKDAY = "select DATEPART(weekday, PlayedDate) as ph, count(history_id) from tblHistory where tblhistory.user_id={0} group by DATEPART(weekday, PlayedDate) order by ph asc ";

        /// <summary>
        /// Reuses the playinghour alias even though the value is a weekday.
        /// </summary>
        public const string SQL_PLAYED_WEEKDAY_MYSQL = "SELECT WEEKDAY(PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE tblhistory.user_id={0} GROUP BY playinghour ORDER BY playinghour ASC";

        /// <summary>
        /// Has no user filter. DATEPART(week) and MySQL's WEEKOFYEAR follow different
        /// week-numbering rules, so the same date can land in different week numbers in the two
        /// forms.
        /// </summary>
        public const string SQL_PLAYED_WEEK = "select DATEPART(week, PlayedDate) as ph, count(history_id) from tblHistory group by DATEPART(week, PlayedDate) order by ph asc ";

        public const string SQL_PLAYED_WEEK_MYSQL = "SELECT WEEKOFYEAR(PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC";

        /// <summary>
        /// rating &gt; 0 leaves out ratings of 0, and rows come in ascending rating order. The
        /// album and artist versions below have the same shape on their own tables.
        /// </summary>
        public const string SQL_TRACK_RATING = "SELECT Rating, COUNT(Rating_ID) AS count FROM tblrating WHERE user_id={0} AND rating > 0 GROUP BY Rating ORDER BY Rating ASC";

        public const string SQL_ALBUM_RATING = "SELECT Rating, COUNT(AlbumRating_ID) AS count FROM tblalbumrating WHERE user_id={0} AND rating > 0 GROUP BY Rating ORDER BY Rating ASC";

        public const string SQL_ARTIST_RATING = "SELECT Rating, COUNT(ArtistRating_ID) AS count FROM tblartistrating WHERE user_id={0} AND rating > 0 GROUP BY Rating ORDER BY Rating ASC";

        /// <summary>
        /// The range is half-open: &gt;= {0} and &lt; {1}. With {0} as a day's start and {1} as the
        /// next day's start, a play at exactly the next midnight belongs only to the next day. This
        /// differs from the inclusive BETWEEN in SQL_PLAYED_THIS_MONTH.
        /// </summary>
        public const string SQL_GET_TRACKS_FOR_DAY = "SELECT detail_id, playeddate FROM tblHistory WHERE (playeddate >= '{0}') AND (playeddate < '{1}') AND (user_id={2}) ORDER BY playeddate";

        /// <summary>
        /// Another fragment with no FROM clause. Unlike SQL_GET_TOTAL_TRACKS it has no trailing
        /// space, so any appended text must begin with one.
        /// </summary>
        public const string SQL_GET_TRACKS_IN_DB = "SELECT count(tblDetail.detail_id)";

        /// <summary>
        /// These DISTINCT-id fragments give their count as the number of rows returned once a FROM
        /// clause is appended.
        /// </summary>
        public const string SQL_GET_ALBUMS_IN_DB = "SELECT DISTINCT tblAlbums.album_id";

        public const string SQL_GET_ARTISTS_IN_DB = "SELECT DISTINCT tblArtists.artist_id";

        public const string SQL_GET_LABELS_IN_DB = "SELECT DISTINCT tblLabels.label_id";

        public const string SQL_GET_GENRES_IN_DB = "SELECT DISTINCT tblGenres.genre_id";

        /// <summary>
        /// SUM gives NULL rather than 0 when no rows match.
        /// </summary>
        public const string SQL_GET_TOTAL_LENGTH = "SELECT SUM(tblDetail.songlength)";

        /// <summary>
        /// Uses the same half-open range as SQL_GET_TRACKS_FOR_DAY, so back-to-back ranges never
        /// count a play twice.
        /// </summary>
        public const string SQL_PLAYED_DATE_RANGE = "SELECT count(Detail_Id) as cnt FROM tblHistory WHERE (playeddate >= '{0}') AND (playeddate < '{1}') AND (user_id={2})";

        public const string SQL_PLAYED_TOTAL = "SELECT count(tblHistory.Detail_ID) AS PlayedCount FROM tblHistory WHERE tblHistory.User_ID={0}";

        /// <summary>
        /// Returns NULL for a user with no history rows.
        /// </summary>
        public const string SQL_MIN_PLAYEDDATE = "select min(playeddate) from tblhistory where user_id = {0}";

        /// <summary>
        /// Ties in cnt are broken by genre name, so equal counts come back in a fixed alphabetical
        /// order.
        /// </summary>
        public const string SQL_TOP_GENRES_LIST = "SELECT {0} count(tblGenre_x_Detail.detail_id) as cnt, tblGenres.genreName from tblGenres inner join tblGenre_x_detail on tblGenre_x_detail.genre_id = tblGenres.genre_id where tblGenres.genreName<> '' group by (tblGenres.genrename) order by cnt desc, tblGenres.genreName {1}";

        /// <summary>
        /// Grouping by both name and id keeps two artists with the same name apart. Empty names and
        /// the 'various artists' name are left out.
        /// </summary>
        public const string SQL_TOP_ARTISTS_LIST = "select {0} count(tblArtists.Artist_id) as cnt, tblArtists.ArtistName, tblartists.artist_id from tblArtists inner join tblArtist_x_Detail on tblArtist_x_Detail.artist_id = tblArtists.artist_id inner join tblDetail on tblDetail.detail_id = tblArtist_x_Detail.detail_id where tblartists.artistname<> '' and tblartists.artistname<> 'various artists' group by tblArtists.artistName, tblartists.artist_id order by cnt desc, tblartists.artistname {1}";

        public const string SQL_TOP_YEARS_LIST = "select {0} count(tblDetail.Relyear) as cnt, tblDetail.Relyear from tblDetail where tblDetail.Relyear > 0 group by(tblDetail.Relyear) order by cnt desc, tblDetail.Relyear {1}";

        /// <summary>
        /// Has no join, so this counts tblLabels rows that share each label name, not tracks or
        /// albums.
        /// </summary>
        public const string SQL_TOP_LABELS_LIST = "select {0} count(tbllabels.label_id) as cnt, tbllabels.labelname from tbllabels where tbllabels.labelname <> '' group by(tbllabels.labelname) order by cnt desc, tbllabels.labelname {1}";

        /// <summary>
        /// Ordered by year ascending rather than by count. It counts albums by ReleaseYear, while
        /// the next query counts tracks by recording year.
        /// </summary>
        public const string SQL_RELEASES_BY_RELEASE_YEAR = "SELECT tblAlbums.ReleaseYear, COUNT(tblAlbums.Album_ID) FROM tblalbums WHERE tblAlbums.ReleaseYear > 0 GROUP BY tblAlbums.ReleaseYear ORDER BY tblAlbums.ReleaseYear ASC";

        public const string SQL_RELEASES_BY_RECORDNING_YEAR = "SELECT tblDetail.recyear, Count(tblDetail.Detail_ID) FROM tbldetail WHERE tblDetail.recyear > 0 GROUP BY tblDetail.recyear ORDER BY tblDetail.recyear ASC";
    }
}
