/*
 * Wraps one of four provider-specific data adapters so a DataTable can be written back to SQL
 * Server, PostgreSQL, MySQL or SQLite through the same calls. Setup reads the database type from
 * the connection and builds that provider's adapter over the given select text. A command builder
 * then generates an insert or an update command bound to the optional transaction. For inserts,
 * Setup also hooks the provider's row-updated event, reads the new row's identity and re-raises it
 * through this class's RowUpdated event. Commit must follow Setup and pushes the table's changes
 * through whichever adapter Setup created.
 */
using Devart.Data.MySql;
using Devart.Data.SQLite;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Interfaces;
using WeltaVan;
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using IDbConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using SqlDataAdapter = Microsoft.Data.SqlClient.SqlDataAdapter;
using MySqlDataAdapter = Devart.Data.MySql.MySqlDataAdapter;
using SQLiteDataAdapter = Devart.Data.SQLite.SQLiteDataAdapter;
using PostgreSqlDataAdapter = Npgsql.NpgsqlDataAdapter;
using Npgsql;

namespace Helium.Dal.Core
{
    public class GenericDataAdapter
    {
        /// <summary>
        /// Setup assigns only the field that matches the connection's database type, leaving the
        /// other three unset, and Commit selects one by that same type.
        /// </summary>
        SqlDataAdapter _sqlDataAdapter;
        MySqlDataAdapter _mySqlDataAdapter;
        SQLiteDataAdapter _sqliteDataAdapter;
        PostgreSqlDataAdapter _pgDataAdapter;

        IDbConnection _connection;

        /// <summary>
        /// Setup sets this only after its switch, so an unknown database type throws first and
        /// leaves it false, and Commit then refuses to run.
        /// </summary>
        bool _adapterIsSetup;
        /// <summary>
        /// Setup raises this only for successfully inserted rows, carrying the id the database
        /// assigned; updates do not raise it.
        /// </summary>
        public event RowUpdatedEventHandler RowUpdated;

        public GenericDataAdapter(Abstractions.Interfaces.IConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// The identity query has already run by the time this is called, so with no subscribers
        /// the id is read and discarded.
        /// </summary>
        protected virtual void OnRowUpdated(RowUpdatedEventArgs e)
        {
            if (RowUpdated != null)
            {
                RowUpdated(this, e);
            }
        }

        /// <summary>
        /// The sql becomes the adapter's select command, and the command builder derives insert and
        /// update statements from that query's result columns. trans may be null; it is cast to the
        /// provider's transaction type, so a transaction from another provider throws an invalid
        /// cast exception.
        /// </summary>
        public void Setup(string sql, StatementType statementType, IDbTransaction trans = null)
        {
            switch (_connection.DatabaseType)
            {
                case DatabaseTypes.SqlServer:
                    // Built once and executed inside the insert handler after each row; sharing
                    // the connection and transaction keeps it in the insert's session, where
                    // @@IDENTITY returns that row's identity.
                    SqlTransaction sqlTransaction = (SqlTransaction)trans;

                    SqlCommand sqlServerCommand = new SqlCommand("SELECT CAST(@@IDENTITY AS INT)",
                        (SqlConnection)_connection.DatabaseConnection, sqlTransaction);
                    sqlServerCommand.CommandTimeout = 9999;

                    _sqlDataAdapter = new SqlDataAdapter(sql,
                        (SqlConnection)_connection.DatabaseConnection);
                    // With Ignore, columns returned by the database that the DataTable lacks are
                    // dropped instead of being added to the table.
                    _sqlDataAdapter.MissingSchemaAction = MissingSchemaAction.Ignore;
                    // SqlClient rejects commands on a connection with a pending local transaction
                    // unless they are enlisted in it, so the select command must carry it as well.
                    _sqlDataAdapter.SelectCommand.Transaction = sqlTransaction;
                    SqlCommandBuilder sqlCommandBuilder = new SqlCommandBuilder(_sqlDataAdapter);
                    if (statementType == StatementType.Insert)
                    {
                        _sqlDataAdapter.InsertCommand = sqlCommandBuilder.GetInsertCommand();
                        // Commands from the builder do not carry the transaction themselves, so it
                        // is attached explicitly here.
                        _sqlDataAdapter.InsertCommand.Transaction = (SqlTransaction)trans;

                        _sqlDataAdapter.RowUpdated += (object sender, SqlRowUpdatedEventArgs args) =>
                        {
                            // Rows that failed or were skipped have a status other than Continue,
                            // so ids are reported only for inserts that succeeded.
                            if (args.Status == UpdateStatus.Continue &&
                                args.StatementType == StatementType.Insert)
                            {
                                // Example: a row inserted with identity 42 makes ExecuteScalar
                                // return 42, which goes through ScalarToInt, and handlers receive
                                // Id 42.
                                var eventArguments = new RowUpdatedEventArgs()
                                {
                                    Id = GeneralDbHelpers.ScalarToInt(sqlServerCommand.ExecuteScalar())
                                };
                                OnRowUpdated(eventArguments);
                            }
                        };
                    }

                    if (statementType == StatementType.Update)
                    {
                        _sqlDataAdapter.UpdateCommand = sqlCommandBuilder.GetUpdateCommand();
                        _sqlDataAdapter.UpdateCommand.Transaction = (SqlTransaction)trans;
                    }

                    break;
                case DatabaseTypes.PostgreSQL:
                    NpgsqlTransaction postgreSqlTransaction = (NpgsqlTransaction)trans;
                    // LASTVAL returns the most recent value produced by a sequence in this session
                    // and is run right after each inserted row.
                    NpgsqlCommand pgCommand = new NpgsqlCommand("SELECT LASTVAL();",
                        (NpgsqlConnection)_connection.DatabaseConnection, postgreSqlTransaction);
                    pgCommand.CommandTimeout = 9999;

                    _pgDataAdapter = new PostgreSqlDataAdapter(sql,
                        (NpgsqlConnection)_connection.DatabaseConnection);
                    _pgDataAdapter.MissingSchemaAction = MissingSchemaAction.Ignore;
                    _pgDataAdapter.SelectCommand.Transaction = postgreSqlTransaction;
                    NpgsqlCommandBuilder npgCommandBuilder = new NpgsqlCommandBuilder(_pgDataAdapter);
                    if (statementType == StatementType.Insert)
                    {
                        _pgDataAdapter.InsertCommand = npgCommandBuilder.GetInsertCommand();
                        _pgDataAdapter.InsertCommand.Transaction = (NpgsqlTransaction)trans;

                        _pgDataAdapter.RowUpdated += (object sender, NpgsqlRowUpdatedEventArgs args) =>
                        {
                            if (args.Status == UpdateStatus.Continue &&
                                args.StatementType == StatementType.Insert)
                            {
                                var eventArguments = new RowUpdatedEventArgs()
                                {
                                    Id = GeneralDbHelpers.ScalarToInt(pgCommand.ExecuteScalar())
                                };
                                OnRowUpdated(eventArguments);
                            }
                        };
                    }

                    if (statementType == StatementType.Update)
                    {
                        _pgDataAdapter.UpdateCommand = npgCommandBuilder.GetUpdateCommand();
                        _pgDataAdapter.UpdateCommand.Transaction = (NpgsqlTransaction)trans;
                    }
                    break;

                case DatabaseTypes.MySQL:
                    _mySqlDataAdapter = new MySqlDataAdapter(sql, (MySqlConnection)_connection.DatabaseConnection);
                    MySqlCommandBuilder mySqlCommandBuilder = new MySqlCommandBuilder(_mySqlDataAdapter);
                    // Schema prefixes are dropped and identifiers quoted; OverwriteChanges makes
                    // generated update conditions check only the key columns instead of comparing
                    // every original value.
                    mySqlCommandBuilder.UseSchema = false;
                    mySqlCommandBuilder.Quoted = true;
                    mySqlCommandBuilder.ConflictOption = ConflictOption.OverwriteChanges;

                    if (statementType == StatementType.Insert)
                    {
                        var insertCommand = mySqlCommandBuilder.GetInsertCommand();
                        // Every occurrence of the text grouping in the generated insert is wrapped
                        // in backticks before the command is used.
                        insertCommand.CommandText = insertCommand.CommandText.Replace("grouping", "`grouping`");
                        _mySqlDataAdapter.InsertCommand = insertCommand;
                        _mySqlDataAdapter.InsertCommand.CommandTimeout = 99999999;
                        _mySqlDataAdapter.InsertCommand.Transaction = (MySqlTransaction)trans;

                        _mySqlDataAdapter.RowUpdated += (object sender, MySqlRowUpdatedEventArgs args) =>
                        {
                            if (args.Status == UpdateStatus.Continue &&
                                args.StatementType == StatementType.Insert)
                            {
                                // InsertId is read from the insert command that just ran for this
                                // row and cast to int.
                                var eventArguments = new RowUpdatedEventArgs()
                                {
                                    Id = (int)_mySqlDataAdapter.InsertCommand.InsertId
                                };
                                OnRowUpdated(eventArguments);
                            }
                        };
                    }

                    if (statementType == StatementType.Update)
                    {
                        _mySqlDataAdapter.UpdateCommand = mySqlCommandBuilder.GetUpdateCommand();
                        _mySqlDataAdapter.UpdateCommand.Transaction = (MySqlTransaction)trans;
                    }

                    break;

                case DatabaseTypes.SQLite:
                    _sqliteDataAdapter = new SQLiteDataAdapter(sql, (SQLiteConnection)_connection.DatabaseConnection);
                    SQLiteCommandBuilder sqliteCommandBuilder = new SQLiteCommandBuilder(_sqliteDataAdapter);

                    if (statementType == StatementType.Insert)
                    {
                        // The true argument asks the builder to name its parameters after the
                        // columns.
                        _sqliteDataAdapter.InsertCommand = sqliteCommandBuilder.GetInsertCommand(true);
                        _sqliteDataAdapter.InsertCommand.CommandTimeout = 99999999;
                        _sqliteDataAdapter.InsertCommand.Transaction = (SQLiteTransaction)trans;

                        _sqliteDataAdapter.RowUpdated += (object sender, SQLiteRowUpdatedEventArgs args) =>
                        {
                            if (args.Status == UpdateStatus.Continue &&
                                args.StatementType == StatementType.Insert)
                            {
                                var eventArguments = new RowUpdatedEventArgs()
                                {
                                    Id = (int)_sqliteDataAdapter.InsertCommand.InsertID
                                };
                                OnRowUpdated(eventArguments);
                            }
                        };
                    }

                    if (statementType == StatementType.Update)
                    {
                        // For updates, the select command is swapped for a fresh one on the same
                        // text and connection before the update command is generated.
                        _sqliteDataAdapter.SelectCommand = new SQLiteCommand(sql,
                            (SQLiteConnection)_connection.DatabaseConnection);
                        _sqliteDataAdapter.UpdateCommand = sqliteCommandBuilder.GetUpdateCommand(true);
                        _sqliteDataAdapter.UpdateCommand.Transaction = (SQLiteTransaction)trans;
                    }

                    break;

                default:
                    // Thrown before the setup flag is set, so Commit stays blocked.
                    throw new Exception("Unknown database type.");
            }

            _adapterIsSetup = true;
        }

        /// <summary>
        /// Sends the table's pending row changes through the adapter built by the most recent
        /// Setup; for inserts, RowUpdated fires during this call, once per row.
        /// </summary>
        public void Commit(DataTable dataTable)
        {
            if (!_adapterIsSetup)
            {
                throw new Exception("Database adapter is not setup. You need to call the method Setup before calling Commit.");
            }
            // No default branch is needed, because any other database type already made Setup
            // throw and the flag check above stops it.
            switch (_connection.DatabaseType)
            {
                case DatabaseTypes.SqlServer:
                    _sqlDataAdapter.Update(dataTable);
                    break;
                case DatabaseTypes.MySQL:
                    _mySqlDataAdapter.Update(dataTable);
                    break;
                case DatabaseTypes.SQLite:
                    _sqliteDataAdapter.Update(dataTable);
                    break;
                case DatabaseTypes.PostgreSQL:
                    _pgDataAdapter.Update(dataTable);
                    break;
            }
        }
    }
}
