/*
 * Builds SQL text for viewing and editing genres and genre styles, and for per-genre statistics;
 * each method maps a DatabaseTypes value to a statement that callers run with their own named
 * parameters. SQLite, SQL Server, MySQL and PostgreSQL share one statement everywhere except the
 * top-N queries, where SQL Server needs TOP instead of LIMIT. Any other DatabaseTypes value yields
 * an empty string rather than an exception. Genres link to details through tblGenre_x_Detail, and
 * the count and top-N queries join outward from that link table.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Dal.Repositories.Sql;

public static class GenreViewSqlRepository
{
    public static string CreateGenreStyle(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                "INSERT INTO tblGenreStyles (genre_style_name) VALUES (@style)",

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// Matches on the exact name, so if two styles share a name, more than one id comes back.
    /// </summary>
    public static string GetGenreStyleIdByName(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                "SELECT genre_style_id FROM tblGenreStyles WHERE genre_style_name=@style",

            _ =>
                string.Empty
        };
    }

    public static string ClearGenreStyleIdInTblGenre(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                "UPDATE tblGenres SET genre_style_id = NULL WHERE genre_style_id = @oldid",

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// Removes only the style row; genres that referenced it are not touched here.
    /// </summary>
    public static string DeleteFromGenreStyles(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                "DELETE FROM tblGenreStyles WHERE genre_style_id=@oldid",

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// Changes the display name in place, so genres keep their link through genre_style_id.
    /// </summary>
    public static string RenameGenreStyle(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                "UPDATE tblGenreStyles SET genre_style_name=@name WHERE genre_style_id=@id",

            _ =>
                string.Empty
        };
    }
  
    public static string MoveGenresToStyle(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

                "UPDATE tblGenres SET genre_style_id = @id WHERE genre_id=@genreid",

            _ =>
                string.Empty
        };
    }
    /// <summary>
    /// DISTINCT collapses repeated genre/detail pairs, such as the two identical rows left when
    /// MergeGenre moves a detail onto a genre it was already linked to.
    /// </summary>
    public static string GenreDetailMapper(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

                "SELECT DISTINCT Genre_id, Detail_Id FROM tblGenre_x_detail",

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// Renames the genre row; detail links use Genre_Id, so they stay valid.
    /// </summary>
    public static string RenameGenre(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

                "UPDATE tblGenres SET GenreName=@name WHERE Genre_Id = @id",

            _ =>
                string.Empty
        };
    }

    public static string GetGenreId(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

                "SELECT Genre_Id FROM tblGenres WHERE GenreName = @name",

            _ =>
                string.Empty
        };
    }

    public static string MergeGenre(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

                "UPDATE tblGenre_x_Detail SET Genre_Id=@newid WHERE Genre_Id=@oldid",

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// Deletes only the tblGenres row; links in tblGenre_x_Detail are not removed by this
    /// statement.
    /// </summary>
    public static string DeleteGenre(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

                "DELETE from tblGenres WHERE Genre_Id=@id",

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// COUNT(DISTINCT) counts each artist once, however many of the genre's details they appear on:
    /// an artist on 5 such details adds 1.
    /// </summary>
    public static string CountArtistsForGenre(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                "SELECT COUNT(DISTINCT a.Artist_ID) FROM tblGenre_x_Detail gd JOIN tblArtist_x_Detail ad ON ad.Detail_Id = gd.Detail_Id JOIN tblArtists a ON a.Artist_ID = ad.Artist_ID WHERE gd.Genre_id = @genreid",

            _ =>
                string.Empty
        };
    }

    public static string CountLabelsForGenre(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                "SELECT COUNT(DISTINCT l.Label_ID) FROM tblGenre_x_Detail gd JOIN tblLabels_x_Detail ld ON ld.Detail_Id = gd.Detail_Id JOIN tblLabels l ON l.Label_ID = ld.Label_ID WHERE gd.Genre_id = @genreid",

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// Leaves out NULL and non-positive years. For details with years 1999, 1999, 0, NULL and 2005,
    /// the count is 2.
    /// </summary>
    public static string CountYearsForGenre(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                "SELECT COUNT(DISTINCT d.RelYear) FROM tblGenre_x_Detail gd JOIN tblDetail d ON d.Detail_ID = gd.Detail_Id WHERE gd.Genre_id = @genreid AND d.RelYear IS NOT NULL AND d.RelYear > 0",

            _ =>
                string.Empty
        };
    }

    public static string GetTopArtistsForGenre(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@topn) a.Artist_ID, a.ArtistName, COUNT(*) AS TrackCount FROM tblGenre_x_Detail gd JOIN tblArtist_x_Detail ad ON ad.Detail_Id = gd.Detail_Id JOIN tblArtists a ON a.Artist_ID = ad.Artist_ID WHERE gd.Genre_id = @genreid GROUP BY a.Artist_ID, a.ArtistName ORDER BY TrackCount DESC",
            DatabaseTypes.SQLite or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL => "SELECT a.Artist_ID, a.ArtistName, COUNT(*) AS TrackCount FROM tblGenre_x_Detail gd JOIN tblArtist_x_Detail ad ON ad.Detail_Id = gd.Detail_Id JOIN tblArtists a ON a.Artist_ID = ad.Artist_ID WHERE gd.Genre_id = @genreid GROUP BY a.Artist_ID, a.ArtistName ORDER BY TrackCount DESC LIMIT @topn",
            _ => string.Empty
        };
    }

    public static string GetTopLabelsForGenre(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@topn) l.Label_ID, l.LabelName, COUNT(*) AS TrackCount FROM tblGenre_x_Detail gd JOIN tblLabels_x_Detail ld ON ld.Detail_Id = gd.Detail_Id JOIN tblLabels l ON l.Label_ID = ld.Label_ID WHERE gd.Genre_id = @genreid GROUP BY l.Label_ID, l.LabelName ORDER BY TrackCount DESC",
            DatabaseTypes.SQLite or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL => "SELECT l.Label_ID, l.LabelName, COUNT(*) AS TrackCount FROM tblGenre_x_Detail gd JOIN tblLabels_x_Detail ld ON ld.Detail_Id = gd.Detail_Id JOIN tblLabels l ON l.Label_ID = ld.Label_ID WHERE gd.Genre_id = @genreid GROUP BY l.Label_ID, l.LabelName ORDER BY TrackCount DESC LIMIT @topn",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Groups by release year and uses the same year filter as CountYearsForGenre, so years 0 and
    /// NULL never appear. For example, years 2001 (4 tracks) and 1998 (6 tracks) come back as 1998
    /// first, then 2001.
    /// </summary>
    public static string GetTopYearsForGenre(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@topn) d.RelYear AS Year, COUNT(*) AS TrackCount FROM tblGenre_x_Detail gd JOIN tblDetail d ON d.Detail_ID = gd.Detail_Id WHERE gd.Genre_id = @genreid AND d.RelYear IS NOT NULL AND d.RelYear > 0 GROUP BY d.RelYear ORDER BY TrackCount DESC",
            DatabaseTypes.SQLite or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL => "SELECT d.RelYear AS Year, COUNT(*) AS TrackCount FROM tblGenre_x_Detail gd JOIN tblDetail d ON d.Detail_ID = gd.Detail_Id WHERE gd.Genre_id = @genreid AND d.RelYear IS NOT NULL AND d.RelYear > 0 GROUP BY d.RelYear ORDER BY TrackCount DESC LIMIT @topn",
            _ => string.Empty
        };
    }
}
