/*
 * Runs SQL text through an IConnection, either on the shared Connection property or on a fresh
 * connection built for one call, and turns scalar and first-column results into strings and ints.
 * Query methods record the SQL in ExtendedLogging.ActiveSql when that is set, reject empty text,
 * and build commands through GetDbCommand, which delegates to GetCommandByConnection and enlists
 * each command in _transaction when one is held. EnsureValidConnection opens the shared Connection
 * when it is closed, while methods that take GetConnection dispose that connection before
 * returning. After a MySQL non-query, LastInsertMySqlId holds the command's inserted id. The GetDb
 * helpers map null cells to defaults and clamp numbers to a floor.
 */
using Helium.Abstractions.Exceptions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Core.Utils;
using Helium.Dal.Core.Helpers;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.Dal.Core.Repositories.Base
{
    public partial class RepositoryBase
    {
        /// <summary>
        /// Command timeouts in seconds, as ADO.NET's CommandTimeout reads them;
        /// GetCommandByConnection picks the MySQL value for MySQL connections and the other value
        /// for every other engine.
        /// </summary>
        public const int TIMEOUT_VALUE = 9999;
        public const int TIMEOUT_VALUE_MYSQL = 99999;

        /// <summary>
        /// When non-null, GetDbCommand enlists every command it builds in this transaction, cast to
        /// DbTransaction.
        /// </summary>
        private IDbTransaction _transaction;

        public IConnection Connection { get; set; }
        /// <summary>
        /// Set only after a successful non-query on a MySQL connection, from the command's long
        /// LastInsertedId narrowed with an unchecked cast; other calls leave the previous value in
        /// place.
        /// </summary>
        public int LastInsertMySqlId { get; set; }
        public ICancellation Cancellation { get; set; }
        public IExtendedLogging ExtendedLogging { get; set; }
        public IProgressUpdater ProgressUpdater { get; set; }
        public IImLog Log { get; set; }

        /// <summary>
        /// Log, Cancellation and ProgressUpdater stay null with this overload; every Log call here
        /// goes through ?., so errors are then simply not logged.
        /// </summary>
        public RepositoryBase(IConnection connection, IExtendedLogging extendedLogging)
        {
            this.Connection = connection;
            ExtendedLogging = extendedLogging;
        }

        public RepositoryBase(IConnection connection, IImLog log, IExtendedLogging extendedLogging)
        {
            this.Connection = connection;
            Log = log;
            ExtendedLogging = extendedLogging;
        }

        public RepositoryBase(IConnection connection, ICancellation cancellation,
            IProgressUpdater progressUpdater, IImLog log, IExtendedLogging extendedLogging)
        {
            this.Connection = connection;
            Cancellation = cancellation;
            ProgressUpdater = progressUpdater;
            Log = log;
            ExtendedLogging = extendedLogging;
        }

        /// <summary>
        /// A property that builds a new, opened Connection on every read; the caller must dispose
        /// each one.
        /// </summary>
        public Connection GetConnection => new Connection(this.Connection.ConnectionData, ConnectionProps, Log, true);

        /// <summary>
        /// Opens the given connection if it is closed, and does not retry on failure, unlike the
        /// single-argument overload. The caller owns the returned reader and must close it. The
        /// result is null when the connection is not a DbConnection. ActiveSql is set before
        /// validation, so even an empty query is recorded before the throw.
        /// </summary>
        public DbDataReader ExecuteReader(string query, IConnection con)
        {
            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            if (con.DatabaseConnection.State == ConnectionState.Closed)
            {
                con.DatabaseConnection.Open();
            }

            EnsureValidQuery(query);

            DbDataReader dbReader = null;
            DbCommand sql = GetDbCommand(query, con);

            if (sql != null)
            {
                dbReader = sql.ExecuteReader();
            }

            return dbReader;
        }

        /// <summary>
        /// Runs on the shared Connection. If the first ExecuteReader throws, the connection is
        /// reconnected and the command is rebuilt and run once more. A second failure is wrapped in
        /// an Exception whose message carries the SQL.
        /// </summary>
        public DbDataReader ExecuteReader(string query)
        {
            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            EnsureValidConnection();

            EnsureValidQuery(query);

            DbDataReader dbReader = null;
            DbCommand sql = GetDbCommand(query);

            if (sql != null)
            {
                try
                {
                    dbReader = sql.ExecuteReader();
                }
                catch
                {
                    // The command must be rebuilt after Reconnect, because the old one was created
                    // on the previous connection object; EnsureValidConnection then reopens the
                    // connection if it is still closed.
                    Connection.Reconnect();
                    EnsureValidConnection();

                    sql = GetDbCommand(query);

                    try
                    {
                        dbReader = sql.ExecuteReader();
                    }
                    catch (Exception e)
                    {
                        throw new Exception(string.Format("Unable to execute query. SQL: {0}", query), e);
                    }
                }
            }

            return dbReader;
        }

        /// <summary>
        /// Runs on a new connection; on SQL Server the date format is set in the same batch.
        /// </summary>
        public object ExecuteScalar(string query)
        {
            // Hack. This is really ugly hack. And it should not be here.
            if (Connection.DatabaseType == DatabaseTypes.SQLServer)
            {
                string sql = "SET DATEFORMAT mdy;";
                // For example, "SELECT COUNT(*) FROM t" becomes "SET DATEFORMAT mdy; SELECT
                // COUNT(*) FROM t".
                query = sql + " " + query;
            }

            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            // Each call opens and disposes its own connection, so the scalar has been read before
            // disposal.
            using (Connection con = GetConnection)
            {
                if (con.DatabaseConnection.State == ConnectionState.Closed)
                {
                    con.DatabaseConnection.Open();
                }

                EnsureValidQuery(query);

                DbCommand command = GetDbCommand(query, con);

                if (command != null)
                {
                    try
                    {
                        return command.ExecuteScalar();
                    }
                    catch (Exception e)
                    {
                        // The error is logged and swallowed, and control falls through to return
                        // 0. A failed query therefore gives a boxed 0, the same as a real zero
                        // result or a connection that yields no command.
                        Log?.Error("ExecuteNonQuery: " + e.Message + " sql:" + query + " st: " + e.StackTrace);
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Runs on the shared Connection. On SQL Server the date format is sent first as a separate
        /// statement through ExecuteNonQueryUsingSameCon, which also opens the connection if it is
        /// closed. Execution errors are logged and give null, not the 0 that ExecuteScalar returns.
        /// </summary>
        public object ExecuteScalarSameConnection(string query)
        {
            // Hack. This is really ugly hack. And it should not be here.
            if (Connection.DatabaseType == DatabaseTypes.SQLServer)
            {
                string sql = "SET DATEFORMAT mdy;";
                ExecuteNonQueryUsingSameCon(sql);
            }

            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            EnsureValidQuery(query);

            DbCommand command = GetDbCommand(query);

            if (command != null)
            {
                try
                {
                    return command.ExecuteScalar();
                }
                catch (Exception e)
                {
                    Log?.Error("ExecuteNonQuery: " + e.Message + " sql:" + query + " st: " + e.StackTrace);
                }
            }

            return null;
        }

        /// <summary>
        /// Only DBNull, string and int are mapped; long, decimal and other types give an empty
        /// string. Because ExecuteScalar returns 0 on failure, a failed query gives "0".
        /// </summary>
        public string ExecuteScalarAsString(string query)
        {
            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            object result = ExecuteScalar(query);

            if (result is DBNull)
                return string.Empty;

            if (result is string)
                return (string)result;

            if (result is int)
            {
                return ((int)result).ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Same mapping over the shared connection, where a failure gives null and so an empty
        /// string rather than "0".
        /// </summary>
        public string ExecuteScalarAsStringSameConnection(string query)
        {
            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            object result = ExecuteScalarSameConnection(query);

            if (result is DBNull)
                return string.Empty;

            if (result is string)
                return (string)result;

            if (result is int)
            {
                return ((int)result).ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts int, long and uint with unchecked casts; DBNull, decimal and other types give
        /// -1. A failed query gives 0, not -1, because ExecuteScalar returns an int 0 on failure.
        /// </summary>
        public int ExecuteScalarInt(string query)
        {
            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            object res = ExecuteScalar(query);

            if (res is int)
                return (int)res;

            if (res is long)
                return (int)((long)res);

            if (res is uint)
                return (int)((uint)res);

            return -1;
        }

        /// <summary>
        /// Converts through the scalar's string form, so a long 42 gives 42, a decimal "3.5" fails
        /// the parse and gives defaultValue, and a failed query gives 0.
        /// </summary>
        public int ExecuteScalarAsInt(string query, int defaultValue = -1)
        {
            var result = ExecuteScalar(query);
            return IntValueOrDefault(result, defaultValue);
        }

        /// <summary>
        /// Uses a connection opened for this call only. Errors are logged and give 0, so an error
        /// looks the same as zero affected rows. The MySqlCommand cast relies on the MySQL
        /// connection producing MySqlConnector commands.
        /// </summary>
        public int ExecuteNonQuery(string query)
        {
            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            using (Connection con = GetConnection)
            {
                if (con.DatabaseConnection.State == ConnectionState.Closed)
                {
                    con.DatabaseConnection.Open();
                }

                EnsureValidQuery(query);

                DbCommand sql = GetDbCommand(query, con);

                if (sql != null)
                {
                    try
                    {
                        int result = sql.ExecuteNonQuery();

                        if (Connection.DatabaseType == DatabaseTypes.MySQL)
                        {
                            LastInsertMySqlId = (int)((MySqlCommand)sql).LastInsertedId;
                        }

                        return result;
                    }
                    catch (Exception e)
                    {
                        Log?.Error("ExecuteNonQuery: " + e.Message + " sql:" + query + " st: " + e.StackTrace);
                    }
                }

                return 0;
            }
        }

        public void BeginTransaction()
        {
        }

        public void CommitTransaction()
        {
        }

        /// <summary>
        /// Runs on the shared Connection, so it works with _transaction and with session settings
        /// such as the date format. Unlike ExecuteNonQuery(string), it logs and then rethrows.
        /// </summary>
        public int ExecuteNonQueryUsingSameCon(string query)
        {
            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            EnsureValidConnection();
            EnsureValidQuery(query);

            DbCommand sql = GetDbCommand(query);

            if (sql != null)
            {
                try
                {
                    int result = sql.ExecuteNonQuery();

                    if (Connection.DatabaseType == DatabaseTypes.MySQL)
                    {
                        LastInsertMySqlId = (int)((MySqlCommand)sql).LastInsertedId;
                    }

                    return result;
                }
                catch (Exception e)
                {
                    Log?.Error("ExecuteNonQuery: " + e.Message + " sql:" + query + " st: " + e.StackTrace);
                    throw;
                }
            }

            return 0;
        }

        /// <summary>
        /// Nothing is caught here, so errors surface through the returned task. LastInsertMySqlId
        /// is read only after the await has finished.
        /// </summary>
        public async Task<int> ExecuteNonQueryAsync(string query)
        {
            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            EnsureValidConnection();

            EnsureValidQuery(query);

            DbCommand command = GetDbCommand(query);

            if (command != null)
            {
                var result = await command.ExecuteNonQueryAsync();

                if (Connection.DatabaseType == DatabaseTypes.MySQL)
                {
                    LastInsertMySqlId = (int)((MySqlCommand)command).LastInsertedId;
                }

                return result;
            }

            return 0;
        }

        /// <summary>
        /// Runs on the shared Connection with parameters. Execution errors propagate.
        /// </summary>
        public int ExecuteNonQuery(string query, IEnumerable<DatabaseParameter> dbParameters)
        {
            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            EnsureValidConnection();

            EnsureValidQuery(query);

            DbCommand sql = GetDbCommand(query);

            // Parameters go through the command's own provider, so every engine binds them the same way.
            sql.AddParametersWithSizeCheck(dbParameters, Connection.DatabaseType);

            if (sql != null)
            {
                var result = sql.ExecuteNonQuery();

                if (Connection.DatabaseType == DatabaseTypes.MySQL)
                {
                    LastInsertMySqlId = (int)((MySqlCommand)sql).LastInsertedId;
                }

                return result;
            }

            return 0;
        }

        /// <summary>
        /// Null and "" throw; whitespace-only text passes through and is left for the database to
        /// reject.
        /// </summary>
        private void EnsureValidQuery(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException(nameof(query), "Query cannot be empty");
            }
        }

        /// <summary>
        /// Throws InvalidConnectionException when there is no connection object. Only the Closed
        /// state triggers Open; other states are passed through unchanged.
        /// </summary>
        private void EnsureValidConnection()
        {
            if (Connection == null || Connection.DatabaseConnection == null)
            {
                Log?.Error("There is no valid database connection open.");
                throw new InvalidConnectionException("There is no valid database connection open.");
            }

            if (Connection.DatabaseConnection.State == ConnectionState.Closed)
            {
                Connection.DatabaseConnection.Open();
            }
        }

        /// <summary>
        /// Reads column 0 of each row on the shared Connection through ExecuteReader, with its
        /// single retry. A null cell adds 0, and values below -1 are clamped to -1. The reader is
        /// closed in finally even when Read throws.
        /// </summary>
        protected ICollection<int> GetIdListByQuery(string query)
        {
            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;

            DbDataReader reader = ExecuteReader(query);
            var ids = new Collection<int>();

            if (reader != null)
            {
                try
                {
                    while (reader.Read())
                    {
                        ids.Add(GetDbInteger(reader, 0, 0, -1));
                    }
                }
                finally
                {
                    reader.Close();
                }
            }

            return ids;
        }

        /// <summary>
        /// Any non-string value, numbers included, gives an empty string.
        /// </summary>
        public string StringFromObject(object o)
        {
            if (o is DBNull)
                return string.Empty;

            if (o is string)
                return (string)o;

            return string.Empty;
        }

        /// <summary>
        /// Returns null when the connection is not a DbConnection; callers treat a null command as
        /// "nothing run".
        /// </summary>
        public DbCommand GetCommandByConnection(IConnection con, string sql)
        {
            DbCommand command = null;

            // Every provider's connection makes its own command, so no engine needs its own branch.
            if (con.DatabaseConnection is DbConnection dbConnection)
            {
                command = dbConnection.CreateCommand();
                command.CommandText = sql;
                command.CommandTimeout = con.DatabaseType == DatabaseTypes.MySQL ? TIMEOUT_VALUE_MYSQL : TIMEOUT_VALUE;
            }

            return command;
        }

        /// <summary>
        /// Runs on the given connection, or on the shared Connection when none is passed.
        /// </summary>
        private DbCommand GetDbCommand(string query, IConnection connection = null)
        {
            DbCommand sql = null;
            var con = connection ?? Connection;

            sql = GetCommandByConnection(con, query);
            // Enlists the command only when a transaction is held; otherwise the command runs in
            // autocommit mode.
            if (sql != null && _transaction != null)
            {
                sql.Transaction = (DbTransaction)_transaction;
            }

            return sql;
        }

        /// <summary>
        /// An empty string is treated like NULL, so "" with defaultString "n/a" gives "n/a".
        /// GetString is read twice for a non-empty value.
        /// </summary>
        protected string GetDbString(DbDataReader reader, int ordinalIndex, string defaultString = "")
        {
            if (reader.IsDBNull(ordinalIndex) || reader.GetString(ordinalIndex) == string.Empty)
            {
                return defaultString;
            }

            return reader.GetString(ordinalIndex);
        }

        /// <summary>
        /// Same conversion and floor as RepositoryBaseNew.GetDbInteger, e.g. a null cell with
        /// defaults gives 0; a double (what SQLite returns for an AVG) is read here as well.
        /// </summary>
        protected int GetDbInteger(DbDataReader reader, int ordinalIndex, int defaultValue = 0, int minValue = -1)
        {
            int res = defaultValue;
            if (reader.IsDBNull(ordinalIndex) == false)
            {
                if (reader[ordinalIndex] is int)
                    res = reader.GetInt32(ordinalIndex);
                else if (reader[ordinalIndex] is long)
                    res = (int)reader.GetInt64(ordinalIndex);
                else if (reader[ordinalIndex] is short)
                    res = reader.GetInt16(ordinalIndex);
                else if (reader[ordinalIndex] is byte)
                    res = reader.GetByte(ordinalIndex);
                else if (reader[ordinalIndex] is decimal)
                    res = (int)reader.GetDecimal(ordinalIndex);
                else if (reader[ordinalIndex] is double)
                    res = (int)reader.GetDouble(ordinalIndex);
            }

            // Floor clamp: with the defaults, a stored -5 becomes -1. Decimal and double values
            // are truncated first, so 2.7 gives 2. A column of any unlisted type keeps
            // defaultValue.
            return res > minValue ? res : minValue;
        }

        /// <summary>
        /// There is no type conversion here, so a non-int column fails in GetInt32 rather than
        /// being narrowed as GetDbInteger would do.
        /// </summary>
        protected int? GetDbIntegerOrNull(DbDataReader reader, int ordinalIndex)
        {
            if (reader.IsDBNull(ordinalIndex))
            {
                return null;
            }

            return reader.GetInt32(ordinalIndex);
        }

        protected byte GetDbByte(DbDataReader reader, int ordinalIndex, byte defaultValue = 0, byte minValue = 0)
        {
            // A null cell becomes defaultValue, and the result is then raised to at least
            // minValue; for example, defaultValue 0 with minValue 3 gives 3.
            byte res = reader.IsDBNull(ordinalIndex) ? defaultValue : reader.GetByte(ordinalIndex);
            return res > minValue ? res : minValue;
        }

        protected bool GetDbBoolean(DbDataReader reader, int ordinalIndex)
        {
            // NULL reads as false, so a missing value cannot be told apart from a stored false.
            if (reader.IsDBNull(ordinalIndex))
            {
                return false;
            }

            return reader.GetBoolean(ordinalIndex);
        }

        protected DateTime GetDbDateTime(DbDataReader reader, int index)
        {
            // NULL becomes the current local time, so a missing date reads as "now".
            if (reader.IsDBNull(index))
                return DateTime.Now;
            return reader.GetDateTime(index);
        }

        /// <summary>
        /// Reads every row and keeps the first column of the last one. With no rows, defaultValue
        /// is returned; a null or empty cell in the last row gives "" rather than defaultValue,
        /// because GetDbString is called with its own default.
        /// </summary>
        protected string GetSimpleString(string query, string defaultValue = "")
        {
            DbDataReader reader = ExecuteReader(query);
            var value = defaultValue;
            if (reader != null)
            {
                try
                {
                    while (reader.Read())
                    {
                        value = GetDbString(reader, 0);
                    }
                }
                finally
                {
                    reader.Close();
                }
            }

            return value;
        }

        /// <summary>
        /// The last row wins, as in GetSimpleString. A null cell in that row gives 0 rather than
        /// defaultValue, and values below -1 are clamped to -1.
        /// </summary>
        protected int GetSimpleInteger(string query, int defaultValue = 0)
        {
            DbDataReader reader = ExecuteReader(query);
            var value = defaultValue;
            if (reader != null)
            {
                try
                {
                    while (reader.Read())
                    {
                        value = GetDbInteger(reader, 0);
                    }
                }
                finally
                {
                    reader.Close();
                }
            }

            return value;
        }

        /// <summary>
        /// Parses ToString() with int.TryParse, so "12" gives 12, while DBNull (which prints as "")
        /// and "12.0" give defaultValue.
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
        /// Doubles each single quote for SQL literals, so O'Neil becomes 'O''Neil'. Null becomes ''
        /// or an empty string.
        /// </summary>
        protected string QuotedString(string input, bool surroundWithQuotes = true)
        {
            if (input == null)
            {
                return surroundWithQuotes ? "''" : string.Empty;
            }

            return surroundWithQuotes
                ? $"'{input.Replace("'", "''")}'"
                : $"{input.Replace("'", "''")}";
        }
    }
}
