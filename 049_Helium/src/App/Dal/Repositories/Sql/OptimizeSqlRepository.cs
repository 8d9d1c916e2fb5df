/*
 * Provides three statements that can be run in order to fill in missing artist ratings. The first
 * finds artists with no rating row for a given user, the second averages the detail ratings linked
 * to one artist, and the third stores a rating for an artist and user. Any DatabaseTypes value
 * other than the four listed yields an empty string.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Dal.Repositories.Sql;
public static class OptimizeSqlRepository
{
    public static string GetArtistIdsWithNoRating(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

                "SELECT artist_id FROM tblartists WHERE artist_id NOT IN(SELECT artist_id FROM tblartistrating WHERE user_id= @userid)",

            _ =>
                string.Empty
        };
    }
    /// <summary>
    /// Averages tblRating rows across all of the artist's details, with no user filter. If no
    /// rating rows match, AVG returns NULL rather than 0.
    /// </summary>
    public static string GetRatingForArtist(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

                @"
                    SELECT
                        Avg(tblRating.Rating) AS AvgOfRating
                    FROM(tblDetail
                        INNER JOIN(tblArtists
                        INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID)
                        INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID
                    WHERE tblArtists.Artist_ID = @artistid
                ",

            _ =>
                string.Empty
        };
    }
    /// <summary>
    /// Inserts a new row each time with no existence check, so the caller must run it only for
    /// artists returned by GetArtistIdsWithNoRating.
    /// </summary>
    public static string InsertArtistRating(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                @"INSERT INTO tblArtistRating (artist_id, rating, user_id) VALUES (@artistid, @rating, @userid)",

            _ =>
                string.Empty
        };
    }
}
