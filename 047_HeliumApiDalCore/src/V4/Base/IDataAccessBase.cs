/*
 * Declares the query helpers that the data-access classes share. One member opens connections.
 * Others run a query and return a reader, a scalar, an id list or nothing, or read one typed
 * column from a reader.
 */
using System.Collections.Generic;
using System.Data.Common;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.Api.Dal.Core.V4.Base
{
    /// <summary>
    /// Connection and query helpers the data-access classes run their SQL through.
    /// </summary>
    public interface IDataAccessBase
    {
        IConnectionData ConnectionData { get; }

        IConnection GetConnection();

        /// <summary>
        /// Callers pass null as defaultValue when they need to detect a missing value, as the
        /// settings setters do.
        /// </summary>
        string GetSimpleString(string query, string defaultValue = "");

        /// <summary>
        /// Callers in this code pass a connection from GetConnection and dispose the reader before
        /// that connection.
        /// </summary>
        DbDataReader ExecuteReader(string query, IConnection connection);

        DbDataReader ExecuteReader(string query, IEnumerable<DatabaseParameter> dbParameters, IConnection connection, bool exactWhereClause = false);

        string GetDbString(DbDataReader reader, int ordinalIndex, string defaultString = "");

        int GetDbInteger(DbDataReader reader, int ordinalIndex, int defaultValue = 0, int minValue = -1);

        int? GetDbIntegerOrNull(DbDataReader reader, int ordinalIndex);

        int GetSimpleInteger(string query, int defaultValue = 0);

        byte GetDbByte(DbDataReader reader, int ordinalIndex, byte defaultValue = 0, byte minValue = 0);

        /// <summary>
        /// dbParameters defaults to null, so an id list can be fetched for a query without
        /// parameters.
        /// </summary>
        ICollection<int> GetIdListByQuery(string query, IEnumerable<DatabaseParameter> dbParameters = null, bool exactWhereClause = false);

        int ExecuteScalarAsInt(string query, int defaultValue = -1);

        int ExecuteScalarAsInt(string query, IEnumerable<DatabaseParameter> dbParameters);

        string ExecuteScalarAsString(string query, IEnumerable<DatabaseParameter> dbParameters);

        void ExecuteNonQuery(string query);

        void ExecuteNonQuery(string query, IEnumerable<DatabaseParameter> dbParameters);

        int ExecuteQueryWithRowIdResult(string query, List<DatabaseParameter> dbParams);
    }
}
