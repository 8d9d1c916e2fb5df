/*
 * Builds SQL that lists every distinct track path under a folder, ordered by path, using the
 * database helper for the comparison keyword and for quoting.
 */
using System.Text;
using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.Dal.Core.Repositories
{
    public static class UpdateLibraryRepositorySql
    {
        public static string GetChildNodes(string path, IDatabaseHelpers databaseHelpers)
        {
            StringBuilder query = new StringBuilder();

            query.AppendLine("SELECT DISTINCT tblDetail.path ");
            query.AppendLine("FROM tblDetail ");
            // The pattern is path plus %, quoted by QuotedStr and passed through
            // FixBackslashForMySqlEx with true; AppendFormat adds no newline, so the trailing
            // space keeps WHERE and ORDER BY apart.
            query.AppendFormat("WHERE path {0} ({1}) ",
                databaseHelpers.LikeCommand,
                databaseHelpers.FixBackslashForMySqlEx(databaseHelpers.QuotedStr(path + "%"), true));
            query.AppendLine("ORDER BY path");

            return query.ToString();
        }
    }
}
