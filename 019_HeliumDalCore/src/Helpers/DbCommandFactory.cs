/*
 * Builds a provider-specific command for an SQL string on the connection's underlying database
 * connection. If that connection is closed, it opens it so the command can run at once. An unknown
 * database type yields null.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using Helium.Abstractions.Interfaces;
using WeltaVan;
using MySql.Data.MySqlClient;
using Devart.Data.SQLite;

namespace Helium.Dal.Core.Helpers
{
    public class DbCommandFactory
    {
        public static DbCommand Create(IConnection con, string sql)
        {
            DbCommand dbCommmand = null;

            switch (con.DatabaseType)
            {
                case DatabaseTypes.SqlServerCompact:
                    dbCommmand = new SqlCeCommand(sql, (SqlCeConnection)con.DatabaseConnection);
                    break;
                case DatabaseTypes.SqlServer:
                    dbCommmand = new SqlCommand(sql, (SqlConnection)con.DatabaseConnection);
                    // Only the SQL Server command gets a longer timeout, in seconds; the others
                    // keep their provider defaults.
                    dbCommmand.CommandTimeout = 9999;
                    break;
                case DatabaseTypes.MySql:
                    dbCommmand = new MySqlCommand(sql, (MySqlConnection)con.DatabaseConnection);
                    break;
                case DatabaseTypes.SQLite:
                    dbCommmand = new SQLiteCommand(sql, (SQLiteConnection)con.DatabaseConnection);
                    break;
            }

            // Only a Closed connection is opened, and the factory never closes it again.
            if (dbCommmand != null && dbCommmand.Connection.State == System.Data.ConnectionState.Closed)
            {
                dbCommmand.Connection.Open();
            }

            return dbCommmand;
        }
    }
}
