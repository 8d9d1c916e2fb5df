/*
 * Static text helpers that escape values before they are spliced into SQL strings, following the
 * rules of each database type.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Dal.Helpers
{
    public static class DatabaseHelper
    {
        /// <summary>
        /// Doubles single quotes: O'Brien becomes 'O''Brien' with surrounding quotes, or O''Brien
        /// without them. A null input gives '' or an empty string.
        /// </summary>
        public static string QuotedString(string input, bool surroundWithQuotes = true)
        {
            if (input == null)
            {
                return surroundWithQuotes ? "''" : string.Empty;
            }

            return surroundWithQuotes ? string.Format("'{0}'", input.Replace("'", "''")) : string.Format("{0}", input.Replace("'", "''"));
        }

        public static string FixBracketsForAccess(string input, DatabaseTypes dbtype)
        {
            switch (dbtype)
            {
                case DatabaseTypes.SQLServerCompact:
                    break;
                case DatabaseTypes.SQLServer:
                    // In a SQL Server LIKE pattern, [ starts a character set, so a[b becomes a[[]b
                    // to match the bracket literally. Every other type returns the input
                    // unchanged.
                    input = input.Replace("[", "[[]");
                    break;
            }
            return input;
        }

        public static string EscapeWhereClauseForMySql(string query)
        {
            return query.Replace("\\", "\\\\");
        }

        /// <summary>
        /// MySQL unescapes LIKE text twice, once as a string literal and once as a pattern, so each
        /// backslash becomes four instead of the two used in a plain WHERE comparison.
        /// </summary>
        public static string EscapeLikeClauseForMySql(string query)
        {
            return query.Replace("\\", "\\\\\\\\");
        }
    }
}
