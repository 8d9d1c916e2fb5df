/*
 * Holds SQL text for library and listening statistics: totals, most-played and top-ranked genres,
 * artists, years and labels, play counts by hour, weekday and week, and rating distributions.
 * Several constants are bare SELECT clauses with no FROM and must be completed before they can
 * run. Others carry placeholders for a user id, date bounds, or text placed before the columns and
 * after ORDER BY, where a row limit fits. Time-bucket queries have a plain DATEPART form, as used
 * by SQL Server, plus _MYSQL, _POSTGRE and _SQLITE variants built on each engine's date functions,
 * and the bucket numbers they return differ between engines.
 */
namespace Helium.App.Dal.SQL;

public static class StatisticsSql
{
    /// <summary>
    /// Has no FROM clause, so it is a fragment that needs FROM and any filter appended. The same
    /// holds for the *_IN_DB constants and SQL_GET_TOTAL_LENGTH.
    /// </summary>
    public const string SQL_GET_TOTAL_TRACKS = "SELECT COUNT(tblDetail.detail_id) ";
    /// <summary>
    /// Returns one row per distinct album release year; a NULL year also forms a row.
    /// </summary>
    public const string SQL_GET_TOTAL_YEARS = "SELECT DISTINCT releaseyear FROM tblAlbums";
    public const string SQL_GET_TOTAL_ARTISTS = "SELECT Count(artist_id) FROM tblArtists";
    public const string SQL_GET_TOTAL_GENRES = "SELECT Count(genre_id) FROM tblGenres";
    /// <summary>
    /// Each tblHistory row counts as one play for the user.
    /// </summary>
    public const string SQL_GET_TOTAL_PLAYS_FOR_USER = "SELECT Count(detail_id) FROM tblHistory WHERE user_id={0}";

    /// <summary>
    /// Counts plays per genre, because joining tblHistory gives one row per play. A track played 3
    /// times adds 3, and a track linked to two genres adds to both. Empty genre names are dropped.
    /// {0} sits before the columns and {2} after ORDER BY, where a row limit written as TOP 10 or
    /// as LIMIT 10 fits.
    /// </summary>
    public const string SQL_MOST_PLAYED_GENRES = "SELECT {0} Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName FROM tblGenres INNER JOIN tblGenre_x_Detail ON tblGenres.Genre_ID = tblGenre_x_Detail.Genre_ID INNER JOIN tblDetail ON tblGenre_x_Detail.Detail_ID = tblDetail.Detail_ID INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID where (tblGenres.GenreName <> '') and (tblHistory.User_id = {1}) group by tblGenres.GenreName order by cnt desc {2}";
    /// <summary>
    /// Counts plays per artist in the same way, but has no filter on empty names.
    /// </summary>
    public const string SQL_MOST_PLAYED_ARTISTS = "SELECT {0} Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName FROM tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID INNER JOIN tblDetail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID where tblHistory.User_id = {1} group by tblArtists.ArtistName order by cnt desc {2}";
    /// <summary>
    /// relyear &gt; 0 keeps only tracks with a positive release year before counting their plays.
    /// </summary>
    public const string SQL_MOST_PLAYED_YEARS = "SELECT {0} count(tblDetail.detail_id) cnt, tblDetail.relyear FROM tblDetail INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID WHERE (tblDetail.relyear > 0) and (tblHistory.User_id = {1}) GROUP BY tblDetail.relyear ORDER BY cnt DESC {2}";

    /// <summary>
    /// Counts tracks in the library rather than plays, per non-empty genre name, with text slots
    /// {0} before the columns and {1} at the end.
    /// </summary>
    public const string SQL_TOP_GENRES = "SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblGenres.GenreName FROM tblDetail INNER JOIN tblGenre_x_Detail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID INNER JOIN tblGenres ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID WHERE tblGenres.GenreName <> '' GROUP BY tblGenres.GenreName ORDER BY cnt DESC {1}";

    /// <summary>
    /// Counts artist-track links per artist straight from tblArtist_x_Detail, without joining
    /// tblDetail.
    /// </summary>
    public const string SQL_TOP_ARTISTS = "SELECT {0} Count(tblArtist_x_Detail.Detail_ID) as cnt, tblArtists.ArtistName FROM tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID WHERE tblArtists.ArtistName <> '' GROUP BY tblArtists.ArtistName ORDER BY cnt desc {1}";
    public const string SQL_TOP_YEARS = "SELECT {0} Count(tblDetail.Detail_ID) as cnt, tblDetail.relyear FROM tblDetail WHERE tblDetail.relyear > 0 GROUP BY tblDetail.relyear ORDER BY cnt DESC {1}";
    public const string SQL_TOP_FILETYPES = "SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ItemType FROM tblDetail GROUP BY tblDetail.ItemType ORDER BY cnt DESC {1}";
    /// <summary>
    /// COUNT(Album_ID) runs over the joined track-label rows, so it counts tracks, not distinct
    /// albums. An album of 10 tracks under one label adds 10.
    /// </summary>
    public const string SQL_TOP_LABELS = "SELECT {0} COUNT(tblAlbums.Album_ID) as cnt, tblLabels.LabelName FROM tblAlbums INNER JOIN tblDetail ON tbldetail.Album_ID = tblalbums.Album_ID INNER JOIN tblLabels_x_Detail ON tblDetail.Detail_ID = tblLabels_x_Detail.Detail_ID INNER JOIN tblLabels ON tblLabels_x_Detail.Label_ID = tblLabels.Label_ID WHERE tblLabels.LabelName <> '' GROUP BY tblLabels.LabelName ORDER BY cnt DESC {1}";
    /// <summary>
    /// Uses a fixed TOP 8 row limit in SQL Server style, leaves out label_id 1, and returns label
    /// ids rather than names.
    /// </summary>
    public const string SQL_TOP_LABELS_EX = "SELECT TOP 8 COUNT(tbldetail.Album_ID) as cnt, tbllabels_x_detail.label_id FROM tbldetail INNER JOIN tbllabels_x_detail ON tbllabels_x_detail.detail_id = tbldetail.detail_id WHERE tbllabels_x_detail.label_id<> 1 GROUP BY tbllabels_x_detail.label_id ORDER BY cnt DESC ";

    /// <summary>
    /// Leaves out tracks whose ReleaseType is 0.
    /// </summary>
    public const string SQL_TOP_RELEASETYPES = "SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ReleaseType FROM tblDetail WHERE tblDetail.ReleaseType <> 0 GROUP BY tblDetail.ReleaseType ORDER BY cnt DESC {1}";

    /// <summary>
    /// The date placeholders sit inside quotes, so they take bare date text. Grouping on playeddate
    /// itself gives one row per distinct stored value.
    /// </summary>
    public const string SQL_PLAYED_THIS_MONTH = "SELECT Count(detail_id), playeddate FROM tblHistory where playeddate between '{0}' and '{1}' AND user_id={2} group by playeddate ";
    
    /// <summary>
    /// Buckets plays by hour over all users' history, since there is no user filter, and returns
    /// the hours in ascending order; the three hour variants below do the same.
    /// </summary>
    public const string SQL_PLAYED_HOURS = "select DATEPART(hour, PlayedDate) as ph, count(history_id) from tblHistory group by DATEPART(hour, PlayedDate) order by ph asc ";
    public const string SQL_PLAYED_HOURS_POSTGRE = "SELECT EXTRACT(hour FROM PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory GROUP BY playinghour ORDER BY playinghour ASC";
    public const string SQL_PLAYED_HOURS_MYSQL = "SELECT HOUR(PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC";
    /// <summary>
    /// strftime returns zero-padded text '00' to '23', so text ordering still matches numeric hour
    /// order.
    /// </summary>
    public const string SQL_PLAYED_HOURS_SQLITE = "SELECT strftime('%H',PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC";

    /// <summary>
    /// Weekday numbers differ by engine. DATEPART gives 1 to 7, starting from the day set by
    /// DATEFIRST; MySQL WEEKDAY gives Monday 0 to Sunday 6; PostgreSQL dow and SQLite %w give
    /// Sunday 0 to Saturday 6, with SQLite returning text. The variants alias this weekday value as
    /// playinghour.
    /// </summary>
    public const string SQL_PLAYED_WEEKDAY = "select DATEPART(weekday, PlayedDate) as ph, count(history_id) from tblHistory where tblhistory.user_id={0} group by DATEPART(weekday, PlayedDate) order by ph asc ";
    public const string SQL_PLAYED_WEEKDAY_MYSQL = "SELECT WEEKDAY(PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE tblhistory.user_id={0} GROUP BY playinghour ORDER BY playinghour ASC";
    public const string SQL_PLAYED_WEEKDAY_POSTGRE = "SELECT EXTRACT(dow FROM PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE tblhistory.user_id={0} GROUP BY playinghour ORDER BY playinghour ASC";
    public const string SQL_PLAYED_WEEKDAY_SQLITE = "SELECT strftime('%w', PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE tblhistory.user_id={0} GROUP BY playinghour ORDER BY playinghour ASC";
    
    /// <summary>
    /// Week numbers differ by engine and cover all users. WEEKOFYEAR and PostgreSQL week are ISO
    /// weeks 1 to 53, SQLite %W is 00 to 53 counted from the year's first Monday, and
    /// DATEPART(week) starts at 1 on the week holding the year's first day.
    /// </summary>
    public const string SQL_PLAYED_WEEK = "select DATEPART(week, PlayedDate) as ph, count(history_id) from tblHistory group by DATEPART(week, PlayedDate) order by ph asc ";
    public const string SQL_PLAYED_WEEK_MYSQL = "SELECT WEEKOFYEAR(PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC";
    public const string SQL_PLAYED_WEEK_SQLITE = "SELECT strftime('%W',PlayedDate) AS playinghour, COUNT(History_ID) AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC";
    public const string SQL_PLAYED_WEEK_POSTGRE = "SELECT EXTRACT('week' FROM PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory GROUP BY playinghour ORDER BY playinghour ASC";

    /// <summary>
    /// rating &gt; 0 leaves out unrated tracks. The query returns one row per rating value for the
    /// user, in ascending order, each with how many tracks carry it.
    /// </summary>
    public const string SQL_TRACK_RATING = "SELECT Rating, COUNT(Rating_ID) AS count FROM tblrating WHERE user_id={0} AND rating > 0 GROUP BY Rating ORDER BY Rating ASC";
    public const string SQL_ALBUM_RATING = "SELECT Rating, COUNT(AlbumRating_ID) AS count FROM tblalbumrating WHERE user_id={0} AND rating > 0 GROUP BY Rating ORDER BY Rating ASC";
    
    public const string SQL_ARTIST_RATING = "SELECT Rating, COUNT(ArtistRating_ID) AS count FROM tblartistrating WHERE user_id={0} AND rating > 0 GROUP BY Rating ORDER BY Rating ASC";
    
    /// <summary>
    /// Uses a half-open range, &gt;= {0} and &lt; {1}, so a day is passed as its midnight and the
    /// next midnight. A play exactly at the upper bound then belongs to the following day.
    /// </summary>
    public const string SQL_GET_TRACKS_FOR_DAY = "SELECT detail_id, playeddate FROM tblHistory WHERE (playeddate >= '{0}') AND (playeddate < '{1}') AND (user_id={2}) ORDER BY playeddate";

    public const string SQL_GET_TRACKS_IN_DB = "SELECT count(tblDetail.detail_id)";
    public const string SQL_GET_ALBUMS_IN_DB = "SELECT DISTINCT tblAlbums.Album_ID";
    public const string SQL_GET_ARTISTS_IN_DB = "SELECT DISTINCT tblArtists.artist_id";
    public const string SQL_GET_LABELS_IN_DB = "SELECT DISTINCT tblLabels.label_id";
    public const string SQL_GET_GENRES_IN_DB = "SELECT DISTINCT tblGenres.genre_id";

    public const string SQL_GET_TOTAL_LENGTH = "SELECT SUM(tblDetail.songlength)";

    /// <summary>
    /// Uses the same half-open bounds as SQL_GET_TRACKS_FOR_DAY but returns only the count.
    /// </summary>
    public const string SQL_PLAYED_DATE_RANGE = "SELECT count(Detail_Id) as cnt FROM tblHistory WHERE (playeddate >= '{0}') AND (playeddate < '{1}') AND (user_id={2})";
    public const string SQL_PLAYED_TOTAL = "SELECT count(tblHistory.Detail_ID) AS PlayedCount FROM tblHistory WHERE tblHistory.User_ID={0}";

    

    /// <summary>
    /// MIN returns NULL when the user has no history rows.
    /// </summary>
    public const string SQL_MIN_PLAYEDDATE = "select min(playeddate) from tblhistory where user_id = {0}";

    /// <summary>
    /// The secondary sort on genre name orders equal counts alphabetically, so a row limit cuts off
    /// the same rows every time.
    /// </summary>
    public const string SQL_TOP_GENRES_LIST = "SELECT {0} count(tblGenre_x_Detail.detail_id) as cnt, tblGenres.genreName from tblGenres inner join tblGenre_x_detail on tblGenre_x_detail.genre_id = tblGenres.genre_id where tblGenres.genreName<> '' group by (tblGenres.genrename) order by cnt desc, tblGenres.genreName {1}";
    /// <summary>
    /// Also leaves out the exact name 'various artists', returns artist_id for each row, and breaks
    /// ties on equal counts by name.
    /// </summary>
    public const string SQL_TOP_ARTISTS_LIST = "select {0} count(tblArtists.Artist_id) as cnt, tblArtists.ArtistName, tblartists.artist_id from tblArtists inner join tblArtist_x_Detail on tblArtist_x_Detail.artist_id = tblArtists.artist_id inner join tblDetail on tblDetail.detail_id = tblArtist_x_Detail.detail_id where tblartists.artistname<> '' and tblartists.artistname<> 'various artists' group by tblArtists.artistName, tblartists.artist_id order by cnt desc, tblartists.artistname {1}";
    public const string SQL_TOP_YEARS_LIST = "select {0} count(tblDetail.Relyear) as cnt, tblDetail.Relyear from tblDetail where tblDetail.Relyear > 0 group by(tblDetail.Relyear) order by cnt desc, tblDetail.Relyear {1}";
    public const string SQL_TOP_LABELS_LIST = "select {0} count(tbllabels_x_detail.detail_id) as cnt, tbllabels.labelname from tbllabels inner join tbllabels_x_detail on tbllabels_x_detail.label_id = tbllabels.label_id where tbllabels.labelname <> '' group by(tbllabels.labelname) order by cnt desc, tbllabels.labelname {1}";

    /// <summary>
    /// Counts albums per release year, skipping year 0 and below, in ascending year order.
    /// </summary>
    public const string SQL_RELEASES_BY_RELEASE_YEAR = "SELECT tblAlbums.ReleaseYear, COUNT(tblAlbums.Album_ID) FROM tblalbums WHERE tblAlbums.ReleaseYear > 0 GROUP BY tblAlbums.ReleaseYear ORDER BY tblAlbums.ReleaseYear ASC";
    /// <summary>
    /// Counts tracks per recording year, skipping year 0 and below, in ascending year order.
    /// </summary>
    public const string SQL_RELEASES_BY_RECORDNING_YEAR = "SELECT tblDetail.recyear, Count(tblDetail.Detail_ID) FROM tbldetail WHERE tblDetail.recyear > 0 GROUP BY tblDetail.recyear ORDER BY tblDetail.recyear ASC";
}
