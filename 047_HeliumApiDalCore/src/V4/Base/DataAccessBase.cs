using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Threading;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using MySqlConnector;
using Npgsql;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;
using Helium.Dal.Core;

namespace Helium.Api.Dal.Core.V4.Base
{
    public class DataAccessBase : IDataAccessBase
    {
        private readonly IConnectionData _connectionData;
        private readonly IConnectionProps _connectionProps;
        public int LastInsertMySqlId { get; set; }
        /// <summary>
        /// Command timeouts in seconds, applied to the SQL Server, SQLite and MySQL commands built
        /// in GetDbCommand; PostgreSQL commands keep the provider default.
        /// </summary>
        public const int TIMEOUT_VALUE = 30;
        public const int TIMEOUT_VALUE_MYSQL = 30;
        /// <summary>
        /// Wait times between SQLite open attempts; five delays allow six attempts, adding up to
        /// 6.7 seconds of sleeping before the last one.
        /// </summary>
        private static readonly int[] SQLiteRetryDelaysMs = { 200, 500, 1000, 2000, 3000 };

        public DataAccessBase(IConnectionData connectionData, IConnectionProps connectionProps)
        {
            _connectionData = connectionData;
            _connectionProps = connectionProps;
        }

        public IConnectionData ConnectionData => _connectionData;

        public IConnection GetConnection()
        {
            var connection = new Connection(_connectionData, _connectionProps);
            // The Connection constructor may already hand back an open connection, so it is opened
            // only when still closed.
            if (connection.DatabaseConnection.State == System.Data.ConnectionState.Closed)
            {
                if (_connectionData.DatabaseType == DatabaseTypes.SQLite)
                {
                    OpenSQLiteConnectionWithRetry(connection);
                }
                else
                {
                    connection.DatabaseConnection.Open();
                }
            }

            // WAL mode allows concurrent readers and a writer without blocking, which is the
            // correct default for most applications. Mode is a per-database setting (persists in
            // the file header). busy_timeout is a per-connection setting, so it must be applied
            // on each new connection from the pool.
            if (connection.DatabaseConnection is SqliteConnection sqliteConn)
            {
                using (var journalModeCmd = sqliteConn.CreateCommand())
                {
                    journalModeCmd.CommandText = "PRAGMA journal_mode = WAL";
                    journalModeCmd.ExecuteNonQuery();
                }

                using (var timeoutCmd = sqliteConn.CreateCommand())
                {
                    timeoutCmd.CommandText = $"PRAGMA busy_timeout = {_connectionProps.SQLiteTimeout * 1000}";
                    timeoutCmd.ExecuteNonQuery();
                }
            }

            return connection;
        }

        // Retries opening the SQLite connection if the file is locked by another process
        // (e.g. the desktop app starting up at the same time). ClearConnectionPool() forces a
        // fresh native connection; pooled ones inherit the original SQLITE_OPEN_READONLY flags.
        private static void OpenSQLiteConnectionWithRetry(Connection connection)
        {
            // The loop bound uses <= so there is one more attempt than there are delays. On that
            // final attempt the catch filter is false, so a lock error propagates to the caller.
            // Errors whose message does not contain "locked" are never caught and fail on the
            // first attempt.
            for (var attempt = 0; attempt <= SQLiteRetryDelaysMs.Length; attempt++)
            {
                try
                {
                    connection.DatabaseConnection.Open();
                    return;
                }
                catch (Exception ex) when (ex.Message.Contains("locked") && attempt < SQLiteRetryDelaysMs.Length)
                {
                    Connection.ClearConnectionPool();
                    Thread.Sleep(SQLiteRetryDelaysMs[attempt]);
                }
            }
        }

        public string GetSimpleString(string query, string defaultValue = "")
        {
            using (var connection = GetConnection())
            {
                // The reader is null only when GetDbCommand could not build a command because the
                // connection object is not the provider type expected for its DatabaseType.
                DbDataReader reader = ExecuteReader(query, connection);
                var result = defaultValue;

                if (reader != null)
                {
                    try
                    {
                        // Every row is read and each overwrites the result, so this returns the
                        // first column of the last row. An empty result set leaves defaultValue.
                        while (reader.Read())
                        {
                            result = GetDbString(reader, 0);
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Returns an open reader tied to the caller's connection; the caller must finish and close
        /// it before disposing that connection.
        /// </summary>
        public DbDataReader ExecuteReader(string query, IConnection connection)
        {
            EnsureValidQuery(query);
            DbDataReader reader = null;
            DbCommand cmd = GetDbCommand(query, connection);

            if (cmd != null)
            {
                reader = cmd.ExecuteReader();
            }

            return reader;
        }

        /// <summary>
        /// Same as the overload above, but binds dbParameters and passes exactWhereClause on, which
        /// only changes the SQL for SQLite.
        /// </summary>
        public DbDataReader ExecuteReader(string query, IEnumerable<DatabaseParameter> dbParameters, IConnection connection, bool exactWhereClause = false)
        {
            EnsureValidQuery(query);
            DbDataReader reader = null;
            DbCommand cmd = GetDbCommand(query, connection, dbParameters, exactWhereClause);

            if (cmd != null)
            {
                reader = cmd.ExecuteReader();
            }

            return reader;
        }

        /// <summary>
        /// Picks the command class from connection.DatabaseType and returns null when the live
        /// connection is not of the matching provider type. An unknown DatabaseType throws. A null
        /// dbParameters binds nothing, and each null parameter value is sent as DBNull.Value so the
        /// provider receives SQL NULL.
        /// </summary>
        private DbCommand GetDbCommand(string query, IConnection connection, IEnumerable<DatabaseParameter> dbParameters = null, bool exactWhereClause = false)
        {
            DbCommand cmd = null;
            switch (connection.DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                    if (connection.DatabaseConnection is SqlConnection sqlConnection)
                    {
                        cmd = new SqlCommand(query, sqlConnection) { CommandTimeout = TIMEOUT_VALUE };
                        var parameters = dbParameters ?? new List<DatabaseParameter>();
                        foreach (var dbParameter in parameters)
                        {
                            ((SqlCommand)cmd).Parameters.AddWithValue(dbParameter.Key, dbParameter.Value ?? DBNull.Value);;
                        }
                    }
                    break;
                case DatabaseTypes.MySQL:
                    if (connection.DatabaseConnection is MySqlConnection mySqlConnection)
                    {
                        cmd = new MySqlCommand(query, mySqlConnection) { CommandTimeout = TIMEOUT_VALUE_MYSQL };
                        var parameters = dbParameters ?? new List<DatabaseParameter>();
                        foreach (var dbParameter in parameters)
                        {
                            ((MySqlCommand)cmd).Parameters.AddWithValue(dbParameter.Key, dbParameter.Value ?? DBNull.Value); ;
                        }
                    }
                    break;
                case DatabaseTypes.SQLite:
                    if (connection.DatabaseConnection is SqliteConnection sqliteConnection)
                    {
                        if (exactWhereClause)
                        {
                            // The collation is appended to the end of the text, so it only affects
                            // a query that ends in the comparison. For example, "... WHERE Name =
                            // @name" becomes "... WHERE Name = @name COLLATE NOCASE".
                            query += " COLLATE NOCASE";
                        }
                        cmd = new SqliteCommand(query, sqliteConnection) { CommandTimeout = TIMEOUT_VALUE };
                        var parameters = dbParameters ?? new List<DatabaseParameter>();
                        foreach (var dbParameter in parameters)
                        {
                            ((SqliteCommand)cmd).Parameters.AddWithValue(dbParameter.Key, dbParameter.Value ?? DBNull.Value);;
                        }
                    }
                    break;
                case DatabaseTypes.PostgreSQL:
                    if (connection.DatabaseConnection is NpgsqlConnection postgreConnection)
                    {
                        cmd = new NpgsqlCommand(query, postgreConnection);
                        var parameters = dbParameters ?? new List<DatabaseParameter>();
                        foreach (var dbParameter in parameters)
                        {
                            ((NpgsqlCommand)cmd).Parameters.AddWithValue(dbParameter.Key, dbParameter.Value ?? DBNull.Value); ;
                        }
                    }
                    break;
                default:
                    throw new Exception("Unknown database format.");
            }
            return cmd;
        }

        public string GetDbString(DbDataReader reader, int ordinalIndex, string defaultString = "")
        {
            // NULL and empty strings both yield defaultString. A non-string column makes GetString
            // throw rather than fall back.
            if (reader.IsDBNull(ordinalIndex) || reader.GetString(ordinalIndex) == string.Empty)
            {
                return defaultString;
            }
            return reader.GetString(ordinalIndex);
        }
        
        /// <summary>
        /// Accepts the integer types that different providers return and converts them to int. Any
        /// other column type, such as string or double, keeps defaultValue. The result is then
        /// raised to minValue: with the defaults a NULL gives 0, and a stored -7 gives -1.
        /// </summary>
        public int GetDbInteger(DbDataReader reader, int ordinalIndex, int defaultValue = 0, int minValue = -1)
        {
            var value = defaultValue;
            if (!reader.IsDBNull(ordinalIndex))
            {
                if (reader[ordinalIndex] is int)
                {
                    value = reader.GetInt32(ordinalIndex);
                }
                else if (reader[ordinalIndex] is long)
                {
                    value = (int)reader.GetInt64(ordinalIndex);
                }
                else if (reader[ordinalIndex] is short)
                {
                    value = reader.GetInt16(ordinalIndex);
                }
                else if(reader[ordinalIndex] is Byte)
                {
                    value = reader.GetByte(ordinalIndex);
                }
                else if (reader[ordinalIndex] is decimal)
                {
                    // The decimal cast drops the fraction toward zero, so 3.9 becomes 3. This is
                    // the path SQL Server takes for DECIMAL columns.
                    value = (int)reader.GetDecimal(ordinalIndex);
                }
            }

            if (value <= minValue){ return minValue; }
            return value;
        }

        /// <summary>
        /// Separates NULL from a real value; non-NULL values still go through GetDbInteger's
        /// defaults, so negatives come back as -1.
        /// </summary>
        public int? GetDbIntegerOrNull(DbDataReader reader, int ordinalIndex)
        {
            if (reader.IsDBNull(ordinalIndex))
            {
                return null;
            }

            return GetDbInteger(reader, ordinalIndex);
        }

        public int GetSimpleInteger(string query, int defaultValue = 0)
        {
            // Like GetSimpleString, this returns the first column of the last row, or defaultValue
            // when no row is read.
            using (var connection = GetConnection())
            {
                try
                {
                    DbDataReader reader = ExecuteReader(query, connection);
                    int result = defaultValue;
                    if (reader != null)
                    {
                        try
                        {
                            while (reader.Read())
                            {
                                result = GetDbInteger(reader, 0);
                            }
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    // Writes the exception to the console and rethrows it unchanged, so callers
                    // still see the failure.
                    Console.WriteLine(ex);
                    throw;
                }
            }
        }

        public byte GetDbByte(DbDataReader reader, int ordinalIndex, byte defaultValue = 0, byte minValue = 0)
        {
            // With the default minValue of 0 the clamp never changes a byte. With minValue 5, a
            // stored 3 or a NULL (default 0) returns 5.
            var result = reader.IsDBNull(ordinalIndex) ? defaultValue : reader.GetByte(ordinalIndex);
            if (result <= minValue) { return minValue; }
            return result;
        }

        public DateTime GetDbDateTime(DbDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                // A NULL column yields the current local time, so callers cannot tell NULL apart
                // from a stored value.
                return DateTime.Now;
            }

            return reader.GetDateTime(index);
        }

        /// <summary>
        /// Collects the first column of every row as an int. NULL ids become 0 through
        /// GetDbInteger's defaults, and an empty result gives an empty collection.
        /// </summary>
        public ICollection<int> GetIdListByQuery(string query, IEnumerable<DatabaseParameter> dbParameters = null, bool exactWhereClause = false)
        {
            using (var connection = GetConnection())
            {
                DbDataReader reader = ExecuteReader(query, dbParameters, connection, exactWhereClause);
                var result = new Collection<int>();
                if (reader != null)
                {
                    try
                    {
                        while (reader.Read())
                        {
                            result.Add(GetDbInteger(reader, 0));
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                return result;
            }
        }


        /// <summary>
        /// Goes through ExecuteScalar, so SQL Server queries get the DATEFORMAT prefix. NULL,
        /// DBNull and non-numeric results map to defaultValue, which is -1 unless given.
        /// </summary>
        public int ExecuteScalarAsInt(string query, int defaultValue = -1)
        {
            var value = ExecuteScalar(query);
            return IntValueOrDefault(value, defaultValue);
        }

        /// <summary>
        /// The parameterized form skips the DATEFORMAT prefix and falls back to 0, not -1. It uses
        /// the command without checking for null.
        /// </summary>
        public int ExecuteScalarAsInt(string query, IEnumerable<DatabaseParameter> dbParameters)
        {
            using (var connection = GetConnection())
            {
                var cmd = GetDbCommand(query, connection, dbParameters);
                var value = cmd.ExecuteScalar();
                return IntValueOrDefault(value);
            }
        }

        public object ExecuteScalar(string query)
        {
            // On SQL Server, SET DATEFORMAT goes in the same batch as the query, so the query
            // runs on the connection that has the date format set.
            if (_connectionData.DatabaseType == DatabaseTypes.SQLServer)
            {
                var formatLocaleQuery = "SET DATEFORMAT mdy;";
                query = formatLocaleQuery + " " + query;
            }
            // Example: "SELECT COUNT(*) FROM T" is sent to SQL Server as "SET DATEFORMAT mdy;
            // SELECT COUNT(*) FROM T". Other providers get the query unchanged.
            return ExecuteScalarEx(query);
        }

        /// <summary>
        /// Returns the provider's raw scalar, which may be null or DBNull. It returns boxed 0 when
        /// no command could be built. The connection is disposed before the value is used, which
        /// works because scalars are plain values.
        /// </summary>
        private object ExecuteScalarEx(string query)
        {
            EnsureValidQuery(query);
            using (var connection = GetConnection())
            {
                DbCommand cmd = GetDbCommand(query, connection);
                if (cmd != null)
                {
                    return cmd.ExecuteScalar();
                }
            }
            return 0;
        }

        public string ExecuteScalarAsString(string query)
        {
            var value = ExecuteScalar(query);
            if (value is DBNull)
            {
                return string.Empty;
            }

            // Only string results come back as text; a numeric scalar such as 42 yields an empty
            // string rather than "42".
            return value is string s ? s : string.Empty;
        }

        public string ExecuteScalarAsString(string query, IEnumerable<DatabaseParameter> dbParameters)
        {
            using (var connection = GetConnection())
            {
                var cmd = GetDbCommand(query, connection, dbParameters);
                var value = cmd.ExecuteScalar();
                // Null, DBNull and non-string scalars all collapse to an empty string, matching
                // the unparameterized overload.
                return value is not DBNull ? value as string ?? string.Empty : string.Empty;
            }
        }

        public void ExecuteNonQuery(string query)
        {
            using (var connection = GetConnection())
            {
                // GetConnection already opens the connection, so this open only runs if it comes
                // back closed.
                if (connection.DatabaseConnection.State == System.Data.ConnectionState.Closed)
                {
                    connection.DatabaseConnection.Open();
                }

                EnsureValidQuery(query);
                DbCommand cmd = GetDbCommand(query, connection);
                if (cmd == null)
                {
                    // No command means the connection's provider type did not match, and the
                    // statement is skipped without error.
                    return;
                }

                cmd.ExecuteNonQuery();
            }
        }

        public void ExecuteNonQuery(string query, IEnumerable<DatabaseParameter> dbParameters)
        {
            EnsureValidQuery(query);
            using (var connection = GetConnection())
            {
                DbCommand cmd = GetDbCommand(query, connection, dbParameters);
                if (cmd == null)
                {
                    return;
                }

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the id generated by an INSERT. It reads the id on the same connection that ran
        /// the insert, because every one of these id functions is scoped to the session or
        /// connection. A failed parse returns 0.
        /// </summary>
        public int ExecuteQueryWithRowIdResult(string query, List<DatabaseParameter> dbParams)
        {
            if (ConnectionData.DatabaseType == DatabaseTypes.PostgreSQL)
            {
                using (var connection = GetConnection())
                {
                    GetDbCommand(query, connection, dbParams).ExecuteNonQuery();
                    // lastval() returns the value most recently produced by any sequence in this
                    // session, so it must run on the connection that did the insert.
                    var lastValCommand = GetDbCommand("SELECT lastval()", connection);
                    return IntValueOrDefault(lastValCommand.ExecuteScalar());
                }
            }

            // Appends the id lookup to the same batch. For MySQL, "INSERT INTO T (A) VALUES (@a)"
            // becomes "INSERT INTO T (A) VALUES (@a); SELECT last_insert_id()", and the scalar
            // read returns the id.
            query += GetLastInsertedIdQuery();
            return ExecuteScalarAsInt(query, dbParams);
        }

        private string GetLastInsertedIdQuery()
        {
            var result = "";
            switch (ConnectionData.DatabaseType)
            {
                case DatabaseTypes.MySQL:
                    result = "; SELECT last_insert_id()";
                    break;
                case DatabaseTypes.SQLServer:
                    // SCOPE_IDENTITY() returns a decimal; its text form such as "42" still parses
                    // to an int in IntValueOrDefault.
                    result = "; SELECT SCOPE_IDENTITY()";
                    break;
                case DatabaseTypes.SQLite:
                    result = "; SELECT last_insert_rowid()";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Parses the value's text form rather than casting it, so boxed int, long, decimal or
        /// string all work. For example, "42" gives 42, "4.5" gives defaultValue, and DBNull (text
        /// "") also gives defaultValue.
        /// </summary>
        private int IntValueOrDefault(object stringValue, int defaultValue = 0)
        {
            if (stringValue == null)
            {
                return defaultValue;
            }

            return !int.TryParse(stringValue.ToString(), out var intValue) ? defaultValue : intValue;
        }

        /// <summary>
        /// Doubles each single quote for embedding in SQL text: O'Brien becomes 'O''Brien', or
        /// O''Brien without surrounding quotes. A null input gives '' or an empty string.
        /// </summary>
        public string QuotedString(string input, bool surroundWithQuotes = true)
        {
            if (input == null)
            {
                return surroundWithQuotes ? "''" : string.Empty;
            }

            return surroundWithQuotes ? $"'{input.Replace("'", "''")}'" : $"{input.Replace("'", "''")}";

        }

        private void EnsureValidQuery(string query)
        {
            // Both null and "" throw ArgumentNullException; a query of only spaces passes this
            // check.
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException(nameof(query), "Query cannot be empty");
            }
        }
    }
}
