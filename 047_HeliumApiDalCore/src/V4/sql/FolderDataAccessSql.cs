/*
 * Lists distinct track folder paths from tblDetail, either all of them or those under a prefix.
 */
namespace Helium.Api.Dal.Core.V4.sql;

public static class FolderDataAccessSql
{
    public static string GetRoots()
    {
        return "SELECT DISTINCT path FROM tblDetail WHERE path <> '' ORDER BY PATH";
    }

    public static string GetSubFolders(string path)
    {
        // Quotes are doubled so the path stays one literal. A null path concatenates as empty,
        // giving '%', which matches every path.
        return "SELECT DISTINCT path FROM tblDetail WHERE path LIKE '" + path?.Replace("'", "''") + "%' ORDER BY PATH";
    }
}
