/*
 * Runs SQL statements for the repositories on three kinds of connection: the shared Connection
 * given to the constructor (with the current _transaction), one taken from GetConnection and
 * disposed when the call ends, or one the caller passes in and keeps open. Every path goes through
 * CreateCommand, which records the statement in ExtendedLogging, opens a closed connection, sets
 * the timeout and transaction and binds the parameters for the engine TypeOf reports. Most
 * non-query calls then update LastInsertMySqlId from MySQL commands, scalar calls convert their
 * result through ConvertScalar, and the static GetDb helpers read single cells with fixed
 * defaults. Readers handed back to the caller depend on their connection staying open until they
 * have been read.
 */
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
    /// <summary>
    /// The members the current repositories (049 App/Dal, 047, 045) call: async and parameterised
    /// execution on the shared, a new or a given connection, and the static reader helpers.
    /// </summary>
    public partial class RepositoryBase : IDisposable
    {
        /// <summary>
        /// Releases the shared Connection; callers hold repositories in using blocks.
        /// </summary>
        public virtual void Dispose()
        {
            Connection?.Dispose();
        }

        /// <summary>
        /// Only stores its collaborators; Connection is the shared connection that ExecNonQuery,
        /// ExecNonQueryAsync and ExecuteNonQueryAsync use and that Dispose releases. Log and
        /// ExtendedLogging are only used behind null checks here, so either may be null.
        /// </summary>
        public RepositoryBase(IConnection connection, IImLog log, IExtendedLogging extendedLogging,
            IConnectionProps connectionProps, IFromGenerator fromGenerator)
        {
            this.Connection = connection;
            Log = log;
            ExtendedLogging = extendedLogging;
            ConnectionProps = connectionProps;
            FromGenerator = fromGenerator;
        }

        public IConnectionProps ConnectionProps { get; set; }
        public IFromGenerator FromGenerator { get; set; }

        /// <summary>
        /// While set, failing statements are not written to the log.
        /// </summary>
        public bool DeactivateLog { get; set; }

        /// <summary>
        /// Reads through to Connection on every access, so it needs a non-null Connection.
        /// </summary>
        public DatabaseTypes DatabaseType => Connection.DatabaseType;

        /// <summary>
        /// PostgreSQL's LIKE is case-sensitive, so it gets ILIKE; every other engine gets LIKE.
        /// </summary>
        public string LikeCommand => Connection.DatabaseType == DatabaseTypes.PostgreSQL ? "ILIKE" : "LIKE";

        private DbCommand CreateCommand(string query, IDbConnection con, DatabaseTypes type,
            IEnumerable<DatabaseParameter> dbParameters, IDbTransaction transaction, bool useSizeCheck = false)
        {
            // Set before EnsureValidQuery runs, so the statement is recorded even when validation
            // throws.
            if (ExtendedLogging != null) ExtendedLogging.ActiveSql = query;
            EnsureValidQuery(query);

            // The connection must be open before the command can run; a connection already open,
            // or in any other state, is left as it is.
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }

            var command = ((DbConnection)con).CreateCommand();
            command.CommandText = query;
            // The timeout is chosen from the type argument, while the parameters below are bound
            // for the engine TypeOf reports.
            command.CommandTimeout = type == DatabaseTypes.MySQL ? TIMEOUT_VALUE_MYSQL : TIMEOUT_VALUE;
            if (transaction != null)
            {
                // The cast requires a DbTransaction; any other IDbTransaction throws
                // InvalidCastException.
                command.Transaction = (DbTransaction)transaction;
            }

            // The engine is read from the connection object, so a caller passing an unknown type
            // still gets its parameters bound.
            var engine = TypeOf(con, type);
            if (useSizeCheck)
                command.AddParametersWithSizeCheck(dbParameters, engine);
            else
                command.AddParameters(dbParameters, engine);
            return command;
        }

        /// <summary>
        /// The provider class of con decides the engine, and type is only the fallback for other
        /// classes; for example an NpgsqlConnection passed with DatabaseTypes.MySQL gives
        /// PostgreSQL.
        /// </summary>
        private static DatabaseTypes TypeOf(IDbConnection con, DatabaseTypes type)
        {
            switch (con)
            {
                case Microsoft.Data.Sqlite.SqliteConnection: return DatabaseTypes.SQLite;
                case MySqlConnection: return DatabaseTypes.MySQL;
                case Npgsql.NpgsqlConnection: return DatabaseTypes.PostgreSQL;
                case Microsoft.Data.SqlClient.SqlConnection: return DatabaseTypes.SQLServer;
                default: return type;
            }
        }

        /// <summary>
        /// Only MySqlConnector commands report an inserted id, so after statements on other engines
        /// LastInsertMySqlId keeps its previous value. The provider's long value is cast to int.
        /// </summary>
        private void SetLastInsertId(DbCommand command)
        {
            if (command is MySqlCommand mySqlCommand)
            {
                LastInsertMySqlId = (int)mySqlCommand.LastInsertedId;
            }
        }

        /// <summary>
        /// Skipped while DeactivateLog is set or when Log is null; the entry joins the method name,
        /// the exception message and the statement.
        /// </summary>
        private void LogFailure(string method, string query, Exception e)
        {
            if (!DeactivateLog)
            {
                Log?.Error(method + ": " + e.Message + " sql:" + query, e);
            }
        }

        /// <summary>
        /// The returned reader needs con open until the caller has read and disposed it;
        /// GetIdListByQuery shows the usual pattern.
        /// </summary>
        public DbDataReader ExecuteReader(string query, IConnection con, IEnumerable<DatabaseParameter> dbParameters)
        {
            var command = CreateCommand(query, con.DatabaseConnection, con.DatabaseType, dbParameters, null);
            return command.ExecuteReader();
        }

        /// <summary>
        /// Runs on the given provider connection, which is opened if closed.
        /// </summary>
        public DbDataReader ExecuteReaderUsingParams(string query, IDbConnection con, IEnumerable<DatabaseParameter> dbParameters, DatabaseTypes type)
        {
            var command = CreateCommand(query, con, type, dbParameters, null);
            return command.ExecuteReader();
        }

        /// <summary>
        /// A command with its parameters bound, for callers that run it repeatedly with new values
        /// (ParameterHelper.UpdateCommandParameters).
        /// </summary>
        public Task<DbCommand> GetDbCommandAsync(string query, IConnection con, IEnumerable<DatabaseParameter> dbParameters, IDbTransaction transaction)
        {
            // Completes synchronously; the caller disposes the returned command, and the
            // transaction stays attached so every later execution runs inside it.
            return Task.FromResult(CreateCommand(query, con.DatabaseConnection, con.DatabaseType, dbParameters, transaction));
        }

        public async Task<DbDataReader> ExecuteReaderAsync(string query, IConnection con,
            IEnumerable<DatabaseParameter> dbParameters = null, IDbTransaction transaction = null)
        {
            var command = CreateCommand(query, con.DatabaseConnection, con.DatabaseType, dbParameters, transaction);
            // Unlike ExecuteReader this overload takes a transaction, so the read runs inside it
            // and sees rows that transaction has written.
            return await command.ExecuteReaderAsync();
        }

        /// <summary>
        /// Runs on the shared Connection.
        /// </summary>
        public int ExecNonQuery(string query, IEnumerable<DatabaseParameter> dbParameters = null)
        {
            // EnsureValidConnection runs before Connection is dereferenced; the shared
            // _transaction, when set, is attached so the statement joins it.
            EnsureValidConnection();
            using var command = CreateCommand(query, Connection.DatabaseConnection, Connection.DatabaseType, dbParameters, _transaction);
            var result = command.ExecuteNonQuery();
            // Read after execution, when the provider has filled LastInsertedId.
            SetLastInsertId(command);
            return result;
        }

        public async Task<int> ExecNonQueryAsync(string query, IEnumerable<DatabaseParameter> dbParameters = null)
        {
            EnsureValidConnection();
            await using var command = CreateCommand(query, Connection.DatabaseConnection, Connection.DatabaseType, dbParameters, _transaction);
            var result = await command.ExecuteNonQueryAsync();
            SetLastInsertId(command);
            return result;
        }

        /// <summary>
        /// The shared Connection with a command timeout in seconds.
        /// </summary>
        public async Task<int> ExecuteNonQueryAsync(string query, int commandTimeout)
        {
            EnsureValidConnection();
            await using var command = CreateCommand(query, Connection.DatabaseConnection, Connection.DatabaseType, null, _transaction);
            // Replaces the timeout CreateCommand chose; this overload binds no parameters and
            // leaves LastInsertMySqlId unchanged.
            command.CommandTimeout = commandTimeout;
            return await command.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Opens a new connection for this one statement and closes it again.
        /// </summary>
        public int ExecNonQueryUsingNewConnection(string query, IEnumerable<DatabaseParameter> dbParameters = null)
        {
            // The using declarations unwind in reverse order, so the command is disposed before
            // the connection.
            using var con = GetConnection;
            using var command = CreateCommand(query, con.DatabaseConnection, con.DatabaseType, dbParameters, null);
            var result = command.ExecuteNonQuery();
            SetLastInsertId(command);
            return result;
        }

        /// <summary>
        /// With logErrors false a failing statement is swallowed without a log entry and gives 0.
        /// </summary>
        public int ExecNonQueryUsingNewConnection(string query, bool logErrors)
        {
            try
            {
                return ExecNonQueryUsingNewConnection(query);
            }
            catch (Exception e)
            {
                // With logErrors true the failure is logged (unless DeactivateLog is set) and
                // rethrown unchanged; otherwise any exception, including one from opening the
                // connection in CreateCommand, becomes 0.
                if (logErrors)
                {
                    LogFailure("ExecNonQueryUsingNewConnection", query, e);
                    throw;
                }
                return 0;
            }
        }

        public async Task<int> ExecNonQueryUsingNewConnectionAsync(string query, IEnumerable<DatabaseParameter> dbParameters = null)
        {
            await using var con = GetConnection;
            await using var command = CreateCommand(query, con.DatabaseConnection, con.DatabaseType, dbParameters, null);
            var result = await command.ExecuteNonQueryAsync();
            SetLastInsertId(command);
            return result;
        }

        /// <summary>
        /// Runs on the given connection, which stays open. With logErrors a failure is logged before
        /// it is rethrown.
        /// </summary>
        public int ExecuteNonQueryUsingSpecificCon(string query, IDbConnection con, DatabaseTypes type, bool logErrors = true)
        {
            try
            {
                // No parameters are bound and no transaction is attached, so the statement text
                // has to be complete on its own.
                using var command = CreateCommand(query, con, type, null, null);
                var result = command.ExecuteNonQuery();
                SetLastInsertId(command);
                return result;
            }
            catch (Exception e)
            {
                if (logErrors) LogFailure("ExecuteNonQueryUsingSpecificCon", query, e);
                throw;
            }
        }

        /// <summary>
        /// useSizeCheck binds the parameters with their sizes (ParameterHelper.AddParametersWithSizeCheck).
        /// </summary>
        public int ExecuteNonQueryUsingSpecificCon(string query, IDbConnection con, IEnumerable<DatabaseParameter> dbParameters,
            IDbTransaction transaction, bool useSizeCheck = false)
        {
            // The type argument comes from the shared Connection, or Undefined when there is none;
            // TypeOf still resolves the four known provider classes, so the fallback only matters
            // for binding with other connection classes, and the MySQL timeout is applied only
            // when the shared Connection is MySQL.
            using var command = CreateCommand(query, con, Connection?.DatabaseType ?? DatabaseTypes.Undefined, dbParameters, transaction, useSizeCheck);
            var result = command.ExecuteNonQuery();
            SetLastInsertId(command);
            return result;
        }

        public int ExecuteNonQueryUsingSpecificCon(string query, IConnection con, IEnumerable<DatabaseParameter> dbParameters,
            IDbTransaction transaction, bool useSizeCheck = false)
        {
            // Both the engine and the provider connection come from con, so this overload does not
            // touch the shared Connection.
            using var command = CreateCommand(query, con.DatabaseConnection, con.DatabaseType, dbParameters, transaction, useSizeCheck);
            var result = command.ExecuteNonQuery();
            SetLastInsertId(command);
            return result;
        }

        public async Task<int> ExecuteNonQueryUsingSpecificConAsync(string query, IConnection con,
            IEnumerable<DatabaseParameter> dbParameters = null, IDbTransaction transaction = null, bool useSizeCheck = false)
        {
            await using var command = CreateCommand(query, con.DatabaseConnection, con.DatabaseType, dbParameters, transaction, useSizeCheck);
            var result = await command.ExecuteNonQueryAsync();
            SetLastInsertId(command);
            return result;
        }

        /// <summary>
        /// Runs on a new connection. DBNull and a missing row give default(T); other values are
        /// converted to T.
        /// </summary>
        public T ExecuteScalar<T>(string query, IEnumerable<DatabaseParameter> dbParameters = null)
        {
            using var con = GetConnection;
            // Delegates to the connection overload with no transaction; the connection is disposed
            // after the scalar has been converted.
            return ExecuteScalar<T>(query, con.DatabaseConnection, con.DatabaseType, null, dbParameters);
        }

        public T ExecuteScalar<T>(string query, IDbConnection con, DatabaseTypes type, IDbTransaction transaction = null,
            IEnumerable<DatabaseParameter> dbParameters = null)
        {
            using var command = CreateCommand(query, con, type, dbParameters, transaction);
            // ExecuteScalar returns the first column of the first row, or null when there is no
            // row; ConvertScalar maps both null and DBNull to default(T).
            return ConvertScalar<T>(command.ExecuteScalar());
        }

        public async Task<T> ExecuteScalarAsync<T>(string query, IEnumerable<DatabaseParameter> dbParameters = null, IDbTransaction transaction = null)
        {
            await using var con = GetConnection;
            return await ExecuteScalarAsync<T>(query, con.DatabaseConnection, con.DatabaseType, transaction, dbParameters);
        }

        /// <summary>
        /// A commandTimeout of 0 keeps the default timeout.
        /// </summary>
        public async Task<T> ExecuteScalarAsync<T>(string query, IDbConnection con, DatabaseTypes type, IDbTransaction transaction,
            IEnumerable<DatabaseParameter> dbParameters, int commandTimeout = 0)
        {
            await using var command = CreateCommand(query, con, type, dbParameters, transaction);
            // Set after CreateCommand so it replaces the engine default; negative values keep that
            // default as well.
            if (commandTimeout > 0) command.CommandTimeout = commandTimeout;
            return ConvertScalar<T>(await command.ExecuteScalarAsync());
        }

        /// <summary>
        /// Null and DBNull give default(T) (0 for int, null for int?), a value already of type T is
        /// returned as is, and anything else goes through Convert.ChangeType. For example a long 7
        /// with T int is not an int, so ChangeType turns it into 7; values that are not
        /// IConvertible or do not fit T throw.
        /// </summary>
        private static T ConvertScalar<T>(object value)
        {
            if (value == null || value is DBNull)
            {
                return default;
            }

            if (value is T typed)
            {
                return typed;
            }

            // For int? the conversion target is the underlying int, since ChangeType cannot
            // produce a Nullable type; the boxed int then unboxes into int?.
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs on a connection from GetConnection with no transaction; turning the scalar into an
        /// int is left to IntValueOrDefault with defaultValue.
        /// </summary>
        public int ExecuteScalarAsInt(string query, IEnumerable<DatabaseParameter> dbParameters, int defaultValue = -1)
        {
            using var con = GetConnection;
            using var command = CreateCommand(query, con.DatabaseConnection, con.DatabaseType, dbParameters, null);
            return IntValueOrDefault(command.ExecuteScalar(), defaultValue);
        }

        public async Task<int> ExecuteScalarAsIntAsync(string query, IEnumerable<DatabaseParameter> dbParameters = null, int defaultValue = -1)
        {
            await using var con = GetConnection;
            await using var command = CreateCommand(query, con.DatabaseConnection, con.DatabaseType, dbParameters, null);
            return IntValueOrDefault(await command.ExecuteScalarAsync(), defaultValue);
        }

        /// <summary>
        /// DBNull and no row give an empty string; numbers are turned into text.
        /// </summary>
        public string ExecuteScalarAsString(string query, IEnumerable<DatabaseParameter> dbParameters)
        {
            // With T object, ConvertScalar hands the value back unchanged except that DBNull
            // becomes null, which gives the empty string below; a decimal 2.5 becomes "2.5"
            // whatever the current culture.
            var result = ExecuteScalar<object>(query, dbParameters);
            return result == null ? string.Empty : Convert.ToString(result, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Each row's first column goes through GetDbInteger, so a null id becomes 0, anything
        /// below -1 becomes -1 and a non-integer column gives 0; duplicates and row order are kept.
        /// </summary>
        public ICollection<int> GetIdListByQuery(string query, IEnumerable<DatabaseParameter> dbParameters)
        {
            var ids = new Collection<int>();
            using var con = GetConnection;
            // The reader is declared after the connection, so it is disposed first.
            using var reader = ExecuteReader(query, con, dbParameters);
            while (reader.Read())
            {
                ids.Add(GetDbInteger(reader, 0, 0, -1));
            }

            return ids;
        }

        public async Task<ICollection<int>> GetIdListByQueryAsync(string query, IEnumerable<DatabaseParameter> dbParameters = null)
        {
            var ids = new Collection<int>();
            await using var con = GetConnection;
            await using var reader = await ExecuteReaderAsync(query, con, dbParameters);
            while (await reader.ReadAsync())
            {
                ids.Add(GetDbInteger(reader, 0, 0, -1));
            }

            return ids;
        }

        /// <summary>
        /// Duplicate ids collapse into one entry; the list is read in full on its own connection
        /// first.
        /// </summary>
        public HashSet<int> GetIdListByQueryAsHashSet(string query, IEnumerable<DatabaseParameter> dbParameters = null)
        {
            return new HashSet<int>(GetIdListByQuery(query, dbParameters));
        }

        /// <summary>
        /// Null and empty give defaultString.
        /// </summary>
        public static string GetDbString(IDataRecord reader, int ordinalIndex, string defaultString = "")
        {
            if (reader.IsDBNull(ordinalIndex))
            {
                return defaultString;
            }

            // Non-string values become text with the invariant culture, so a double 1.5 gives
            // "1.5".
            var value = Convert.ToString(reader.GetValue(ordinalIndex), System.Globalization.CultureInfo.InvariantCulture);
            return value == string.Empty ? defaultString : value;
        }

        /// <summary>
        /// Any integer or decimal column is narrowed to int; the result is floored at minValue.
        /// </summary>
        public static int GetDbInteger(IDataRecord reader, int ordinalIndex, int defaultValue = 0, int minValue = -1)
        {
            // Starts at defaultValue, which is also what floats, doubles, strings and other
            // non-integer types give.
            int res = defaultValue;
            if (!reader.IsDBNull(ordinalIndex))
            {
                var value = reader.GetValue(ordinalIndex);
                // Convert.ToInt32 throws OverflowException for values outside int and rounds
                // decimals to the nearest even integer, so a decimal 2.5 becomes 2.
                if (value is int || value is long || value is short || value is byte || value is decimal || value is uint || value is ulong || value is ushort || value is sbyte)
                    res = Convert.ToInt32(value);
            }

            // The floor also applies to defaultValue: a null cell read with defaultValue -5 and
            // minValue -1 gives -1, as does a cell holding -3.
            return res > minValue ? res : minValue;
        }
    }
}
