/*
 * Lists the genres used by at least one track, each with its track count and ordered by name; the
 * inner join leaves unused genres out.
 */
namespace Helium.Api.Dal.Core.V4.sql;

public static class GenreDataAccessSql
{
    public static string GetAll()
    {
        return
            @"SELECT tblGenres.Genre_ID, tblGenres.GenreName, COUNT(tblGenre_x_Detail.Detail_ID) as Count FROM tblGenres INNER JOIN tblGenre_x_Detail ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID WHERE GenreName <> '' GROUP BY tblGenres.GenreName, tblGenres.Genre_ID ORDER BY GenreName"
                ;
    }
}
