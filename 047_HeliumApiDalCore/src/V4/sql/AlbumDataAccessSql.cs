/*
 * Builds album query text as plain strings and never opens a connection or binds values, so
 * callers must supply every @-named parameter. Most queries join tblAlbums to tblAlbumRating and
 * filter on @userid, so an album is visible to a user only when that user has a rating row for it.
 * The id-list queries return Album_ID values that can later be passed to GetByIdList to load full
 * rows. Two query families switch between substr for SQLite and Left for any other DatabaseTypes
 * value.
 */
using Helium.Abstractions.Types;

namespace Helium.Api.Dal.Core.V4.sql;

public static class AlbumDataAccessSql
{
    /// <summary>
    /// Returns every named album with the user's rating and favourite flag, sorted by name. The
    /// AlbumName &lt;&gt; '' test also drops albums whose name is NULL, because that comparison is
    /// then unknown.
    /// </summary>
    public static string GetAll()
    {
        return @"SELECT DISTINCT 
            tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumArtist, tblAlbums.TotalItems, tblAlbums.TotalLength, tblAlbums.AddedDate, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.TotalCDs, 
            tblAlbums.TotalItems, tblAlbums.AlbumPicturePath, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.AlbumLabel, tblAlbums.AlbumSubtitle 
            FROM tblAlbums 
            INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID  
            WHERE AlbumName <> '' AND  (tblAlbumRating.User_ID = @userid)  ORDER BY tblAlbums.AlbumName ";
    }

    public static string ReleaseTypes()
    {
        // There is no filter, so an empty or NULL release type comes back as one of the distinct
        // values.
        return "SELECT DISTINCT Releasetype FROM tblAlbums";
    }

    public static string ReleaseYears()
    {
        // Years of zero or below and NULL years are left out, and the newest year comes first.
        return "SELECT DISTINCT ReleaseYear FROM tblAlbums WHERE ReleaseYear > 0 ORDER BY ReleaseYear DESC";
    }

    public static string ReleasesByArtist()
    {
        // The artist is linked by comparing the AlbumArtist text with tblArtists.ArtistName and is
        // then chosen by @artistid. An album whose AlbumArtist text differs from that name is not
        // found. Results run newest release first, then by name.
        return @"SELECT 
                tblAlbums.Album_ID 
                FROM 
                (tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID) 
                INNER JOIN tblArtists ON tblAlbums.AlbumArtist = tblArtists.ArtistName 
                WHERE AlbumName <> '' 
                AND tblAlbums.AlbumArtist = tblArtists.ArtistName 
                AND tblArtists.Artist_ID = @artistid 
                AND tblAlbumRating.User_ID = @userid  
                ORDER BY tblAlbums.ReleaseYear DESC, tblAlbums.AlbumName ";
    }

    /// <summary>
    /// Returns one row per distinct first character, taken from AlbumSortOrder when useSortOrder is
    /// true and from AlbumName otherwise. The join to tblDetail and TotalItems &gt; 0 keep only
    /// albums that have track rows. For example, albums named Abbey Road, Animals and Blue give the
    /// rows A and B.
    /// </summary>
    public static string Letters(DatabaseTypes database, bool useSortOrder)
    {
        if (useSortOrder)
        {
            // SQLite has no Left function, so its branches use substr(x, 1, 1), which returns the
            // same first character.
            if (database == DatabaseTypes.SQLite)
            {
                return @"
                        SELECT substr(tblAlbums.AlbumSortOrder, 1, 1)
                        FROM tblAlbums
                        INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID
                        WHERE TotalItems > 0
                        GROUP BY substr(tblAlbums.AlbumSortOrder, 1, 1) 
                        ORDER BY substr(tblAlbums.AlbumSortOrder, 1, 1)
                    ";
            }

            return @"SELECT Left(tblAlbums.AlbumSortOrder, 1) FROM tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID WHERE TotalItems > 0 GROUP BY Left(tblAlbums.AlbumSortOrder, 1) ORDER BY Left(tblAlbums.AlbumSortOrder, 1)";
        }

        if (database == DatabaseTypes.SQLite)
        {
            return @"SELECT substr(AlbumName, 1, 1) FROM tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID WHERE TotalItems > 0 GROUP BY substr(AlbumName, 1, 1) ORDER BY substr(AlbumName, 1, 1)";
        }

        return @"SELECT Left(AlbumName, 1) FROM tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID WHERE TotalItems > 0 GROUP BY Left(AlbumName, 1) ORDER BY Left(AlbumName, 1)";
    }

    public static string AlbumArtistReleasesForArtistId()
    {
        // Uses the tblArtists_x_album link table rather than the AlbumArtist text, so it finds
        // albums for every artist linked to them. No user filter or ordering is applied.
        return @"SELECT alb.Album_ID FROM tblAlbums alb
                            INNER JOIN tblArtists_x_album artalb ON artalb.Album_ID = alb.Album_ID
                            INNER JOIN tblArtists art on artalb.Artist_ID = art.Artist_ID
                            WHERE art.Artist_ID = @artistid
                            ";
    }

    public static string Favourites()
    {
        // The join to tblDetail gives one row per track, and the GROUP BY folds them back into one
        // Album_ID per album. For example, an album with 12 tracks produces 12 joined rows and a
        // single result.
        return @"SELECT tblAlbums.Album_ID  FROM (tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID  WHERE (tblAlbumRating.isfavourite = 1) AND (tblAlbumRating.User_ID = @userid) GROUP BY tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumArtist, tblAlbums.TotalItems, tblAlbums.TotalLength, tblAlbums.AddedDate, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.TotalCDs, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.AlbumSortOrder  ";
    }

    public static string AddedDate(bool useSortOrder)
    {
        var order = useSortOrder
            ? "ORDER BY tblAlbums.ReleaseYear DESC, tblAlbums.AlbumSortOrder "
            : "ORDER BY tblAlbums.ReleaseYear DESC, tblAlbums.AlbumName ";
        // The date range includes @startdate and excludes @enddate. Passing the start of one month
        // and the start of the next therefore covers exactly that month, with no overlap between
        // neighbouring months. Grouping gives one row per album, as in Favourites.
        return
            "SELECT tblAlbums.Album_ID FROM (tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID  WHERE (tblAlbums.AddedDate >= @startdate AND tblAlbums.AddedDate < @enddate) AND (tblAlbumRating.User_ID = @userid) GROUP BY tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumArtist, tblAlbums.TotalItems, tblAlbums.TotalLength, tblAlbums.AddedDate, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.TotalCDs, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.AlbumSortOrder "
            + order;
    }

    public static string AddedYearLetter()
    {
        // Returns every distinct added date across the whole table, with no user or rating filter.
        return "SELECT DISTINCT addeddate FROM tblAlbums";
    }

    public static string AddedMonthLetter()
    {
        // BETWEEN includes both @start and @end, unlike the half-open range in AddedDate, so a
        // value equal to @end is returned.
        return "SELECT DISTINCT addeddate FROM tblAlbums WHERE addeddate BETWEEN @start AND @end ORDER BY addeddate";
    }

    public static string AddedMonthDaysLetter()
    {
        return "SELECT DISTINCT addeddate FROM tblAlbums WHERE addeddate BETWEEN @start AND @end ORDER BY addeddate";
    }

    public static string PlayedYearLetter()
    {
        // Reads play history rather than albums, limited to the user's own plays.
        return "SELECT DISTINCT PlayedDate FROM tblHistory WHERE User_ID=@userid";
    }

    public static string PlayedMonthLetter()
    {
        return "SELECT DISTINCT PlayedDate FROM tblHistory WHERE (PlayedDate BETWEEN @start AND @end) AND (User_ID=@userid) ORDER BY PlayedDate";
    }

    public static string PlayedMonthDaysLetter()
    {
        return "SELECT DISTINCT PlayedDate FROM tblHistory WHERE (PlayedDate BETWEEN @start AND @end) AND (User_ID=@userid) ORDER BY PlayedDate";
    }

    public static string SetFavourite()
    {
        // Changes only an existing rating row. If the user has no row for the album, zero rows are
        // updated and nothing is inserted.
        return "UPDATE tblAlbumRating SET isfavourite = @isfavourite WHERE Album_ID=@albumid AND User_ID=@userid";
    }

    public static string AlbumsFromGenre()
    {
        // Genres are linked to tracks, so an album is listed when any of its tracks carries
        // @genreid. DISTINCT returns it once, however many tracks match.
        return @"SELECT DISTINCT tblalbums.album_id FROM tblalbumrating INNER JOIN tblalbums ON tblalbums.album_id = tblalbumrating.album_id INNER JOIN tbldetail ON tbldetail.album_id = tblalbums.album_id INNER JOIN tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id WHERE tblgenre_x_detail.Genre_ID = @genreid and tblalbumrating.user_id = @userid";
    }

    public static string GetIdListFromSearch(bool useSortOrder)
    {
        // No wildcards are added here, so @expression must carry them itself, as in %love%;
        // without them LIKE compares the whole text. The query has neither DISTINCT nor GROUP BY,
        // so an album's id comes back once for each of its joined track rows.
        var searchString = useSortOrder
            ? " tblAlbums.AlbumSortOrder LIKE @expression "
            : " AlbumName LIKE @expression ";
        return
            "SELECT tblAlbums.Album_ID FROM (tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID  WHERE (tblAlbumRating.User_ID=@userid) AND " +
            searchString + " ";
    }

    public static string Appearances()
    {
        // Finds albums where the artist is credited on a track through tblArtist_x_Detail but the
        // album's AlbumArtist differs from that track's artist text, so albums credited to the
        // artist's own name are left out. The query yields one row per matching track, newest
        // release first.
        return
            "SELECT tblAlbums.Album_ID FROM (tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID) INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID WHERE AlbumName <> '' AND tblAlbums.AlbumArtist <> tblArtist_x_Detail.artist AND tblArtist_x_Detail.Artist_ID = @artistid AND (tblAlbumRating.User_ID = @userid) ORDER BY tblAlbums.ReleaseYear DESC ";
    }

    public static string AlbumsFromYear()
    {
        // There is no rating join, so albums are returned regardless of user.
        return "SELECT DISTINCT album_id FROM tblAlbums WHERE ReleaseYear = @year";
    }

    public static string GetIdListByAlbumCollection()
    {
        // Reads only the collection link table and does not check whether the albums exist or are
        // rated.
        return "SELECT Album_ID FROM tblAlbumCollections_x_Albums WHERE AlbumCollection_ID = @collectionid";
    }

    public static string UpdateAlbumRating()
    {
        // As with SetFavourite, a missing rating row means zero rows are updated.
        return "UPDATE tblAlbumRating SET Rating = @rating WHERE Album_ID = @albumid AND User_ID = @userid";
    }

    public static string MultipleArtists()
    {
        // Has no WHERE clause, so every album-artist link in the database is returned, each with
        // its Command and OrderNumber values.
        return @"
                 SELECT artalb.Album_ID, artalb.Artist_ID, art.ArtistName, artalb.Command, artalb.OrderNumber 
                 FROM tblArtists_x_album artalb
                 INNER JOIN tblArtists art ON art.Artist_ID = artalb.Artist_ID";
    }

    /// <summary>
    /// Keeps albums whose first character is neither a digit nor a letter from a to z. On SQLite,
    /// COLLATE NOCASE extends the list to upper-case letters, so "Zero" is excluded and "¡Hola" is
    /// kept. A NULL first character makes NOT IN unknown, so that row is dropped. The Left branch
    /// sets no collation, so its case handling follows the database's own rules.
    /// </summary>
    public static string GetIdListByLetterSymbols(DatabaseTypes database, bool useSortOrder)
    {
        if (database == DatabaseTypes.SQLite)
        {
            var sqliteFilter = useSortOrder
                ? @" substr(tblAlbums.AlbumSortOrder, 1, 1) COLLATE NOCASE NOT IN ('0','1','2','3','4','5','6','7','8','9','a','b','c','d','e','f','g','h','i','j','k','l','m','n','o','p','q','r','s','t','u','v','w','x','y','z') "
                : @" substr(AlbumName, 1, 1) COLLATE NOCASE NOT IN ('0','1','2','3','4','5','6','7','8','9','a','b','c','d','e','f','g','h','i','j','k','l','m','n','o','p','q','r','s','t','u','v','w','x','y','z') ";
            return @"
                    SELECT DISTINCT tblAlbums.Album_ID 
                    FROM(tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) 
                    INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID  
                    WHERE(tblAlbumRating.User_ID = @userid)  
                    AND " + sqliteFilter;
        }
        else
        {
            var mySqlFilter = useSortOrder
                ? @" Left(tblAlbums.AlbumSortOrder, 1) NOT IN ('0','1','2','3','4','5','6','7','8','9','a','b','c','d','e','f','g','h','i','j','k','l','m','n','o','p','q','r','s','t','u','v','w','x','y','z') "
                : @" Left(AlbumName, 1) NOT IN ('0','1','2','3','4','5','6','7','8','9','a','b','c','d','e','f','g','h','i','j','k','l','m','n','o','p','q','r','s','t','u','v','w','x','y','z') ";
            return @"
                    SELECT DISTINCT tblAlbums.Album_ID 
                    FROM(tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) 
                    INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID  
                    WHERE(tblAlbumRating.User_ID = @userid)  
                    AND " + mySqlFilter;
        }
    }

    /// <summary>
    /// Keeps albums whose first character is 0 to 9, the digit part of what
    /// GetIdListByLetterSymbols excludes. NOCASE has no effect on digits.
    /// </summary>
    public static string GetIdListByLetterNumbers(DatabaseTypes database, bool useSortOrder)
    {
        if (database == DatabaseTypes.SQLite)
        {
            var sqliteFilter = useSortOrder
                ? @" substr(tblAlbums.AlbumSortOrder, 1, 1) COLLATE NOCASE IN ('0', '1', '2', '3', '4', '5', '6', '7', '8', '9') "
                : @" substr(AlbumName, 1, 1) COLLATE NOCASE IN ('0', '1', '2', '3', '4', '5', '6', '7', '8', '9') ";
            return @"
                    SELECT DISTINCT tblAlbums.Album_ID 
                    FROM(tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) 
                    INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID  
                    WHERE(tblAlbumRating.User_ID = @userid)  
                    AND " + sqliteFilter;
        }
        else
        {
            var mySqlFilter = useSortOrder
                ? @" Left(tblAlbums.AlbumSortOrder, 1) IN ('0', '1', '2', '3', '4', '5', '6', '7', '8', '9') "
                : @" Left(AlbumName, 1) IN ('0', '1', '2', '3', '4', '5', '6', '7', '8', '9') ";
            return @"
                    SELECT DISTINCT tblAlbums.Album_ID 
                    FROM(tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) 
                    INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID  
                    WHERE(tblAlbumRating.User_ID = @userid)  
                    AND " + mySqlFilter;
        }
    }

    public static string GetIdListByLetters(bool useSortOrder)
    {
        var likeFilter = useSortOrder
            ? @" UPPER(tblAlbums.AlbumSortOrder) LIKE UPPER(@letter) "
            : @" UPPER(AlbumName) LIKE UPPER(@letter) ";
        return @"
            SELECT DISTINCT tblAlbums.Album_ID 
            FROM(tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) 
            INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID  
            WHERE(tblAlbumRating.User_ID = @userid)  
            AND " + likeFilter;
    }

    public static string GetIdListByLabelId()
    {
        // Labels are linked to tracks, so an album is returned once if any of its tracks has
        // @labelid.
        return @"
            SELECT DISTINCT Album_ID
            FROM tblDetail
            INNER JOIN tblLabels_x_Detail ON tblLabels_x_Detail.Detail_ID = tblDetail.Detail_ID
            WHERE tblLabels_x_Detail.Label_ID = @labelid
        ";
    }

    /// <summary>
    /// inStatement is inserted verbatim between the parentheses of IN, so it must already be a
    /// comma-separated id list such as 3,7,12. There is no ORDER BY, so rows come back in whatever
    /// order the database picks.
    /// </summary>
    public static string GetByIdList(string inStatement)
    {
        return @"
            SELECT DISTINCT 
            tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumArtist, tblAlbums.TotalItems, tblAlbums.TotalLength, tblAlbums.AddedDate, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.TotalCDs, tblAlbums.TotalItems, tblAlbums.AlbumPicturePath, 
            tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.AlbumLabel, tblAlbums.AlbumSubtitle 
            FROM 
            tblAlbums 
            INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID  
            WHERE AlbumName <> '' AND tblAlbums.Album_ID IN (" + inStatement +
               ") AND (tblAlbumRating.User_ID = @userid)  ";
    }

    public static string ReleasesByArtistName()
    {
        // Matches AlbumArtist exactly against @artist, with no join to tblArtists.
        return @"SELECT DISTINCT 
            tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumArtist, tblAlbums.TotalItems, tblAlbums.TotalLength, tblAlbums.AddedDate, tblAlbums.Releasetype, tblAlbums.ReleaseYear, 
            tblAlbums.TotalCDs, tblAlbums.TotalItems, tblAlbums.AlbumPicturePath, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.AlbumLabel, tblAlbums.AlbumSubtitle 
            FROM 
            (tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID) 
            WHERE AlbumName <> '' 
            AND tblAlbums.AlbumArtist = @artist
            AND (tblAlbumRating.User_ID = @userid)  
            ORDER BY tblAlbums.ReleaseYear DESC, tblAlbums.AlbumName ";
    }

    // Queries of the current IAlbumDataAccess members; values are passed as parameters.

    public static string GetAlbumReview()
    {
        return "SELECT AlbumReview FROM tblAlbumReview WHERE Album_ID = @albumid";
    }

    public static string GetIdListBySeries()
    {
        return "SELECT Album_ID FROM tblAlbums WHERE PartOfSeries = @series ORDER BY ReleaseYear, AlbumName";
    }

    public static string GetIdListByReleaseType()
    {
        return "SELECT Album_ID FROM tblAlbums WHERE Releasetype = @releasetype ORDER BY AlbumArtist, AlbumName";
    }

    public static string GetIdListByAddedRange()
    {
        // Uses the same half-open range as AddedDate but has no user join, and lists the newest
        // additions first.
        return "SELECT Album_ID FROM tblAlbums WHERE AddedDate >= @startdate AND AddedDate < @enddate ORDER BY AddedDate DESC, AlbumName";
    }

    public static string GetIdListByPlayedRange()
    {
        // Groups the user's plays within the range by album and orders albums by their earliest
        // play inside it. For example, an album played in the third and first hours of the range
        // ranks by the first hour. Tracks with no album are dropped by IS NOT NULL.
        return "SELECT tblDetail.Album_ID FROM tblHistory INNER JOIN tblDetail ON tblDetail.Detail_ID = tblHistory.Detail_ID WHERE tblHistory.User_ID = @userid AND tblHistory.PlayedDate >= @startdate AND tblHistory.PlayedDate < @enddate AND tblDetail.Album_ID IS NOT NULL GROUP BY tblDetail.Album_ID ORDER BY MIN(tblHistory.PlayedDate)";
    }

    public static string GetIdListByArtistLetter()
    {
        return "SELECT Album_ID FROM tblAlbums WHERE AlbumArtist LIKE @letter ORDER BY AlbumArtist, AlbumName";
    }

    public static string GetIdListByTemperature()
    {
        // The range includes @from and excludes @to, and grouping gives one Album_ID for each
        // album that has any track in the range.
        return "SELECT Album_ID FROM tblDetail WHERE temperature >= @from AND temperature < @to AND Album_ID IS NOT NULL GROUP BY Album_ID ORDER BY Album_ID";
    }
}
