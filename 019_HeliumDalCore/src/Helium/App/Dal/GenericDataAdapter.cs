/*
 * Wraps one of four ADO.NET data adapters, chosen by the connection's database type, so that a
 * DataTable can be written back to the database and the identity of each inserted row reported.
 * Setup must run before Commit. It builds the provider's adapter from a SELECT, has a command
 * builder generate the INSERT, and hooks the adapter's RowUpdated event. Commit then calls Update
 * on that same adapter, and each successful insert raises this class's RowUpdated with the new
 * row's Id.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using Helium.Abstractions.Interfaces;
using WeltaVan;
using MySql.Data.MySqlClient;
using Devart.Data.SQLite;

namespace Helium.App.Dal
{

    /// <summary>
    /// Handler shape for RowUpdated; its args are the Helium.App.Dal class that carries only the
    /// inserted Id.
    /// </summary>
    public delegate void RowUpdatedEventHandler(object sender, RowUpdatedEventArgs e);

    public class GenericDataAdapter
    {
        /// <summary>
        /// Setup sets only the adapter that matches the connection's database type; the other three
        /// stay null.
        /// </summary>
        private SqlCeDataAdapter _sqlCeDataAdapter;
        private SqlDataAdapter _sqlDataAdapter;
        private MySqlDataAdapter _mySqlDataAdapter;
        private SQLiteDataAdapter _sqliteDataAdapter;
        private IConnection _connection;

        public event RowUpdatedEventHandler RowUpdated;

        public GenericDataAdapter(IConnection connection)
        {
            _connection = connection;
        }

        protected virtual void OnRowUpdated(RowUpdatedEventArgs e)
        {
            RowUpdated?.Invoke(this, e);
        }

        /// <summary>
        /// The sql argument must be a SELECT whose columns match the DataTable later passed to
        /// Commit. For a database type outside the switch nothing is built, and Commit then does
        /// nothing either.
        /// </summary>
        public void Setup(string sql)
        {
            switch (_connection.DatabaseType)
            {
                case DatabaseTypes.SqlServerCompact:

                    // The identity query is created once here and reused by the handler below for
                    // every inserted row. @@IDENTITY returns the last identity generated on this
                    // connection, so it has to run right after the insert, on the same connection.
                    var cmd = new SqlCeCommand("SELECT CAST(@@IDENTITY AS INT)", (SqlCeConnection)_connection.DatabaseConnection);

                    _sqlCeDataAdapter = new SqlCeDataAdapter(sql, (SqlCeConnection)_connection.DatabaseConnection);

                    // Because the builder generates the INSERT, the adapter's SELECT decides which
                    // columns are inserted.
                    var builder = new SqlCeCommandBuilder(_sqlCeDataAdapter);

                    _sqlCeDataAdapter.InsertCommand = builder.GetInsertCommand();
                    _sqlCeDataAdapter.RowUpdated += (sender, args) =>
                    {
                        // Only inserts that succeeded are reported; updates, deletes and failed or
                        // skipped rows raise nothing.
                        if (args.Status == UpdateStatus.Continue && args.StatementType == StatementType.Insert)
                        {
                            var e = new RowUpdatedEventArgs();
                            // The SQL casts the value to INT so this unboxing cast matches. If the
                            // table has no identity column, the scalar is DBNull and this cast
                            // throws.
                            e.Id = (int)cmd.ExecuteScalar();
                            OnRowUpdated(e);
                        }
                    };
                    break;
                case DatabaseTypes.SqlServer:

                    var sqlServerCommand = new SqlCommand("SELECT CAST(@@IDENTITY AS INT)", (SqlConnection)_connection.DatabaseConnection);

                    // This timeout, in seconds, applies only to the identity query; the adapter's
                    // own commands keep their defaults.
                    sqlServerCommand.CommandTimeout = 9999;

                    _sqlDataAdapter = new SqlDataAdapter(sql, (SqlConnection)_connection.DatabaseConnection)
                    ;
                    var sqlServerBuilder = new SqlCommandBuilder(_sqlDataAdapter);

                    _sqlDataAdapter.InsertCommand = sqlServerBuilder.GetInsertCommand();
                    _sqlDataAdapter.RowUpdated += (sender, args) =>
                    {
                        if (args.Status == UpdateStatus.Continue && args.StatementType == StatementType.Insert)
                        {
                            var e = new RowUpdatedEventArgs();
                            e.Id = (int)sqlServerCommand.ExecuteScalar();
                            OnRowUpdated(e);
                        }
                    };
                    break;
                case DatabaseTypes.MySql:
                    _mySqlDataAdapter = new MySqlDataAdapter(sql, (MySqlConnection)_connection.DatabaseConnection);

                    var mySqlBuilder = new MySqlCommandBuilder(_mySqlDataAdapter);

                    _mySqlDataAdapter.InsertCommand = mySqlBuilder.GetInsertCommand();
                    // The generated INSERT gets a timeout, in seconds, far above the provider
                    // default.
                    _mySqlDataAdapter.InsertCommand.CommandTimeout = 99999999;

                    _mySqlDataAdapter.RowUpdated += (sender, args) =>
                    {
                        if (args.Status == UpdateStatus.Continue && args.StatementType == StatementType.Insert)
                        {
                            var e = new RowUpdatedEventArgs();
                            // MySQL reports the new key on the insert command itself, so no extra
                            // query runs; the long value is narrowed to int.
                            e.Id = (int)_mySqlDataAdapter.InsertCommand.LastInsertedId;
                            OnRowUpdated(e);
                        }
                    };

                    break;
                case DatabaseTypes.SQLite:
                    _sqliteDataAdapter = new SQLiteDataAdapter(sql, (SQLiteConnection)_connection.DatabaseConnection);

                    var sqlitebuilder = new SQLiteCommandBuilder(_sqliteDataAdapter);

                    _sqliteDataAdapter.InsertCommand = sqlitebuilder.GetInsertCommand();
                    _sqliteDataAdapter.InsertCommand.CommandTimeout = 99999999;

                    _sqliteDataAdapter.RowUpdated += (sender, args) =>
                    {
                        if (args.Status == UpdateStatus.Continue && args.StatementType == StatementType.Insert)
                        {
                            var e = new RowUpdatedEventArgs();
                            // The SQLite provider's insert command also exposes the inserted row
                            // id, which is cast down to int here.
                            e.Id = (int)_sqliteDataAdapter.InsertCommand.InsertID;
                            OnRowUpdated(e);
                        }
                    };
                    break;
            }
        }

        /// <summary>
        /// Writes the table's pending changes through the adapter that Setup built. Calling this
        /// before Setup for the current database type dereferences a null adapter. Insert events
        /// fire during this call, one per inserted row.
        /// </summary>
        public void Commit(DataTable dataTable)
        {
            switch (_connection.DatabaseType)
            {
                case DatabaseTypes.SqlServerCompact:
                    _sqlCeDataAdapter.Update(dataTable);
                    break;
                case DatabaseTypes.SqlServer:
                    _sqlDataAdapter.Update(dataTable);
                    break;
                case DatabaseTypes.MySql:
                    _mySqlDataAdapter.Update(dataTable);
                    break;
                case DatabaseTypes.SQLite:
                    _sqliteDataAdapter.Update(dataTable);
                    break;
            }
        }
    }
}
