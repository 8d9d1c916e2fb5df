/*
 * Supplies a parameterized SQL statement that inserts a path row into tblAddPaths.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Dal.Repositories.Sql;

public static class ImportDatabaseSqlRepository
{
    #region  Import Database Settings

    public static string AddAddPath()
    {
        // The caller binds @path; AutoSync is always stored as 0.
        return "INSERT INTO tblAddPaths (Path, AutoSync) VALUES(@path, 0)";
    }
    
    #endregion
}
