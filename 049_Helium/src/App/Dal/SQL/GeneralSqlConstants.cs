/*
 * Holds shared SQL query text for reading the version from tblVersion.
 */
namespace Helium.App.Dal.SQL
{
    public static class GeneralSqlConstants
    {
        public const string SQL_SELECT_VERSION = "SELECT version FROM tblVersion";
        public const string SQL_GET_VERSION = "SELECT version FROM tblVersion";
    }
}
