/*
 * Builds provider-specific commands for a database type and holds small conversion helpers for
 * record values. GetCommand casts the shared connection to that provider's connection class, so
 * the connection must come from the provider matching the type passed in. DalUtils maps DBNull to
 * defaults and formats album titles with a subtitle.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using System.Data;
using Microsoft.Data.SqlClient;

namespace Helium.App.Dal.Repositories.DuplicateFinder
{
    public static class CommandFactory
    {
        public static IDbCommand GetCommand(DatabaseTypes databaseType, string sql, IConnection connection)
        {
            switch (databaseType)
            {
                case DatabaseTypes.SQLServer:
                    // CommandTimeout is in seconds. Only the SQL Server command gets this long
                    // limit; the others keep their provider default.
                    var sqlServerCommand = new SqlCommand(sql, (SqlConnection) connection.DatabaseConnection);
                    sqlServerCommand.CommandTimeout = 9999;
                    return sqlServerCommand;
                case DatabaseTypes.SQLServerCompact:
                    return new System.Data.SqlServerCe.SqlCeCommand(sql, (System.Data.SqlServerCe.SqlCeConnection) connection.DatabaseConnection);
                case DatabaseTypes.MySQL:
                    return new MySqlConnector.MySqlCommand(sql, (MySqlConnector.MySqlConnection) connection.DatabaseConnection);
                case DatabaseTypes.SQLite:
                    return new Microsoft.Data.Sqlite.SqliteCommand(sql, (Microsoft.Data.Sqlite.SqliteConnection) connection.DatabaseConnection);
                default:
                    // Any other database type yields null, so callers must check the result.
                    return null;
            }

        }
    }

    /// <summary>
    /// The numbers are converted rather than unboxed: SQLite returns every integer as a long (and an average as a double).
    /// </summary>
    public static class DalUtils
    {
        /// <summary>
        /// Public, mutable format strings; {0} receives the subtitle or remix text.
        /// </summary>
        public static string SubtitleFormatTracks = " [ {0} ]";
        public static string RemixFormatTracks = " ( {0} )";
        public static string SubtitleFormatAlbums = " ( {0} )";


        public static string GetString(object obj)
        {
            // A value that is neither DBNull nor a string fails the cast and throws.
            return obj == System.DBNull.Value ? string.Empty : (string) obj;
        }

        public static int GetInt(object obj, int faultReturnValue = 0)
        {
            try
            {
                // Convert.ToInt32 accepts long, double, string and other convertible values.
                // Doubles round to even, so 2.5 gives 2 and 3.5 gives 4.
                return obj == System.DBNull.Value ? faultReturnValue : System.Convert.ToInt32(obj);
            }
            catch (System.Exception)
            {
                return 0;
            }
            
        }

        public static decimal GetDecimal(object obj, int faultReturnValue = 0)
        {
            try
            {
                return obj == System.DBNull.Value ? faultReturnValue : System.Convert.ToDecimal(obj);
            }
            catch (System.Exception)
            {
                return 0;
            }

        }

        public static short GetInt16(object obj, short faultReturnValue = 0)
        {
            return obj == System.DBNull.Value ? faultReturnValue : System.Convert.ToInt16(obj);
        }

        internal static byte GetByte(object obj)
        {
            return obj == System.DBNull.Value ? (byte) 0 : System.Convert.ToByte(obj);
        }

        public static string GetAlbumTitleString(string title, string subtitle)
        {
            var s = new System.Text.StringBuilder(title);
            if (!string.IsNullOrEmpty(subtitle))
            {
                // With title Title and subtitle Live, the result is "Title ( Live )". An empty or
                // null subtitle leaves the title alone.
                s.Append(string.Format(DalUtils.SubtitleFormatAlbums, subtitle));
            }
            return s.ToString();
        }
    }
}
