using System;
using System.Data.Common;
using System.Collections.Generic;

using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces.Dal
{
    /// <summary>
    /// Common database helpers shared by all repositories.
    /// </summary>
    public interface IRepositoryBase
    {
        /// <summary>
        /// Id of the last row inserted on a MySql connection.
        /// </summary>
        int LastInsertMySqlId { get; set; }

        IConnectionData ConnectionData { get; }

        /// <summary>
        /// Connection built from ConnectionData.
        /// </summary>
        IConnection GetConnection();

        /// <summary>
        /// defaultValue is returned when the query yields nothing.
        /// </summary>
        string GetSimpleString(string query, string defaultValue = "");

        // manually dispose the connection
        DbDataReader ExecuteReader(string query, IConnection connection);

        // Retrieve a string from a DbReader. Managed for retrieving a null
        string GetDbString(DbDataReader reader, int ordinalIndex, string defaultString = "");

        // Retrieve an int from a DbReader. 0 before, but zero might not actually be the defaultValue
        // Pass as -1 to allow validation of zero against nulls
        int GetDbInteger(DbDataReader reader, int ordinalIndex, int defaultValue = 0, int minValue = -1);

        /// <summary>
        /// Returns null for a database null instead of a default.
        /// </summary>
        int? GetDbIntegerOrNull(DbDataReader reader, int ordinalIndex);
        int GetSimpleInteger(string query, int defaultValue = 0);

        // Retrieve a byte from a DbReader. 0 before
        byte GetDbByte(DbDataReader reader, int ordinalIndex, byte defaultValue = 0, byte minValue = 0);

        ICollection<int> GetIdListByQuery(String query);
        /// <summary>
        /// Returns defaultValue, -1 unless given, when there is no usable result.
        /// </summary>
        int ExecuteScalarAsInt(string query, int defaultValue = -1);
        object ExecuteScalar(string query);
        object ExecuteScalar(string query, IConnection con);
        string ExecuteScalarAsString(string query);

        int ExecuteNonQuery(string query);
        /// <summary>
        /// Parameterised form; values go in as parameters rather than inline text.
        /// </summary>
        int ExecuteNonQuery(string query, IEnumerable<DatabaseParameter> dbParameters);

        // Everything going to the database needs to be inserted inside two '
        string QuotedString(string input, bool surroundWithQuotes = true);
    }
}
