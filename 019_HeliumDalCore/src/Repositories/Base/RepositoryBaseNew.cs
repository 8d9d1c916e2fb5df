/*
 * Runs SQL text on a connection built from stored connection data, opening a fresh one for each
 * call that is not given one, and turns scalar and first-column results into strings and ints.
 * Explicit members of the older Helium.Abstractions IRepositoryBase cast between the two interface
 * families and forward to the public methods. GetDbCommand builds every command with a 30-second
 * timeout. ExecuteReader leaves its reader open, so the methods that own a connection close the
 * reader before disposing it. Execution errors here always reach the caller, and LastInsertMySqlId
 * holds the inserted id after a MySQL non-query.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.Dal.Core.Repositories.Base
{
    public sealed partial class RepositoryBaseNew : IRepositoryBase, Helium.Abstractions.Interfaces.Dal.IRepositoryBase
    {
        private readonly IConnectionData _connectionData;
        private readonly IImLog _logger;

        /// <summary>
        /// Both values are 30 seconds, so the engine check in GetDbCommand gives the same timeout
        /// either way.
        /// </summary>
        public const int TIMEOUT_VALUE = 30;
        public const int TIMEOUT_VALUE_MYSQL = 30;

        public int LastInsertMySqlId { get; set; }

        public RepositoryBaseNew(
            IConnectionData connectionData,
            IImLog logger)
        {
            _connectionData = connectionData;
            _logger = logger;
        }

        public IConnectionData ConnectionData => _connectionData;

        // The older interface names the same connection data and connection under Helium.Abstractions; Connection and the
        // program's ConnectionData implement both.
        Helium.Abstractions.Interfaces.IConnectionData Helium.Abstractions.Interfaces.Dal.IRepositoryBase.ConnectionData =>
            (Helium.Abstractions.Interfaces.IConnectionData)_connectionData;

        /// <summary>
        /// Each forwarding member casts its argument or result; an object that lacks the target
        /// interface throws InvalidCastException at the cast.
        /// </summary>
        Helium.Abstractions.Interfaces.IConnection Helium.Abstractions.Interfaces.Dal.IRepositoryBase.GetConnection() =>
            (Helium.Abstractions.Interfaces.IConnection)GetConnection();

        DbDataReader Helium.Abstractions.Interfaces.Dal.IRepositoryBase.ExecuteReader(string query, Helium.Abstractions.Interfaces.IConnection connection) =>
            ExecuteReader(query, (IConnection)connection);

        object Helium.Abstractions.Interfaces.Dal.IRepositoryBase.ExecuteScalar(string query, Helium.Abstractions.Interfaces.IConnection con) =>
            ExecuteScalar(query, (IConnection)con);

        /// <summary>
        /// Returns an open connection that the caller owns and must dispose; every caller in this
        /// class wraps it in using.
        /// </summary>
        public IConnection GetConnection()
        {
            var con = new Connection(_connectionData);

            if (con.DatabaseConnection.State == ConnectionState.Closed)
            {
                con.DatabaseConnection.Open();
            }

            return con;
        }

        /// <summary>
        /// Keeps the first column of the last row, as its RepositoryBase counterpart does. The
        /// reader is closed in finally before the using block disposes the connection.
        /// </summary>
        public string GetSimpleString(string query, string defaultValue = "")
        {
            using (var connection = GetConnection())
            {
                var reader = ExecuteReader(query, connection);
                var value = defaultValue;
                if (reader != null)
                {
                    try
                    {
                        while (reader.Read())
                        {
                            value = GetDbString(reader, 0, "");
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Does not open the connection; callers pass one from GetConnection, which is already
        /// open. The caller must close the returned reader.
        /// </summary>
        public DbDataReader ExecuteReader(string query, IConnection connection)
        {
            EnsureValidQuery(query);

            DbDataReader dbReader = null;
            DbCommand sql = GetDbCommand(query, connection);

            if (sql != null)
            {
                try
                {
                    dbReader = sql.ExecuteReader();
                }
                catch (MySqlException e)
                {
                    // The query text is logged with the exception only when ErrorCode equals this
                    // value. Every MySqlException is rethrown unchanged either way, and exceptions
                    // of other types are not caught here.
                    if (((DbException)e).ErrorCode == -2147467259)
                    {
                        var ld = new Dictionary<string, string>
                        {
                            {
                                "Database query",
                                query
                            }
                        };
                        _logger?.Error("Timeout occurred on query.", e, ld);
                    }

                    throw;
                }
            }

            return dbReader;
        }

        /// <summary>
        /// Yields null when DatabaseConnection is not an ADO.NET DbConnection.
        /// </summary>
        private DbCommand GetDbCommand(string query, IConnection connection)
        {
            DbCommand sql = null;

            // Every provider's connection makes its own command, so no engine needs its own branch.
            if (connection.DatabaseConnection is DbConnection dbConnection)
            {
                sql = dbConnection.CreateCommand();
                sql.CommandText = query;
                sql.CommandTimeout = connection.DatabaseType == DatabaseTypes.MySQL ? TIMEOUT_VALUE_MYSQL : TIMEOUT_VALUE;
            }

            return sql;
        }

        public string GetDbString(DbDataReader reader, int ordinalIndex, string defaultString = "")
        {
            // An empty string counts as missing, so "" with defaultString "x" gives "x".
            if (reader.IsDBNull(ordinalIndex) || reader.GetString(ordinalIndex) == string.Empty)
            {
                return defaultString;
            }

            return reader.GetString(ordinalIndex);
        }

        /// <summary>
        /// Unlike RepositoryBase.GetDbInteger, there is no double branch, so a double cell such as
        /// 2.5 keeps defaultValue (0 with the defaults). Long and decimal values are narrowed with
        /// unchecked casts, and results below minValue are raised to it.
        /// </summary>
        public int GetDbInteger(DbDataReader reader, int ordinalIndex, int defaultValue = 0, int minValue = -1)
        {
            int returnValue = defaultValue;
            if (reader.IsDBNull(ordinalIndex) == false)
            {
                if (reader[ordinalIndex] is int)
                    returnValue = reader.GetInt32(ordinalIndex);
                else if (reader[ordinalIndex] is long)
                    returnValue = (int)reader.GetInt64(ordinalIndex);
                else if (reader[ordinalIndex] is short)
                    returnValue = reader.GetInt16(ordinalIndex);
                else if (reader[ordinalIndex] is byte)
                    returnValue = reader.GetByte(ordinalIndex);
                else if (reader[ordinalIndex] is decimal)
                    returnValue = (int)reader.GetDecimal(ordinalIndex);
            }

            return returnValue > minValue ? returnValue : minValue;
        }

        /// <summary>
        /// No conversion is done; a non-int column fails in GetInt32.
        /// </summary>
        public int? GetDbIntegerOrNull(DbDataReader reader, int ordinalIndex)
        {
            if (reader.IsDBNull(ordinalIndex))
            {
                return null;
            }

            return reader.GetInt32(ordinalIndex);
        }

        public int GetSimpleInteger(string query, int defaultValue = 0)
        {
            using (var connection = GetConnection())
            {
              try{
                // The exception is written to the console and then rethrown; the using block still
                // disposes the connection.
                var reader = ExecuteReader(query, connection);
                var value = defaultValue;
                if (reader != null)
                {
                    try
                    {
                        while (reader.Read())
                        {
                            // The last row wins. A null cell gives 0 rather than defaultValue, and
                            // negative values are clamped to -1.
                            value = GetDbInteger(reader, 0, 0, -1);
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                return value;
                }
                catch(Exception e) { 
                    Console.WriteLine(e);
                    throw;
                }
            }
        }

        public byte GetDbByte(DbDataReader reader, int ordinalIndex, byte defaultValue = 0, byte minValue = 0)
        {
            // A null cell gives defaultValue, and the result is then raised to at least minValue.
            byte returnValue = reader.IsDBNull(ordinalIndex) ? defaultValue : reader.GetByte(ordinalIndex);
            return returnValue > minValue ? returnValue : minValue;
        }

        /// <summary>
        /// Reads column 0 of every row on a connection used only for this call; null cells add 0,
        /// and values below -1 add -1.
        /// </summary>
        public ICollection<int> GetIdListByQuery(string query)
        {
            using (var connection = GetConnection())
            {
                var reader = ExecuteReader(query, connection);
                var collection = new Collection<int>();

                if (reader != null)
                {
                    try
                    {
                        while (reader.Read())
                        {
                            collection.Add(GetDbInteger(reader, 0, 0, -1));
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                return collection;
            }
        }

        /// <summary>
        /// Parses the scalar's string form, so an integer-valued result parses, while DBNull or
        /// text falls back to defaultValue. A failed query throws; when no command can be built,
        /// ExecuteScalar gives 0, which parses as 0, not defaultValue.
        /// </summary>
        public int ExecuteScalarAsInt(string query, int defaultValue = -1)
        {
            var result = ExecuteScalar(query);
            return IntValueOrDefault(result, defaultValue);
        }

        public object ExecuteScalar(string query)
        {
            // Hack. This is really ugly hack. And it should not be here.
            if (_connectionData.DatabaseType == DatabaseTypes.SQLServer)
            {
                // Sent in the same batch, so the setting applies on the connection that runs the
                // query.
                string sql = "SET DATEFORMAT mdy;";
                query = sql + " " + query;
            }
            // The scalar is fully read before the using block disposes the connection, so the
            // returned object remains usable.
            using (var connection = GetConnection())
            {
                return ExecuteScalar(query, connection);
            }
        }

        /// <summary>
        /// Execution errors propagate; 0 is returned only when no command could be built for the
        /// connection's type.
        /// </summary>
        public object ExecuteScalar(string query, IConnection con)
        {
            EnsureValidQuery(query);

            DbCommand sql = GetDbCommand(query, con);

            if (sql != null)
            {
                try
                {
                    return sql.ExecuteScalar();
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return 0;
        }

        /// <summary>
        /// Only string results come through; numbers, including the 0 returned when no command
        /// could be built, give an empty string.
        /// </summary>
        public string ExecuteScalarAsString(string query)
        {
            var result = ExecuteScalar(query);

            if (result is DBNull)
                return string.Empty;

            if (result is string)
                return (string)result;

            return string.Empty;
        }

        /// <summary>
        /// Errors during execution propagate; 0 is returned only when no command could be built.
        /// </summary>
        public int ExecuteNonQuery(string query)
        {
            using (var connection = GetConnection())
            {
                if (connection.DatabaseConnection.State == ConnectionState.Closed)
                {
                    connection.DatabaseConnection.Open();
                }

                EnsureValidQuery(query);

                DbCommand sql = GetDbCommand(query, connection);

                if (sql != null)
                {
                    try
                    {
                        int result = sql.ExecuteNonQuery();

                        // The check uses _connectionData, so the MySqlCommand cast relies on MySQL
                        // connection data producing MySqlConnector commands.
                        if (_connectionData.DatabaseType == DatabaseTypes.MySQL)
                        {
                            LastInsertMySqlId = (int)((MySqlCommand)sql).LastInsertedId;
                        }

                        return result;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Validation runs before a connection is opened, so an empty query never opens one.
        /// Like the single-argument overload, execution errors propagate.
        /// </summary>
        public int ExecuteNonQuery(string query, IEnumerable<DatabaseParameter> dbParameters)
        {
            EnsureValidQuery(query);

            using (var connection = GetConnection())
            {
                var sql = GetDbCommand(query, connection);

                // A null dbParameters adds nothing.
                sql.AddParametersWithSizeCheck(dbParameters, _connectionData.DatabaseType);

                if (sql != null)
                {
                    var result = sql.ExecuteNonQuery();

                    if (_connectionData.DatabaseType == DatabaseTypes.MySQL)
                    {
                        LastInsertMySqlId = (int)((MySqlCommand)sql).LastInsertedId;
                    }

                    return result;
                }

                return 0;
            }
        }

        /// <summary>
        /// Example: a long 7 prints as "7" and gives 7; DBNull prints as "" and gives defaultValue,
        /// as does a value such as "7.5".
        /// </summary>
        private int IntValueOrDefault(object stringValue, int defaultValue = 0)
        {
            if (stringValue == null)
            {
                return defaultValue;
            }

            int returnValue;
            if (int.TryParse(stringValue.ToString(), out returnValue))
            {
                return returnValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Doubles each single quote for SQL literals, so it's becomes 'it''s' when quoted or it''s
        /// when not. Null becomes '' or an empty string.
        /// </summary>
        public string QuotedString(string input, bool surroundWithQuotes = true)
        {
            if (input == null)
            {
                return surroundWithQuotes ? "''" : string.Empty;
            }

            return surroundWithQuotes
                ? $"'{input.Replace("'", "''")}'"
                : $"{input.Replace("'", "''")}";
        }

        /// <summary>
        /// Null and "" throw ArgumentNullException; whitespace-only text passes through.
        /// </summary>
        private void EnsureValidQuery(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException(nameof(query), "Query cannot be empty");
            }
        }
    }
}
