/*
 * Builds reporting queries that count albums, tracks, ratings and plays, grouped by one column and
 * sorted by year or by count. Most queries cover the whole library, while the rating and history
 * queries are limited to one user through @userid. Year and type values are cast to NCHAR(8), a
 * fixed-length string, so a shorter value is padded with trailing spaces: year 1999 comes back as
 * '1999' followed by four spaces.
 */
namespace Helium.Api.Dal.Core.sql;

public static class StatisticsDataAccessSql
{
    /// <summary>
    /// ReleaseYear &gt; 0 drops zero, negative and NULL years, since a comparison with NULL is
    /// never true.
    /// </summary>
    public static string GetReleasesByReleaseYear()
    {
        return @"
                SELECT CAST(ReleaseYear as NCHAR(8)) as Year, COUNT(Album_ID) as NumberOfReleases
                FROM tblAlbums
                WHERE ReleaseYear > 0
                GROUP BY ReleaseYear
                ORDER BY ReleaseYear
                ";
    }
    
    public static string GetTracksByRecordingYear()
    {
        return @"
                SELECT CAST(recyear as NCHAR(8)) as Year, COUNT(Detail_ID) as CNT
                FROM tblDetail
                WHERE recyear > 0
                GROUP BY recyear
                ORDER BY recyear
                ";
    }
    
    /// <summary>
    /// No grouping is done here: the query reads the stored TotalItems per artist, leaves out 'VA',
    /// 'Various Artists' and empty names, and sets no row limit.
    /// </summary>
    public static string GetTopArtists()
    {
        return @"
                SELECT ArtistName, TotalItems FROM tblArtists
                WHERE ArtistName <> 'VA' AND ArtistName <> 'Various Artists' AND ArtistName <> ''
                ORDER BY TotalItems DESC
                ";
    }
    
    /// <summary>
    /// The inner join counts link rows, so a track tagged with two genres counts once under each,
    /// and genres without tracks do not appear.
    /// </summary>
    public static string GetTopGenres()
    {
        return @"
                SELECT GenreName, COUNT(Detail_ID) as CNT
                FROM tblGenres
                INNER JOIN tblGenre_x_Detail ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID
                WHERE GenreName <> ''
                GROUP BY GenreName
                ORDER BY CNT DESC
                ";
    }

    public static string GetTopLabels()
    {
        return @"
                SELECT LabelName, COUNT(Detail.Detail_ID) as NumberOfTracks
                FROM tblLabels
                INNER JOIN tblLabels_x_Detail as Detail ON tblLabels.Label_ID = Detail.Label_ID
                WHERE LabelName <> ''
                GROUP BY LabelName
                ORDER BY NumberOfTracks DESC
                ";
    }
    
    /// <summary>
    /// The cast column has no alias, so the reader has to address it by position.
    /// </summary>
    public static string GetReleaseTypes()
    {
        return @"
                SELECT CAST(Releasetype as NCHAR(8)), COUNT(Releasetype) as CNT
                FROM tblAlbums
				WHERE Releasetype IS NOT NULL
                GROUP BY ReleaseType
                ORDER BY CNT DESC
                ";
    }

    public static string GetFileTypes()
    {
        return @"
                SELECT CAST(ItemType as NCHAR(8)), Count(ItemType) as CNT
                FROM tblDetail
                WHERE ItemType IS NOT NULL
                GROUP BY ItemType
                ORDER BY CNT DESC
                ";
    }

    /// <summary>
    /// Unlike the album and artist queries, this one keeps ratings of 0.
    /// </summary>
    public static string GetTrackRatings()
    {
        return @"
                SELECT Rating, Count(Rating)
                FROM tblRating
                WHERE User_ID = @userid AND Rating IS NOT NULL
                GROUP BY Rating
                ORDER BY Rating DESC
                ";
    }
    
    public static string GetAlbumRatings()
    {
        return @"
                SELECT Rating, Count(Rating)
                FROM tblAlbumRating
                WHERE User_ID = @userid AND Rating IS NOT NULL AND Rating > 0
                GROUP BY Rating
                ORDER BY Rating DESC
                ";
    }
    
    public static string GetArtistRatings()
    {
        return @"
                SELECT Rating, Count(Rating)
                FROM tblArtistRating
                WHERE User_ID = @userid AND Rating IS NOT NULL AND Rating > 0
                GROUP BY Rating
                ORDER BY Rating DESC
                ";
    }

    public static string GetPlayedLast30Days()
    {
        return @"
                SELECT PlayedDate
                FROM tblHistory
                WHERE User_ID = @userid AND PlayedDate BETWEEN @startdate AND @enddate
                ";
    }
}
