using Helium.Abstractions.Types;

namespace Helium.App.Dal.Repositories.Sql;

/// <summary>
/// Exposes year-view SQL as data methods with database-specific variants.
/// </summary>
public static class YearViewSqlRepository
{
    /// <summary>
    /// Gets years for the year view.
    /// </summary>
    public static string GetYearsWithRecYear()
        => "SELECT DISTINCT tblAlbums.ReleaseYear as year FROM tblAlbums WHERE tblAlbums.ReleaseYear > 0 UNION SELECT DISTINCT tblDetail.RecYear as year FROM tblDetail WHERE tbldetail.recyear > 0 ORDER BY year";

    /// <summary>
    /// Counts artists for a year and database dialect.
    /// </summary>
    public static string CountArtistsForYear(DatabaseTypes database)
        => database switch
        {
            DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL or DatabaseTypes.SQLite =>
                "SELECT COUNT(DISTINCT a.Artist_ID) FROM tblDetail d JOIN tblArtist_x_Detail ad ON ad.Detail_Id = d.Detail_ID JOIN tblArtists a ON a.Artist_ID = ad.Artist_ID WHERE (d.RelYear = @year OR d.RecYear = @year)",
            _ => string.Empty
        };

    /// <summary>
    /// Counts genres for a year and database dialect.
    /// </summary>
    public static string CountGenresForYear(DatabaseTypes database)
        => database switch
        {
            DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL or DatabaseTypes.SQLite =>
                "SELECT COUNT(DISTINCT g.Genre_Id) FROM tblDetail d JOIN tblGenre_x_Detail gd ON gd.Detail_Id = d.Detail_ID JOIN tblGenres g ON g.Genre_Id = gd.Genre_id WHERE (d.RelYear = @year OR d.RecYear = @year)",
            _ => string.Empty
        };

    /// <summary>
    /// Counts labels for a year and database dialect.
    /// </summary>
    public static string CountLabelsForYear(DatabaseTypes database)
        => database switch
        {
            DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL or DatabaseTypes.SQLite =>
                "SELECT COUNT(DISTINCT l.Label_ID) FROM tblDetail d JOIN tblLabels_x_Detail ld ON ld.Detail_Id = d.Detail_ID JOIN tblLabels l ON l.Label_ID = ld.Label_ID WHERE (d.RelYear = @year OR d.RecYear = @year)",
            _ => string.Empty
        };

    /// <summary>
    /// Gets top artists query by database dialect.
    /// </summary>
    public static string GetTopArtistsForYear(DatabaseTypes database)
        => database switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@topn) a.Artist_ID, a.ArtistName, COUNT(*) AS TrackCount FROM tblDetail d JOIN tblArtist_x_Detail ad ON ad.Detail_Id = d.Detail_ID JOIN tblArtists a ON a.Artist_ID = ad.Artist_ID WHERE (d.RelYear = @year OR d.RecYear = @year) GROUP BY a.Artist_ID, a.ArtistName ORDER BY TrackCount DESC",
            DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL or DatabaseTypes.SQLite => "SELECT a.Artist_ID, a.ArtistName, COUNT(*) AS TrackCount FROM tblDetail d JOIN tblArtist_x_Detail ad ON ad.Detail_Id = d.Detail_ID JOIN tblArtists a ON a.Artist_ID = ad.Artist_ID WHERE (d.RelYear = @year OR d.RecYear = @year) GROUP BY a.Artist_ID, a.ArtistName ORDER BY TrackCount DESC LIMIT @topn",
            _ => string.Empty
        };

    /// <summary>
    /// Gets top genres query by database dialect.
    /// </summary>
    public static string GetTopGenresForYear(DatabaseTypes database)
        => database switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@topn) g.Genre_Id, g.GenreName, COUNT(*) AS TrackCount FROM tblDetail d JOIN tblGenre_x_Detail gd ON gd.Detail_Id = d.Detail_ID JOIN tblGenres g ON g.Genre_Id = gd.Genre_id WHERE (d.RelYear = @year OR d.RecYear = @year) GROUP BY g.Genre_Id, g.GenreName ORDER BY TrackCount DESC",
            DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL or DatabaseTypes.SQLite => "SELECT g.Genre_Id, g.GenreName, COUNT(*) AS TrackCount FROM tblDetail d JOIN tblGenre_x_Detail gd ON gd.Detail_Id = d.Detail_ID JOIN tblGenres g ON g.Genre_Id = gd.Genre_id WHERE (d.RelYear = @year OR d.RecYear = @year) GROUP BY g.Genre_Id, g.GenreName ORDER BY TrackCount DESC LIMIT @topn",
            _ => string.Empty
        };

    /// <summary>
    /// Gets top labels query by database dialect.
    /// </summary>
    public static string GetTopLabelsForYear(DatabaseTypes database)
        => database switch
        {
            DatabaseTypes.SQLServer => "SELECT TOP (@topn) l.Label_ID, l.LabelName, COUNT(*) AS TrackCount FROM tblDetail d JOIN tblLabels_x_Detail ld ON ld.Detail_Id = d.Detail_ID JOIN tblLabels l ON l.Label_ID = ld.Label_ID WHERE (d.RelYear = @year OR d.RecYear = @year) GROUP BY l.Label_ID, l.LabelName ORDER BY TrackCount DESC",
            DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL or DatabaseTypes.SQLite => "SELECT l.Label_ID, l.LabelName, COUNT(*) AS TrackCount FROM tblDetail d JOIN tblLabels_x_Detail ld ON ld.Detail_Id = d.Detail_ID JOIN tblLabels l ON l.Label_ID = ld.Label_ID WHERE (d.RelYear = @year OR d.RecYear = @year) GROUP BY l.Label_ID, l.LabelName ORDER BY TrackCount DESC LIMIT @topn",
            _ => string.Empty
        };
}
