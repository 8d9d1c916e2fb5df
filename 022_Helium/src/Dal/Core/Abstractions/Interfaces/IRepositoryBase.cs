/*
 * Base query layer behind the repositories. Every query method takes SQL text, either alone or
 * with a DatabaseParameter list, and read helpers turn reader columns into typed values with
 * defaults. Reader methods take a connection the caller owns, so the returned DbDataReader, which
 * is disposable, must be disposed before that connection.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;

public interface IRepositoryBase
{
    /// <summary>
    /// Settable, so the last-insert id is held as shared state on the instance.
    /// </summary>
    int LastInsertMySqlId { get; set; }

    IConnectionData ConnectionData { get; }

    IConnection GetConnection();

    string GetSimpleString(string query, string defaultValue = "");

    DbDataReader ExecuteReader(string query, IConnection connection);

    string GetDbString(DbDataReader reader, int ordinalIndex, string defaultString = "");

    /// <summary>
    /// Defaults: 0 for the value and -1 for minValue.
    /// </summary>
    int GetDbInteger(DbDataReader reader, int ordinalIndex, int defaultValue = 0, int minValue = -1);

    int? GetDbIntegerOrNull(DbDataReader reader, int ordinalIndex);
    int GetSimpleInteger(string query, int defaultValue = 0);
    
    /// <summary>
    /// Bytes default to 0 with a minimum of 0.
    /// </summary>
    byte GetDbByte(DbDataReader reader, int ordinalIndex, byte defaultValue = 0, byte minValue = 0);

    ICollection<int> GetIdListByQuery(string query);

    /// <summary>
    /// Overloads differ in collection type: this one takes a List, while ExecuteNonQuery takes an
    /// IEnumerable.
    /// </summary>
    ICollection<int> GetIdListByQuery(string query, List<DatabaseParameter> dbParameters);

    /// <summary>
    /// Returns -1 unless another defaultValue is passed.
    /// </summary>
    int ExecuteScalarAsInt(string query, int defaultValue = -1);

    object ExecuteScalar(string query);

    object ExecuteScalarWithParams(string query, List<DatabaseParameter> dbParameters);

    object ExecuteScalar(string query, IConnection con);

    string ExecuteScalarAsString(string query);

    int ExecuteNonQuery(string query);

    int ExecuteNonQuery(string query, IEnumerable<DatabaseParameter> dbParameters);
    
    /// <summary>
    /// Surrounds the result with quotes unless surroundWithQuotes is false.
    /// </summary>
    string QuotedString(string input, bool surroundWithQuotes = true);

    DateTime GetDbDateTime(DbDataReader reader, int index);

    bool GetDbBoolean(DbDataReader reader, int ordinalIndex);

    Task<ICollection<int>> GetIdListByQueryAsync(string query);

    Task<ICollection<int>> GetIdListByQueryAsync(string query, List<DatabaseParameter> dbParameters);

    Task<DbDataReader> ExecuteReaderAsync(string query, IConnection connection);

    Task<DbDataReader> ExecuteReaderAsync(string query, IConnection connection, List<DatabaseParameter> dbParameters);

    Task<int> ExecuteNonQueryAsync(string query);

    Task<int> ExecuteNonQueryAsync(string query, List<DatabaseParameter> dbParameters);

    DbDataReader ExecuteReaderWithParams(string query, IConnection connection, IEnumerable<DatabaseParameter> dbParameters);
}
