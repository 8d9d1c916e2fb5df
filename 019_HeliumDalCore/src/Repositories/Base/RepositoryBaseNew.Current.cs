/*
 * Runs parameterised statements and reads for RepositoryBaseNew, each on a connection from
 * GetConnection or one the caller gives. Every command is built by the private GetDbCommand, which
 * validates the query, creates the command on the connection and binds the parameters with their
 * sizes for that connection's engine; the public methods then execute it and dispose what they
 * opened themselves, and ExecuteNonQueryAsync also records the MySQL insert id.
 */
using Helium.Abstractions.Types;
using Helium.Dal.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Threading.Tasks;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.Dal.Core.Repositories.Base
{
    /// <summary>
    /// The members of the current IRepositoryBase (Helium.Dal.Core.Abstractions.Interfaces) that the
    /// older interface lacks: parameterised and async execution, each on its own or the given
    /// connection.
    /// </summary>
    public sealed partial class RepositoryBaseNew
    {
        /// <summary>
        /// A null cell gives false.
        /// </summary>
        public bool GetDbBoolean(DbDataReader reader, int ordinalIndex)
        {
            // Convert.ToBoolean turns any non-zero number into true, so a tinyint 1 gives true and
            // 0 gives false.
            if (reader.IsDBNull(ordinalIndex))
            {
                return false;
            }

            return Convert.ToBoolean(reader.GetValue(ordinalIndex));
        }

        /// <summary>
        /// A null cell gives DateTime.Now, as in RepositoryBase.
        /// </summary>
        public DateTime GetDbDateTime(DbDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return DateTime.Now;
            return reader.GetDateTime(index);
        }

        private DbCommand GetDbCommand(string query, IConnection connection, IEnumerable<DatabaseParameter> dbParameters)
        {
            // Validation runs before the two-argument GetDbCommand creates the command, and the
            // parameters are bound for the engine of the same connection the command runs on.
            EnsureValidQuery(query);
            var command = GetDbCommand(query, connection);
            command.AddParametersWithSizeCheck(dbParameters, connection.DatabaseType);
            return command;
        }

        public ICollection<int> GetIdListByQuery(string query, List<DatabaseParameter> dbParameters)
        {
            // The reader is disposed before the connection; each row's first column goes through
            // GetDbInteger, so a null gives 0 and values below -1 give -1.
            using (var connection = GetConnection())
            using (var reader = ExecuteReaderWithParams(query, connection, dbParameters))
            {
                var collection = new Collection<int>();
                while (reader.Read())
                {
                    collection.Add(GetDbInteger(reader, 0, 0, -1));
                }

                return collection;
            }
        }

        public object ExecuteScalarWithParams(string query, List<DatabaseParameter> dbParameters)
        {
            using (var connection = GetConnection())
            using (var command = GetDbCommand(query, connection, dbParameters))
            {
                // Returns the provider's raw value: null when there is no row and DBNull for a
                // null cell, with no conversion.
                return command.ExecuteScalar();
            }
        }

        public DbDataReader ExecuteReaderWithParams(string query, IConnection connection, IEnumerable<DatabaseParameter> dbParameters)
        {
            // The reader reads over connection, so the caller keeps that connection open until the
            // reader is disposed.
            return GetDbCommand(query, connection, dbParameters).ExecuteReader();
        }

        public Task<ICollection<int>> GetIdListByQueryAsync(string query)
        {
            return GetIdListByQueryAsync(query, null);
        }

        public async Task<ICollection<int>> GetIdListByQueryAsync(string query, List<DatabaseParameter> dbParameters)
        {
            // Both the connection and the reader are released with await using, the reader first.
            await using (var connection = (Connection)GetConnection())
            await using (var reader = await ExecuteReaderAsync(query, connection, dbParameters))
            {
                var collection = new Collection<int>();
                while (await reader.ReadAsync())
                {
                    collection.Add(GetDbInteger(reader, 0, 0, -1));
                }

                return collection;
            }
        }

        public Task<DbDataReader> ExecuteReaderAsync(string query, IConnection connection)
        {
            return ExecuteReaderAsync(query, connection, null);
        }

        public Task<DbDataReader> ExecuteReaderAsync(string query, IConnection connection, List<DatabaseParameter> dbParameters)
        {
            return GetDbCommand(query, connection, dbParameters).ExecuteReaderAsync();
        }

        public Task<int> ExecuteNonQueryAsync(string query)
        {
            return ExecuteNonQueryAsync(query, null);
        }

        public async Task<int> ExecuteNonQueryAsync(string query, List<DatabaseParameter> dbParameters)
        {
            // Runs on its own connection with no transaction, so the statement cannot join a
            // caller's transaction.
            await using (var connection = (Connection)GetConnection())
            await using (var command = GetDbCommand(query, connection, dbParameters))
            {
                var result = await command.ExecuteNonQueryAsync();
                // Only MySqlConnector commands carry LastInsertedId; on other engines
                // LastInsertMySqlId keeps its previous value.
                if (command is MySqlConnector.MySqlCommand mySqlCommand)
                {
                    LastInsertMySqlId = (int)mySqlCommand.LastInsertedId;
                }

                return result;
            }
        }
    }
}
