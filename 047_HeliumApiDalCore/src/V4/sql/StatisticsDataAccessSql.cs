/*
 * Builds SQL text for the library statistics: counts grouped by year, artist, genre, label,
 * release type, file type and rating. Every query groups and orders on the database side. Only the
 * rating queries need a parameter, @userid, because only ratings are stored per user.
 */
using JetBrains.Annotations;

namespace Helium.Api.Dal.Core.V4.sql
{
    [PublicAPI]
    public static class StatisticsDataAccessSql
    {
        public static string GetReleasesByReleaseYear()
        {
            // ReleaseYear is cast to NCHAR(8), a fixed-length type, so the Year column comes back
            // as text padded with spaces to eight characters. For example, 1999 becomes "1999"
            // followed by four spaces. Rows with year 0 or less are left out.
            return "\r\n                SELECT CAST(ReleaseYear as NCHAR(8)) as Year, COUNT(Album_ID) as NumberOfReleases\r\n                FROM tblAlbums\r\n                WHERE ReleaseYear > 0\r\n                GROUP BY ReleaseYear\r\n                ORDER BY ReleaseYear\r\n                ";
        }

        public static string GetTracksByRecordingYear()
        {
            // Works the same way as GetReleasesByReleaseYear, but counts tracks by recording year.
            // The count column is named CNT rather than NumberOfReleases.
            return "\r\n                SELECT CAST(recyear as NCHAR(8)) as Year, COUNT(Detail_ID) as CNT\r\n                FROM tblDetail\r\n                WHERE recyear > 0\r\n                GROUP BY recyear\r\n                ORDER BY recyear\r\n                ";
        }

        public static string GetTopArtists()
        {
            // TotalItems is read as stored in tblArtists, not counted here. Empty names and the
            // two various-artists spellings are excluded.
            return "\r\n                SELECT ArtistName, TotalItems FROM tblArtists\r\n                WHERE ArtistName <> 'VA' AND ArtistName <> 'Various Artists' AND ArtistName <> ''\r\n                ORDER BY TotalItems DESC\r\n                ";
        }

        public static string GetTopGenres()
        {
            // Counts link rows in tblGenre_x_Detail, so a track with two genres adds one to each
            // genre.
            return "\r\n                SELECT GenreName, COUNT(Detail_ID) as CNT\r\n                FROM tblGenres\r\n                INNER JOIN tblGenre_x_Detail ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID\r\n                WHERE GenreName <> ''\r\n                GROUP BY GenreName\r\n                ORDER BY CNT DESC\r\n                ";
        }

        public static string GetTopLabels()
        {
            return "\r\n                SELECT LabelName, COUNT(Detail.Detail_ID) as NumberOfTracks\r\n                FROM tblLabels\r\n                INNER JOIN tblLabels_x_Detail as Detail ON tblLabels.Label_ID = Detail.Label_ID\r\n                WHERE LabelName <> ''\r\n                GROUP BY LabelName\r\n                ORDER BY NumberOfTracks DESC\r\n                ";
        }

        public static string GetReleaseTypes()
        {
            // The cast column has no alias, so callers must read it by position.
            return "\r\n                SELECT CAST(Releasetype as NCHAR(8)), COUNT(Releasetype) as CNT\r\n                FROM tblAlbums\r\n\t\t\t\tWHERE Releasetype IS NOT NULL\r\n                GROUP BY ReleaseType\r\n                ORDER BY CNT DESC\r\n                ";
        }

        public static string GetFileTypes()
        {
            return "\r\n                SELECT CAST(ItemType as NCHAR(8)), Count(ItemType) as CNT\r\n                FROM tblDetail\r\n                WHERE ItemType IS NOT NULL\r\n                GROUP BY ItemType\r\n                ORDER BY CNT DESC\r\n                ";
        }

        /// <summary>
        /// Only NULL ratings are removed here, so a rating of 0 still forms its own group. The
        /// album and artist queries also drop ratings of 0 or less. Neither column has an alias.
        /// </summary>
        public static string GetTrackRatings()
        {
            return "\r\n                SELECT Rating, Count(Rating)\r\n                FROM tblRating\r\n                WHERE User_ID = @userid AND Rating IS NOT NULL\r\n                GROUP BY Rating\r\n                ORDER BY Rating DESC\r\n                ";
        }

        public static string GetAlbumRatings()
        {
            // Ratings of 0 or less are excluded, as well as NULL.
            return "\r\n                SELECT Rating, Count(Rating)\r\n                FROM tblAlbumRating\r\n                WHERE User_ID = @userid AND Rating IS NOT NULL AND Rating > 0\r\n                GROUP BY Rating\r\n                ORDER BY Rating DESC\r\n                ";
        }

        public static string GetArtistRatings()
        {
            return "\r\n                SELECT Rating, Count(Rating)\r\n                FROM tblArtistRating\r\n                WHERE User_ID = @userid AND Rating IS NOT NULL AND Rating > 0\r\n                GROUP BY Rating\r\n                ORDER BY Rating DESC\r\n                ";
        }
    }
}
