/*
 * Supplies upgrade SQL: an artist insert taking @name and @sort, and a version update with no
 * WHERE, so every tblVersion row changes.
 */
namespace Helium.App.Dal.Repositories.Sql;

public static class UpgradeDatabaseSqlRepository
{
    public static string InsertArtist()
    {
        return "INSERT INTO tblArtists (ArtistName, ArtistSortOrder) VALUES (@name,@sort)";
    }

    public static string UpdateVersion()
    {
        return "UPDATE tblVersion SET version=@version";
    }
}
