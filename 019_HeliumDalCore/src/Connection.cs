/*
 * Wraps one ADO.NET connection for whichever engine the settings name (SQL Server Compact, SQLite,
 * SQL Server, MySQL or PostgreSQL), building its connection string from IConnectionData plus, when
 * supplied, the pooling and timeout values in IConnectionProps. Both constructors and Reconnect go
 * through createConnection, which stores the settings, builds the string and the provider
 * connection object, and records the string in ActiveConnectionString. The connection object
 * starts closed; ConnectToDatabase or the connect flag opens it, and Dispose or DisposeAsync close
 * it. ClearConnectionPool is static and reaches past this instance to the pooled connections of
 * four providers.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using MySqlConnector;
using Npgsql;

using Helium.Abstractions.Types;
using Helium.Abstractions.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.Dal.Core
{
    /// <summary>
    /// Container class for connection value objects, with actual database connection and connection methods
    /// </summary>
    public class Connection : Helium.Dal.Core.Abstractions.Interfaces.IConnection, Helium.Abstractions.Interfaces.IConnection, IAsyncDisposable
    {
        /// <summary>
        /// Composite-format templates filled by createConnection with string.Format; the numbered
        /// slots must match the argument order passed there, e.g. {4} is the port in the MySQL
        /// form.
        /// </summary>
        private const string CONNECTION_STRING_MYSQL = "SERVER={0};DATABASE={1};USER ID={2};PASSWORD={3};PORT={4};charset=utf8;";
        /// <summary>
        /// MySQL form with no DATABASE entry, chosen when the settings carry no database name; here
        /// {3} is the port.
        /// </summary>
        private const string CONNECTION_STRING_MYSQL_CREATE = "SERVER={0};USER ID={1};PASSWORD={2};PORT={3};charset=utf8;";
        private const string CONNECTION_STRING_SQLSERVER_CE = "Data Source={0};Persist Security Info=False;Max Database Size=2048;Max Buffer Size=4096";
        /// <summary>
        /// Integrated security, picked when Username is null or empty; the SQL_AUTH form below adds
        /// the user and password inside double quotes.
        /// </summary>
        private const string CONNECTION_STRING_SQLSERVER = "Data Source={0};Initial Catalog={1};Integrated Security=True;Connection Timeout=10;TrustServerCertificate=True";
        private const string CONNECTION_STRING_SQLSERVER_SQL_AUTH = "Data Source={0};Initial Catalog={1};User ID=\"{2}\";Password=\"{3}\";Connection Timeout=10;TrustServerCertificate=True";

        /// <summary>
        /// Not readonly because createConnection replaces it on every build, including Reconnect.
        /// </summary>
        private IConnectionData _connectionData;
        /// <summary>
        /// Null when the one-argument constructor is used; createConnection then leaves pooling,
        /// pool sizes and timeouts at provider defaults.
        /// </summary>
        private readonly IConnectionProps _connectionProps;
        private readonly IImLog _log;
        
        /// <summary>
        /// Copied from the settings only at construction; Reconnect does not refresh it.
        /// </summary>
        public int UserId { get; set; }
        
        public Connection(IConnectionData connectionData)
        {
            DatabaseType = connectionData.DatabaseType;
            UserId = connectionData.UserId;
            
            createConnection(connectionData);
        }

        /// <summary>
        /// With connect the connection is opened right away; otherwise callers open it, e.g. with
        /// ConnectToDatabase.
        /// </summary>
        public Connection(IConnectionData connectionData, IConnectionProps connectionProps, IImLog log = null, bool connect = false)
        {
            // Props must be stored before createConnection runs, since it reads them while
            // building the string.
            _connectionProps = connectionProps;
            _log = log;
            DatabaseType = connectionData.DatabaseType;
            UserId = connectionData.UserId;

            createConnection(connectionData);

            if (connect)
            {
                ConnectToDatabase();
            }
        }

        public IConnectionData ConnectionData => _connectionData;

        /// <summary>
        /// For callers of the older IConnection; the settings object (e.g. Helium.Models.ConnectionData)
        /// implements both IConnectionData interfaces.
        /// </summary>
        Helium.Abstractions.Interfaces.IConnectionData Helium.Abstractions.Interfaces.IConnection.ConnectionData =>
            _connectionData as Helium.Abstractions.Interfaces.IConnectionData;

        /// <summary>
        /// The server database name; for SQLite the database file.
        /// </summary>
        public string DatabaseName => DatabaseType == DatabaseTypes.SQLite ? _connectionData.Filename : _connectionData.Database;

        /// <summary>
        /// The exact string the current DatabaseConnection was built with, including user name and
        /// password where the template has them; empty when the type matched no case.
        /// </summary>
        public string ActiveConnectionString { get; private set; }

        /// <summary>
        /// Opens the connection unless it is open already.
        /// </summary>
        public void ConnectToDatabase()
        {
            // Repeated calls are harmless; a connection in any state other than Open is opened.
            if (DatabaseConnection.State != ConnectionState.Open)
            {
                DatabaseConnection.Open();
            }
        }

        /// <summary>
        /// Empties the connection pools of every engine, so the next open gets a fresh connection.
        /// </summary>
        public static void ClearConnectionPool()
        {
            // Process-wide: it empties the pools of these four providers for every Connection
            // instance, not only this one.
            SqliteConnection.ClearAllPools();
            MySqlConnection.ClearAllPools();
            NpgsqlConnection.ClearAllPools();
            SqlConnection.ClearAllPools();
        }

        public void Reconnect()
        {
            // Builds a new connection object and string from the stored settings; the new object
            // starts closed, so call ConnectToDatabase afterwards.
            createConnection(_connectionData);
        }

        /// <summary>
        /// Single builder behind both constructors and Reconnect; it switches on the settings' own
        /// DatabaseType, not on the DatabaseType property.
        /// </summary>
        private void createConnection(IConnectionData connectionData)
        {
            _connectionData = connectionData;
            // Stays empty for an unmatched type, and DatabaseConnection then keeps its previous
            // value, which is null on the first build.
            var connectionString = string.Empty;

            switch (connectionData.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    connectionString = string.Format(CONNECTION_STRING_SQLSERVER_CE, connectionData.Filename);
                    DatabaseConnection = new SqlCeConnection(connectionString);
                    break;
                case DatabaseTypes.SQLite:
                    var sqlite = new SqliteConnectionStringBuilder { DataSource = connectionData.Filename };
                    if (_connectionProps != null)
                    {
                        // Pooling is the inverse of the disable flag; a timeout of 0 or less keeps
                        // the provider default, while e.g. SQLiteTimeout 30 sets DefaultTimeout to
                        // 30.
                        sqlite.Pooling = !_connectionProps.SQLiteDisablePooling;
                        if (_connectionProps.SQLiteTimeout > 0) sqlite.DefaultTimeout = _connectionProps.SQLiteTimeout;
                    }
                    connectionString = sqlite.ConnectionString;
                    DatabaseConnection = new SqliteConnection(connectionString);
                    break;
                case DatabaseTypes.SQLServer:
                    // Null or empty Username selects integrated security, e.g. Server srv and
                    // Database music give Data Source=srv;Initial Catalog=music;Integrated
                    // Security=True;...
                    if(string.IsNullOrEmpty(connectionData.Username))
                        connectionString = string.Format(CONNECTION_STRING_SQLSERVER, connectionData.Server, connectionData.Database);
                    else
                    {
                        connectionString = string.Format(CONNECTION_STRING_SQLSERVER_SQL_AUTH, 
                            connectionData.Server, connectionData.Database, connectionData.Username, connectionData.Password);
                    }
                    DatabaseConnection = new SqlConnection(connectionString);
                    break;
                case DatabaseTypes.MySQL:
                    if (!string.IsNullOrEmpty(connectionData.Database))
                        connectionString = string.Format(CONNECTION_STRING_MYSQL, connectionData.Server, connectionData.Database, connectionData.Username, connectionData.Password, connectionData.Port);
                    else
                        connectionString = string.Format(CONNECTION_STRING_MYSQL_CREATE, connectionData.Server, connectionData.Username, connectionData.Password, connectionData.Port);

                    // Parses the formatted string into a builder so SSL and props can be layered
                    // on; MySqlSslSettings.Apply runs before the props, and the builder's final
                    // string is what gets stored.
                    var mySql = new MySqlConnectionStringBuilder(connectionString);
                    MySqlSslSettings.Apply(mySql, connectionData);
                    if (_connectionProps != null)
                    {
                        mySql.Pooling = !_connectionProps.MySqlDisablePooling;
                        mySql.UseCompression = _connectionProps.CompressMySqlData;
                        // Only positive values are applied, so the uint casts never see a negative
                        // number; 0 keeps the provider default.
                        if (_connectionProps.MySqlMaxPools > 0) mySql.MaximumPoolSize = (uint)_connectionProps.MySqlMaxPools;
                        if (_connectionProps.MySqlTimeout > 0) mySql.DefaultCommandTimeout = (uint)_connectionProps.MySqlTimeout;
                    }
                    connectionString = mySql.ConnectionString;
                    DatabaseConnection = new MySqlConnection(connectionString);
                    break;
                case DatabaseTypes.PostgreSQL:
                    var postgre = new NpgsqlConnectionStringBuilder
                    {
                        Host = connectionData.Server,
                        Username = connectionData.Username,
                        Password = connectionData.Password,
                    };
                    // Port 0 or below keeps Npgsql's default port.
                    if (connectionData.Port > 0) postgre.Port = connectionData.Port;
                    // Without a database name Npgsql connects to the user's default database.
                    if (!string.IsNullOrEmpty(connectionData.Database)) postgre.Database = connectionData.Database;
                    PostgreSslSettings.Apply(postgre, connectionData);
                    if (_connectionProps != null)
                    {
                        // As for MySQL, only positive pool sizes and timeouts override the
                        // defaults.
                        postgre.Pooling = !_connectionProps.PostgreDisablePooling;
                        if (_connectionProps.PostgreMaxPools > 0) postgre.MaxPoolSize = _connectionProps.PostgreMaxPools;
                        if (_connectionProps.PostgreTimeout > 0) postgre.CommandTimeout = _connectionProps.PostgreTimeout;
                    }
                    connectionString = postgre.ConnectionString;
                    DatabaseConnection = new NpgsqlConnection(connectionString);
                    break;
                default:
                    break;
            }

            ActiveConnectionString = connectionString;
        }

        /// <summary>
        /// Set from the settings at construction; DatabaseName reads this property, but changing it
        /// does not rebuild the connection.
        /// </summary>
        public DatabaseTypes DatabaseType { get; set; }
        public IDbConnection DatabaseConnection { get; set; }

        /// <summary>
        /// Closes DatabaseConnection without disposing it, so a later ConnectToDatabase can reopen
        /// the same object.
        /// </summary>
        public void Dispose()
        {
            // MySQL throws an error if we try to close when not open, so only close a connection that is not closed.
            if (DatabaseConnection != null)
            {
                if(DatabaseConnection.State != ConnectionState.Closed)
                {
                    DatabaseConnection.Close();
                }
            }
        }

        public ValueTask DisposeAsync()
        {
            // All work is synchronous; the returned task is already complete.
            Dispose();
            return ValueTask.CompletedTask;
        }
    }
}
