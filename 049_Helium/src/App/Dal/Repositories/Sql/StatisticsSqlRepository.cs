/*
 * Builds the SQL text for listening and library statistics: counts by genre, artist, year,
 * country, label, file type, rating, hour, weekday, week and day, plus chart and total queries
 * over a date range. Most methods take a DatabaseTypes value and pick the dialect in a switch
 * expression. The switch arms differ mainly in how the row cap is written and how dates are split
 * into parts, and any enum value not listed gives an empty string. None of the methods reads or
 * keeps state, and none runs a query. Values reach the database only through the named parameters
 * @maxv, @userid, @startd, @endd and @itemtype, which the caller must bind before executing.
 */
using System.Text;
using Helium.App.Dal.Repositories.Sql;
using Helium.Abstractions.Types;

namespace Helium.App.Dal.Repositories.Sql;
/// <summary>
/// The class has no fields, so any method can be called at any time, in any order and from any
/// thread, and each call builds its result fresh.
/// </summary>
public static class StatisticsSqlRepository
{
    /// <summary>
    /// Counts plays per genre for one user. Each history row joins to its track and then to every
    /// genre linked to that track, so one play of a track tagged with two genres adds 1 to each
    /// genre. Genres with a blank name are dropped, and rows with equal cnt come back in no defined
    /// order.
    /// </summary>
    public static string GetMostPlayedGenresSql(DatabaseTypes database)
    {

        // Both dialects cap the result at @maxv rows. SQL Server writes this as TOP (@maxv) at the
        // start, and the other three engines write LIMIT @maxv at the end, so the caller binds the
        // same parameter either way. The default arm returns string.Empty rather than throwing.
        return database switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@maxv) Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName " +
                "FROM tblgenres " +
                "INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.genre_id=tblgenres.genre_id " +
                "INNER JOIN tbldetail ON tbldetail.detail_id=tblgenre_x_detail.detail_id " +
                "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id " +
                "WHERE (tblGenres.GenreName <> '') AND (tblHistory.User_id = @userid)" +
                " GROUP BY tblGenres.GenreName ORDER BY cnt DESC",
            DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName " +
                "FROM tblgenres " +
                "INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.genre_id=tblgenres.genre_id " +
                "INNER JOIN tbldetail ON tbldetail.detail_id=tblgenre_x_detail.detail_id " +
                "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id " +
                "WHERE (tblGenres.GenreName <> '') AND (tblHistory.User_id = @userid)" +
                " GROUP BY tblGenres.GenreName ORDER BY cnt DESC LIMIT @maxv",

            _ => string.Empty,
        };
    }
    /// <summary>
    /// Uses the same join path as the genre version, but through the artist link table. It drops
    /// only the exact name 'Various Artists', so artists with a blank name stay in the result.
    /// </summary>
    public static string GetMostPlayedArtistsSql(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer =>
                "SELECT TOP (@maxv) Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName "
                + "FROM tblartists "
                + "INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id=tblartists.artist_id "
                + "INNER JOIN tbldetail ON tbldetail.detail_id=tblartist_x_detail.detail_id "
                + "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id "
                + "WHERE (tblHistory.User_id = @userid) AND (tblArtists.ArtistName <> 'Various Artists') "
                + "GROUP BY tblArtists.ArtistName ORDER BY cnt DESC",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName "
                    + "FROM tblartists "
                    + "INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id=tblartists.artist_id "
                    + "INNER JOIN tbldetail ON tbldetail.detail_id=tblartist_x_detail.detail_id "
                    + "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id "
                    + "WHERE (tblHistory.User_id = @userid) AND (tblArtists.ArtistName <> 'Various Artists') "
                    + "GROUP BY tblArtists.ArtistName ORDER BY cnt DESC LIMIT @maxv",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Counts one user's plays per release year taken from the track row. There is no genre or
    /// artist join, so each play adds exactly 1. The filter relyear &gt; 0 drops zero and negative
    /// years.
    /// </summary>
    public static string GetMostPlayedYearsSql(DatabaseTypes dbType)
    {
        // The alias cnt is written without AS, which all four engines accept.
        return dbType switch
        {
            DatabaseTypes.SQLServer =>
    "SELECT TOP (@maxv) count(tblDetail.detail_id) cnt, tblDetail.relyear "
    + "FROM tbldetail "
    + "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id "
    + "WHERE (tblDetail.relyear > 0) AND (tblHistory.User_id = @userid) "
    + "GROUP BY tblDetail.relyear "
    + "ORDER BY cnt DESC",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT count(tblDetail.detail_id) cnt, tblDetail.relyear "
                    + "FROM tbldetail "
                    + "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id "
                    + "WHERE (tblDetail.relyear > 0) AND (tblHistory.User_id = @userid) "
                    + "GROUP BY tblDetail.relyear "
                    + "ORDER BY cnt DESC LIMIT @maxv",
            _ => string.Empty,
        };
    }
    public static string GetTopGenresSql(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@maxv) COUNT(tblDetail.Detail_ID) as cnt, tblGenres.GenreName " +
                "FROM tblgenres " +
            "INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.genre_id=tblgenres.genre_id " +
            "INNER JOIN tbldetail ON tbldetail.detail_id=tblgenre_x_detail.detail_id " +
                "WHERE tblGenres.GenreName <> '' GROUP BY tblGenres.GenreName ORDER BY cnt DESC",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT COUNT(tblDetail.Detail_ID) as cnt, tblGenres.GenreName FROM tblgenres " +
                    "INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.genre_id=tblgenres.genre_id " +
                    "INNER JOIN tbldetail ON tbldetail.detail_id=tblgenre_x_detail.detail_id " +
                    "WHERE tblGenres.GenreName <> '' GROUP BY tblGenres.GenreName ORDER BY cnt DESC LIMIT @maxv",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Counts artist link rows per artist name across the library. The name filter drops both blank
    /// names and 'Various Artists'. Artists that share a name merge into one row because grouping
    /// is by name only.
    /// </summary>
    public static string GetTopArtistsSql(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@maxv) Count(tblArtist_x_Detail.Detail_ID) as cnt, tblArtists.ArtistName FROM tblartists " +
                "INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id=tblartists.artist_id " +
                "INNER JOIN tbldetail ON tbldetail.detail_id=tblartist_x_detail.detail_id " +
                "WHERE (tblArtists.ArtistName <> '') AND (tblArtists.ArtistName <> 'Various Artists') GROUP BY tblArtists.ArtistName ORDER BY cnt DESC",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT Count(tblArtist_x_Detail.Detail_ID) as cnt, tblArtists.ArtistName FROM tblartists " +
                    "INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id=tblartists.artist_id " +
                    "INNER JOIN tbldetail ON tbldetail.detail_id=tblartist_x_detail.detail_id " +
                    "WHERE (tblArtists.ArtistName <> '') AND (tblArtists.ArtistName <> 'Various Artists') GROUP BY tblArtists.ArtistName ORDER BY cnt DESC LIMIT @maxv",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Reaches the release year through the artist link table, so a track contributes once per
    /// linked artist. Example: a track with relyear 1990 linked to two artists adds 2 to the 1990
    /// count, and a track with no artist link adds nothing.
    /// </summary>
    public static string GetTopYearsSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer =>
    "SELECT TOP (@maxv) Count(tblDetail.Detail_ID) as cnt, tblDetail.relyear FROM tblartists " +
    "INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id=tblartists.artist_id " +
    "INNER JOIN tbldetail ON tbldetail.detail_id=tblartist_x_detail.detail_id " +
    "WHERE tblDetail.relyear > 0 GROUP BY tblDetail.relyear ORDER BY cnt DESC",

            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT Count(tblDetail.Detail_ID) as cnt, tblDetail.relyear " +
                    "FROM tblartists " +
                    "INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id=tblartists.artist_id " +
                    "INNER JOIN tbldetail ON tbldetail.detail_id=tblartist_x_detail.detail_id " +
                    "WHERE tblDetail.relyear > 0 GROUP BY tblDetail.relyear ORDER BY cnt DESC LIMIT @maxv",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Counts artist-to-track links per country. Artists whose country_id has no match in
    /// tblcountries drop out of the inner join. Grouping by both id and name returns the id with
    /// each name.
    /// </summary>
    public static string GetTopCountriesSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer =>
    "SELECT TOP (@maxv) Count(tblartist_x_detail.detail_id) as cnt, tblcountries.country_id, tblcountries.countryname " +
    "FROM tblcountries " +
    "inner join tblartists on tblcountries.country_id = tblartists.country_id " +
    "inner join tblartist_x_detail on tblartists.artist_id = tblartist_x_detail.artist_id " +
    "group by tblcountries.country_id, tblcountries.countryname " +
    "order by cnt desc",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT Count(tblartist_x_detail.detail_id) as cnt, tblcountries.country_id, tblcountries.countryname " +
                    "FROM tblcountries " +
                    "inner join tblartists on tblcountries.country_id = tblartists.country_id " +
                    "inner join tblartist_x_detail on tblartists.artist_id = tblartist_x_detail.artist_id " +
                    "group by tblcountries.country_id, tblcountries.countryname " +
                    "order by cnt desc LIMIT @maxv",
            _ => string.Empty,
        };
    }
    public static string PlayedThisMonth(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT Count(detail_id), playeddate FROM tblHistory where playeddate between @startd and @endd AND user_id=@userid group by playeddate ",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Builds a play-count histogram by hour of day over every row in tblhistory, with no user
    /// filter. SQLite's strftime('%H') returns two-digit text such as '07', while the other engines
    /// return numbers from 0 to 23. WHERE 1 is a literal true in SQLite and MySQL. The SQL Server
    /// arm names its columns differently, so read them by position.
    /// </summary>
    public static string PlayedHours(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite => "SELECT strftime('%H',PlayedDate) AS playinghour, COUNT(History_ID) AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC",
            DatabaseTypes.SQLServer => "select DATEPART(hour, PlayedDate) as ph, count(history_id) from tblHistory group by DATEPART(hour, PlayedDate) order by ph asc ",
            DatabaseTypes.MySQL => "SELECT HOUR(PlayedDate) AS playinghour, COUNT(History_ID) AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC",
            DatabaseTypes.PostgreSQL => "SELECT EXTRACT(hour FROM PlayedDate) AS playinghour, COUNT(History_ID) AS playcount FROM tblhistory GROUP BY playinghour ORDER BY playinghour ASC",
            _ => string.Empty,
        };
    }
    public static string PlayedWeekdays(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite => "SELECT strftime('%w', PlayedDate) AS playinghour, COUNT(History_ID) AS playcount FROM tblhistory WHERE tblhistory.user_id=@userid GROUP BY playinghour ORDER BY playinghour ASC",
            DatabaseTypes.SQLServer => "select DATEPART(weekday, PlayedDate) as ph, count(history_id) from tblHistory where tblhistory.user_id=@userid group by DATEPART(weekday, PlayedDate) order by ph asc ",
            DatabaseTypes.MySQL => "SELECT WEEKDAY(PlayedDate) AS playinghour, COUNT(History_ID) AS playcount FROM tblhistory WHERE tblhistory.user_id=@userid GROUP BY playinghour ORDER BY playinghour ASC",
            DatabaseTypes.PostgreSQL => "SELECT EXTRACT(dow FROM PlayedDate) AS playinghour, COUNT(History_ID) AS playcount FROM tblhistory WHERE tblhistory.user_id=@userid GROUP BY playinghour ORDER BY playinghour ASC",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Week numbers merge across years, so week 10 of every year lands in one bucket. The ranges
    /// differ by engine: SQLite %W gives text '00'–'53' with weeks starting Monday, MySQL
    /// WEEKOFYEAR gives 1–53, PostgreSQL gives ISO weeks 1–53, and SQL Server's week depends on
    /// DATEFIRST. There is no user filter.
    /// </summary>
    public static string PlayedWeeks(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite => "SELECT strftime('%W',PlayedDate) AS playinghour, COUNT(History_ID) AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC",
            DatabaseTypes.SQLServer => "select DATEPART(week, PlayedDate) as ph, count(history_id) from tblHistory group by DATEPART(week, PlayedDate) order by ph asc ",
            DatabaseTypes.MySQL => "SELECT WEEKOFYEAR(PlayedDate) AS playinghour, COUNT(History_ID) AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC",
            DatabaseTypes.PostgreSQL => "SELECT EXTRACT('week' FROM PlayedDate) AS playinghour, COUNT(History_ID) AS playcount FROM tblhistory GROUP BY playinghour ORDER BY playinghour ASC",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Returns one row per rating value the user has actually given, in ascending order. The filter
    /// rating &gt; 0 drops zero ratings. Example: three tracks rated 4 and one rated 5 yield the
    /// rows (4, 3) and (5, 1), and a rating value nobody gave has no row.
    /// </summary>
    public static string TrackRating(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT Rating, COUNT(Rating_ID) AS count FROM tblrating WHERE user_id=@userid AND rating > 0 GROUP BY Rating ORDER BY Rating ASC",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Works like TrackRating but reads album ratings, counting AlbumRating_ID per rating value for
    /// the user.
    /// </summary>
    public static string AlbumRating(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT Rating, COUNT(AlbumRating_ID) AS count FROM tblalbumrating WHERE user_id=@userid AND rating > 0 GROUP BY Rating ORDER BY Rating ASC",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Works like TrackRating but reads artist ratings, counting ArtistRating_ID per rating value
    /// for the user.
    /// </summary>
    public static string ArtistRating(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT Rating, COUNT(ArtistRating_ID) AS count FROM tblartistrating WHERE user_id=@userid AND rating > 0 GROUP BY Rating ORDER BY Rating ASC",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Has no dialect parameter, so this one text serves every engine. The join to tbldetail yields
    /// one row per track, so COUNT(Album_ID) counts tracks rather than distinct albums. Example: an
    /// album from year 2000 with 12 tracks adds 12 to 2000. Albums with no tracks are not counted.
    /// </summary>
    public static string GetReleasesByReleaseYearSql()
    {
        return "SELECT tblAlbums.ReleaseYear, COUNT(tblAlbums.Album_ID) " +
            "FROM tblalbums " +
            "INNER JOIN tbldetail ON tbldetail.album_id=tblalbums.album_id " +
            "WHERE tblAlbums.ReleaseYear > 0  " +
            "GROUP BY tblAlbums.ReleaseYear  " +
            "ORDER BY tblAlbums.ReleaseYear ASC";
    }
    /// <summary>
    /// Counts track rows per recording year over the whole library, sorted by year ascending. Years
    /// of zero or below are excluded. The mixed case in the column names only works where
    /// identifiers are case-insensitive.
    /// </summary>
    public static string GetReleasesByRecordingYearSql()
    {
        return "SELECT tblDetail.recyear, COUNT(tblDetail.Detail_Id) " +
            "FROM tbldetail " +
            "WHERE tblDetail.Recyear > 0  " +
            "GROUP BY tblDetail.RecYear  " +
            "ORDER BY tblDetail.RecYear ASC ";
    }
    public static string GetTopFiletypesSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer =>
    "SELECT TOP (@maxv) COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ItemType " +
    "FROM tbldetail " +
    "WHERE tblDetail.ItemType IS NOT NULL GROUP BY tblDetail.ItemType ORDER BY cnt DESC",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ItemType FROM tbldetail WHERE tblDetail.ItemType IS NOT NULL GROUP BY tblDetail.ItemType ORDER BY cnt DESC LIMIT @maxv",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Returns label ids, not names, so names must be looked up separately. Rows linked to label_id
    /// -1 are excluded. COUNT(tbldetail.Album_ID) counts linked track rows that have a non-null
    /// album id, so several tracks from one album each add 1.
    /// </summary>
    public static string GetTopLabelsSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@maxv) COUNT(tbldetail.Album_ID) as cnt, tbllabels_x_detail.label_id " +
                "FROM tbllabels " +
                "INNER JOIN tbllabels_x_detail ON tbllabels_x_detail.label_id=tbllabels.label_id " +
                "INNER JOIN tbldetail ON tbldetail.detail_id=tbllabels_x_detail.detail_id " +
                "WHERE tbllabels_x_detail.label_id <> -1 GROUP BY tbllabels_x_detail.label_id ORDER BY cnt DESC",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT COUNT(tbldetail.Album_ID) as cnt, tbllabels_x_detail.label_id " +
                    "FROM tbllabels " +
                    "INNER JOIN tbllabels_x_detail ON tbllabels_x_detail.label_id=tbllabels.label_id " +
                    "INNER JOIN tbldetail ON tbldetail.detail_id=tbllabels_x_detail.detail_id " +
                    "WHERE tbllabels_x_detail.label_id <> -1 GROUP BY tbllabels_x_detail.label_id ORDER BY cnt DESC LIMIT @maxv",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// No rows are filtered out, so tracks with a NULL ReleaseType form a single group of their own
    /// in the result.
    /// </summary>
    public static string GetTopReleaseTypesSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@maxv) COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ReleaseType FROM tbldetail GROUP BY tblDetail.ReleaseType ORDER BY cnt DESC",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ReleaseType FROM tbldetail GROUP BY tblDetail.ReleaseType ORDER BY cnt DESC LIMIT @maxv",
            _ => string.Empty,
        };
    }
    public static string GetFileTypeTrendSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer => "select count(detail_id), ( ltrim(str(DATEPART(year, AddedDate))) + '-' + REPLACE(str(DATEPART(month, AddedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, AddedDate), 2), space(1), '0') ) from tblDetail where itemtype = @itemtype group by ( ltrim(str(DATEPART(year, AddedDate))) + '-' + REPLACE(str(DATEPART(month, AddedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, AddedDate), 2), space(1), '0') ) ",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT Count(detail_id), DATE(AddedDate) DateOnly from tblDetail where itemtype = @itemtype group by DateOnly",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Uses the same day-string technique as GetFileTypeTrendSql, but counts one user's plays per
    /// PlayedDate day instead of additions per item type.
    /// </summary>
    public static string GetPlayTrendSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer => "select count(detail_id), ( ltrim(str(DATEPART(year, PlayedDate))) + '-' + REPLACE(str(DATEPART(month, PlayedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, PlayedDate), 2), space(1), '0') ) from tblHistory where user_id = @userid group by ( ltrim(str(DATEPART(year, PlayedDate))) + '-' + REPLACE(str(DATEPART(month, PlayedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, PlayedDate), 2), space(1), '0') ) ",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL => "SELECT Count(detail_id), DATE(PlayedDate) DateOnly from tblHistory where user_id = @userid group by DateOnly",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Counts tracks added per day, skipping rows whose AddedDate is NULL. The non-SQL Server arm
    /// groups by the DATE expression itself rather than by the alias.
    /// </summary>
    public static string GetAddedTrendSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer => "select count(detail_id), ( ltrim(str(DATEPART(year, AddedDate))) + '-' + REPLACE(str(DATEPART(month, AddedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, AddedDate), 2), space(1), '0') ) from tblDetail where AddedDate is not null group by ( ltrim(str(DATEPART(year, AddedDate))) + '-' + REPLACE(str(DATEPART(month, AddedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, AddedDate), 2), space(1), '0') ) ",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL => "SELECT Count(detail_id), DATE(AddedDate) DateOnly from tblDetail where addeddate is not null group by Date(AddedDate)",
            _ => string.Empty,
        };
    }
    public static string GetTracksForDay(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT detail_id, playeddate FROM tblHistory WHERE (playeddate >= @startd) AND (playeddate < @endd) AND (user_id=@userid) ORDER BY playeddate",
            _ => string.Empty,
        };
    }
    public static string GetTracksInDatabase(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT count(tblDetail.detail_id)",
            _ => string.Empty,
        };
    }
    public static string GetAlbumsInDatabase(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT DISTINCT tblAlbums.Album_ID",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// DISTINCT returns one row per artist id, so the number of returned rows equals the number of
    /// distinct artists.
    /// </summary>
    public static string GetArtistsInDatabase(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT DISTINCT artist_id FROM tblArtists",
            _ => string.Empty,
        };
    }
    public static string GetLabelsInDatabase(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT DISTINCT tblLabels.label_id",
            _ => string.Empty,
        };
    }
    public static string GetGenresInDatabase(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT DISTINCT tblGenres.genre_id",
            _ => string.Empty,
        };
    }
    public static string GetTotalLength(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT SUM(tblDetail.songlength)",
            _ => string.Empty,
        };
    }
    public static string GetPlayedDateRange(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT count(Detail_Id) as cnt FROM tblHistory WHERE (playeddate >= @startd) AND (playeddate < @endd) AND (user_id=@userid)",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Counts all of the user's history rows regardless of date and names the column PlayedCount.
    /// GetPlayedTotalUser counts the same rows but leaves the column unnamed.
    /// </summary>
    public static string GetPlayedTotal(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT count(tblHistory.Detail_ID) AS PlayedCount FROM tblHistory WHERE tblHistory.User_ID=@userid",
            _ => string.Empty,
        };
    }
    public static string GetPlayedTotalUser(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT Count(detail_id) FROM tblHistory WHERE user_id=@userid",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// COUNT on the id column counts every genre row whose genre_id is not NULL, including genres
    /// with no tracks.
    /// </summary>
    public static string GetTotalGenres(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT Count(genre_id) FROM tblGenres",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Counts every artist row whose artist_id is not NULL, whether or not the artist has any
    /// tracks.
    /// </summary>
    public static string GetTotalArtists(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT Count(artist_id) FROM tblArtists",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Returns a list rather than a count: one row per distinct releaseyear, including 0 if it
    /// occurs. The number of years is the number of returned rows.
    /// </summary>
    public static string GetTotalYears(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT DISTINCT releaseyear FROM tblAlbums",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Counts every track in tbldetail, with no user or date filter.
    /// </summary>
    public static string GetTotalTracks(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "SELECT COUNT(tblDetail.detail_id) FROM tbldetail",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// MIN returns NULL when the user has no history rows, so the result can be DBNull rather than
    /// a date.
    /// </summary>
    public static string GetMinPlayedDate(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL =>
                "select min(playeddate) from tblhistory where user_id = @userid",
            _ => string.Empty,
        };
    }
    public static string GetTopGenreStatisticsItemsSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@maxv) count(tblGenre_x_Detail.detail_id) as cnt, tblGenres.genreName " +
                "FROM tblgenres " +
                "INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.genre_id=tblgenres.genre_id " +
                "INNER JOIN tbldetail ON tbldetail.detail_id=tblgenre_x_detail.detail_id " +
                "WHERE tblGenres.genreName<> '' " +
                "GROUP BY tblGenres.genrename " +
                "ORDER BY cnt desc, tblGenres.genreName",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT count(tblGenre_x_Detail.detail_id) as cnt, tblGenres.genreName " +
                    "FROM tblgenres " +
                    "INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.genre_id=tblgenres.genre_id " +
                    "INNER JOIN tbldetail ON tbldetail.detail_id=tblgenre_x_detail.detail_id " +
                    "WHERE tblGenres.genreName<> '' " +
                    "GROUP BY tblGenres.genrename " +
                    "ORDER BY cnt desc, tblGenres.genreName LIMIT @maxv",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Grouping by both name and artist_id keeps two artists with the same name in separate rows,
    /// and returns the id with each. Equal counts are ordered by artist name.
    /// </summary>
    public static string GetTopArtistsStatisticsItemsSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@maxv) count(tblArtists.Artist_id) as cnt, tblArtists.ArtistName, tblartists.artist_id " +
                "FROM tblartists " +
                "INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id=tblartists.artist_id " +
                "INNER JOIN tbldetail ON tbldetail.detail_id=tblartist_x_detail.detail_id " +
                "WHERE tblartists.artistname<> '' and tblartists.artistname<> 'various artists' " +
                "GROUP BY tblArtists.artistName, tblartists.artist_id ORDER BY cnt desc, tblartists.artistname",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT count(tblArtists.Artist_id) as cnt, tblArtists.ArtistName, tblartists.artist_id FROM tblartists " +
                    "INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id=tblartists.artist_id " +
                    "INNER JOIN tbldetail ON tbldetail.detail_id=tblartist_x_detail.detail_id " +
                    "WHERE tblartists.artistname<> '' and tblartists.artistname<> 'various artists' " +
                    "GROUP BY tblArtists.artistName, tblartists.artist_id ORDER BY cnt desc, tblartists.artistname LIMIT @maxv",
            _ => string.Empty,
        };
    }

    public static string GetTopYearStatisticsItemSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer =>
    "SELECT TOP (@maxv) count(tblDetail.Relyear) as cnt, tblDetail.Relyear " +
    "FROM tbldetail " +
    "WHERE (tblDetail.Relyear > 0) GROUP BY tblDetail.Relyear " +
    "ORDER BY cnt DESC, tblDetail.Relyear",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT count(tblDetail.Relyear) as cnt, tblDetail.Relyear " +
                    "FROM tbldetail " +
                    "WHERE (tblDetail.Relyear > 0) GROUP BY tblDetail.Relyear " +
                    "ORDER BY cnt DESC, tblDetail.Relyear LIMIT @maxv",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Groups by LabelName only, so labels that share a name merge into one row. Blank names are
    /// dropped, and equal counts sort by name.
    /// </summary>
    public static string GetTopLabelStatisticsItemSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@maxv) count(tblLabels.Label_Id) as cnt, tblLabels.LabelName " +
                "FROM tbllabels " +
                "INNER JOIN tbllabels_x_detail ON tbllabels_x_detail.label_id=tbllabels.label_id " +
                "INNER JOIN tbldetail ON tbldetail.detail_id=tbllabels_x_detail.detail_id " +
                "WHERE (tblLabels.LabelName <> '') " +
                "GROUP BY tblLabels.LabelName ORDER BY cnt DESC, tblLabels.LabelName",
            DatabaseTypes.MySQL or
            DatabaseTypes.SQLite or
            DatabaseTypes.PostgreSQL
            => "SELECT count(tblLabels.Label_Id) as cnt, tblLabels.LabelName " +
                "FROM tbllabels " +
                "INNER JOIN tbllabels_x_detail ON tbllabels_x_detail.label_id=tbllabels.label_id " +
                "INNER JOIN tbldetail ON tbldetail.detail_id=tbllabels_x_detail.detail_id " +
                "WHERE (tblLabels.LabelName <> '') " +
                "GROUP BY tblLabels.LabelName ORDER BY cnt DESC, tblLabels.LabelName LIMIT @maxv",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// Uses the same joins and counts as GetTopCountriesSql, but equal counts are broken by country
    /// name, so the order is fixed.
    /// </summary>
    public static string GetTopCountryStatisticsItemSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer =>
    "SELECT TOP (@maxv) count(tblartist_x_detail.detail_id) as cnt, tblcountries.country_id, tblcountries.countryname " +
    "from tblcountries " +
    "inner join tblartists on tblcountries.country_id = tblartists.country_id " +
    "inner join tblartist_x_detail on tblartists.artist_id = tblartist_x_detail.artist_id " +
    "group by tblcountries.country_id, tblcountries.countryname " +
    "order by cnt desc, tblcountries.countryname",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "select count(tblartist_x_detail.detail_id) as cnt, tblcountries.country_id, tblcountries.countryname " +
                    "from tblcountries " +
                    "inner join tblartists on tblcountries.country_id = tblartists.country_id " +
                    "inner join tblartist_x_detail on tblartists.artist_id = tblartist_x_detail.artist_id " +
                    "group by tblcountries.country_id, tblcountries.countryname " +
                    "order by cnt desc, tblcountries.countryname LIMIT @maxv",
            _ => string.Empty,
        };
    }
    /// <summary>
    /// For each engine, this builds the same query as GetMostPlayedGenresSql apart from one
    /// trailing space, so an edit to one needs the same edit in the other to keep their results
    /// matching.
    /// </summary>
    public static string GetMostPlayedGenreStatisticsItemsSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer =>
                "SELECT TOP (@maxv) Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName " +
                "FROM tblgenres " +
                "INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.genre_id=tblgenres.genre_id " +
                "INNER JOIN tbldetail ON tbldetail.detail_id=tblgenre_x_detail.detail_id " +
                "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id " +
                "WHERE (tblGenres.GenreName <> '') AND (tblHistory.User_id = @userid) " +
                "GROUP BY tblGenres.GenreName ORDER BY cnt DESC",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName " +
                    "FROM tblgenres " +
                    "INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.genre_id=tblgenres.genre_id " +
                    "INNER JOIN tbldetail ON tbldetail.detail_id=tblgenre_x_detail.detail_id " +
                    "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id " +
                    "WHERE (tblGenres.GenreName <> '') AND (tblHistory.User_id = @userid) " +
                    "GROUP BY tblGenres.GenreName ORDER BY cnt DESC LIMIT @maxv",

            _ => string.Empty,
        };
    }
    /// <summary>
    /// Differs from GetMostPlayedArtistsSql in two ways: it keeps 'Various Artists', and it also
    /// groups by and returns Artist_Id, so same-named artists stay separate.
    /// </summary>
    public static string GetMostPlayedArtistsStatisticsItemsSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer =>
                "SELECT TOP (@maxv) Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName, tblArtists.Artist_Id "
                + "FROM tblartists "
                + "INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id=tblartists.artist_id "
                + "INNER JOIN tbldetail ON tbldetail.detail_id=tblartist_x_detail.detail_id "
                + "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id "
                + "WHERE (tblHistory.User_id = @userid) "
                + "GROUP BY tblArtists.ArtistName, tblArtists.Artist_Id ORDER BY cnt DESC",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName, tblArtists.Artist_Id "
                    + "FROM tblartists "
                    + "INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id=tblartists.artist_id "
                    + "INNER JOIN tbldetail ON tbldetail.detail_id=tblartist_x_detail.detail_id "
                    + "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id "
                    + "WHERE (tblHistory.User_id = @userid) "
                    + "GROUP BY tblArtists.ArtistName, tblArtists.Artist_Id ORDER BY cnt DESC LIMIT @maxv",

            _ => string.Empty,
        };
    }
    /// <summary>
    /// For each engine, this builds the same query as GetMostPlayedYearsSql, so changes must be
    /// made to both.
    /// </summary>
    public static string GetMostPlayedYearStatisticsItemsSql(DatabaseTypes dbType)
    {
        return dbType switch
        {
            DatabaseTypes.SQLServer =>
    "SELECT TOP (@maxv) count(tblDetail.detail_id) cnt, tblDetail.relyear "
    + "FROM tbldetail "
    + "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id "
    + "WHERE (tblDetail.relyear > 0) AND (tblHistory.User_id = @userid) "
    + "GROUP BY tblDetail.relyear "
    + "ORDER BY cnt DESC",
            DatabaseTypes.MySQL
                or DatabaseTypes.SQLite
                or DatabaseTypes.PostgreSQL =>
                    "SELECT count(tblDetail.detail_id) cnt, tblDetail.relyear "
                    + "FROM tbldetail "
                    + "INNER JOIN tblhistory ON tblhistory.detail_id=tbldetail.detail_id "
                    + "WHERE (tblDetail.relyear > 0) AND (tblHistory.User_id = @userid) "
                    + "GROUP BY tblDetail.relyear "
                    + "ORDER BY cnt DESC LIMIT @maxv",
            _ => string.Empty
        };
    }

    public static string PlayedHistoryItems(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer
            or DatabaseTypes.MySQL
            or DatabaseTypes.SQLite
            or DatabaseTypes.PostgreSQL => "select count(history_id) from tblHistory where playeddate >= @startd and playeddate <= @endd and user_id = @userid",
            _ => string.Empty
        };
    }

    public static string GetAlbumChartSql()
    {
        // AppendLine adds a newline after each piece, and the pieces also end in spaces, so
        // adjacent keywords never run together.
        var sb = new StringBuilder();
        sb.AppendLine("select count(tbldetail.album) as cnt, tbldetail.album, tbldetail.album_id ");
        sb.AppendLine("from tblhistory ");
        sb.AppendLine("inner join tbldetail on ");
        sb.AppendLine("tblhistory.detail_id = tbldetail.detail_id ");
        sb.AppendLine("where tblhistory.user_id=@userid ");
        sb.AppendLine("and tblhistory.playeddate >= @startd and tblhistory.playeddate <= @endd ");
        sb.AppendLine("group by tbldetail.album, tbldetail.album_id ");
        sb.AppendLine("order by cnt desc");
        return sb.ToString();
    }

    /// <summary>
    /// Groups on the artist text stored on the track row rather than on the artist link table, so a
    /// multi-artist credit counts as one artist string. Both range bounds are half-open.
    /// </summary>
    public static string GetArtistChartSql()
    {
        var sb = new StringBuilder();
        sb.AppendLine("select count(tbldetail.artist) as cnt, tbldetail.artist ");
        sb.AppendLine("from tblhistory ");
        sb.AppendLine("inner join tbldetail on ");
        sb.AppendLine("tblhistory.detail_id = tbldetail.detail_id ");
        sb.AppendLine("where tblhistory.user_id=@userid ");
        sb.AppendLine("and tblhistory.playeddate >= @startd and tblhistory.playeddate < @endd ");
        sb.AppendLine("group by tbldetail.artist ");
        sb.AppendLine("order by cnt desc");
        return sb.ToString();
    }

    /// <summary>
    /// Grouping on every descriptive column plus detail_id makes each track a separate row, even
    /// when two tracks share artist and title.
    /// </summary>
    public static string GetTrackChartSql()
    {
        var sb = new StringBuilder();
        sb.AppendLine("select count(tbldetail.artist) as cnt, tbldetail.artist, tbldetail.title, tbldetail.subtitle, tbldetail.remix, tbldetail.detail_id ");
        sb.AppendLine("from tblhistory ");
        sb.AppendLine("inner join tbldetail on ");
        sb.AppendLine("tblhistory.detail_id = tbldetail.detail_id ");
        sb.AppendLine("where tblhistory.user_id=@userid ");
        sb.AppendLine("and tblhistory.playeddate >= @startd and tblhistory.playeddate < @endd ");
        sb.AppendLine("group by tbldetail.artist, tbldetail.title, tbldetail.subtitle, tbldetail.remix, tbldetail.detail_id ");
        sb.AppendLine("order by cnt desc");
        return sb.ToString();
    }

    /// <summary>
    /// Counts artist link rows for the user's plays in the range, so one play of a track with two
    /// linked artists adds 2. The result is a single total, not a per-artist list.
    /// </summary>
    public static string GetUniqueArtistTotalsSql()
    {
        var sb = new StringBuilder();
        sb.AppendLine("select count(tblartist_x_detail.detail_id) as cnt ");
        sb.AppendLine("from tblhistory ");
        sb.AppendLine("inner join tbldetail on ");
        sb.AppendLine("tblhistory.detail_id = tbldetail.detail_id ");
        sb.AppendLine("inner join tblartist_x_detail on ");
        sb.AppendLine("tbldetail.detail_id = tblartist_x_detail.detail_id ");
        sb.AppendLine("where tblhistory.user_id=@userid ");
        sb.AppendLine("and tblhistory.playeddate >= @startd and tblhistory.playeddate < @endd ");
        sb.AppendLine("order by cnt desc");
        return sb.ToString();
    }
    public static string GetTotalPlaysTotalsSql()
    {
        var sb = new StringBuilder();
        sb.AppendLine("select count(tblhistory.detail_id) as cnt ");
        sb.AppendLine("from tblhistory ");
        sb.AppendLine("where tblhistory.user_id=@userid ");
        sb.AppendLine("and tblhistory.playeddate >= @startd and tblhistory.playeddate < @endd ");
        return sb.ToString();
    }
    /// <summary>
    /// Returns one row per distinct track the user played in the range rather than a count, so the
    /// number of unique tracks is the number of rows read.
    /// </summary>
    public static string GetTotalTracksTotalsSql()
    {
        var sb = new StringBuilder();
        sb.AppendLine("select distinct tblhistory.detail_id ");
        sb.AppendLine("from tblhistory ");
        sb.AppendLine("where tblhistory.user_id=@userid ");
        sb.AppendLine("and tblhistory.playeddate >= @startd and tblhistory.playeddate < @endd ");
        return sb.ToString();
    }
}
