/*
 * Checks whether the database described by an IConnectionData already exists and, when it doesn't,
 * passes on to performCreateDatabase. CreateNewDatabase stores the settings in a field that both
 * private properties read, so it has to run before them. For SQL Server Compact the check is
 * whether the file exists; for SQL Server and MySQL it opens a separate server connection, lists
 * the server's databases, then disposes that connection. Any other database type counts as not
 * existing.
 */
using System.Data.Common;

using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using MySql.Data.MySqlClient;
using System;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using System.IO;

namespace Helium.Dal.Core
{
    public class CreateDatabase
    {
        /// <summary>
        /// Templates for the existence check only; unlike those in Connection, the server forms
        /// carry no TrustServerCertificate and the MySQL form no database or charset.
        /// </summary>
        private const string CS_SQLSERVER = "Data Source={0};Initial Catalog={1};Integrated Security=True;Connection Timeout=10";
        private const string CS_SQLSERVER_SQL_AUTH = "Data Source={0};Initial Catalog={1};User ID=\"{2}\";Password=\"{3}\";Connection Timeout=10";
        private const string CS_MYSQL = "SERVER={0};USER ID={1};PASSWORD={2};PORT={3}";
        private const string CS_SQLSERVER_CE = "Data Source={0};Persist Security Info=False;Max Database Size=2048;Max Buffer Size=4096";

        /// <summary>
        /// The existence check reads this unfiltered list; the NOTSYS variant leaves out the four
        /// system databases.
        /// </summary>
        public const string SQL_GET_SQLSERVER_DATABASES = "SELECT name FROM sys.databases";
        public const string SQL_GET_SQLSERVER_DATABASES_NOTSYS = "SELECT name FROM sys.databases WHERE name NOT IN ('master', 'tempdb', 'model', 'msdb')";
        /// <summary>
        /// {0} receives the escaped, lowercased database name.
        /// </summary>
        public const string SQL_SHOW_MYSQLDATABASES = "show databases like '{0}';";
        public const string SQL_GET_LANG_MYSQL = "SHOW VARIABLES LIKE '%lower_case_table_names%'";

        private IConnectionData connectionData;
        
        

        /// <summary>
        /// Each read builds a new, unopened connection, so the caller owns and disposes it; any
        /// other database type gives null.
        /// </summary>
        private DbConnection getActiveCreateConnection
        {
            get
            {
                switch (connectionData.DatabaseType)
                {
                    case DatabaseTypes.SqlServerCe:                        
                        return new SqlCeConnection(string.Format(CS_SQLSERVER_CE, connectionData.Filename));                        
                    case DatabaseTypes.SqlServer2008:
                        // The server connections name no library database (master on SQL Server),
                        // since the one looked for may not exist yet.
                        if(!string.IsNullOrEmpty(connectionData.Username))
                            return new SqlConnection(string.Format(CS_SQLSERVER_SQL_AUTH, connectionData.Server, "master", connectionData.Username, connectionData.Password));

                        return new SqlConnection(string.Format(CS_SQLSERVER, connectionData.Server, "master"));
                    case DatabaseTypes.MySql:
                        return new MySqlConnection(string.Format(CS_MYSQL, connectionData.Server, connectionData.Username, connectionData.Password, connectionData.Port));
                    default:
                        return null;
                }
            }
        }

        private bool databaseExists
        {
            get
            {
                switch(connectionData.DatabaseType)
                {
                    case DatabaseTypes.SqlServerCe:
                        return File.Exists(connectionData.Filename);
                    case DatabaseTypes.SqlServer2008:
                        var found = false;

                        // Reads every database name and compares through ToLower, e.g. Music
                        // matches music; the loop stops at the first match.
                        var connection = getActiveCreateConnection as SqlConnection;
                        connection.Open();
                        var command = new SqlCommand();
                        command.Connection = connection;
                        command.CommandText = SQL_GET_SQLSERVER_DATABASES;
                        using (var reader = command.ExecuteReader())
                        {
                            while(reader.Read())
                            {
                                if(reader.GetString(0).ToLower().Equals(connectionData.Database.ToLower()))
                                {
                                    found = true;
                                    break;
                                }
                            }
                        }
                        connection.Dispose();

                        return found;
                    case DatabaseTypes.MySql:
                        var foundMySql = false;

                        var connectionMySql = getActiveCreateConnection as MySqlConnection;
                        connectionMySql.Open();
                        var commandMySql = new MySqlCommand();
                        commandMySql.Connection = connectionMySql;
                        commandMySql.CommandText = string.Format(SQL_SHOW_MYSQLDATABASES, MySqlHelper.EscapeString(connectionData.Database.ToLower()));
                        using (var reader = commandMySql.ExecuteReader())
                        {
                            // Any returned row counts as a match.
                            if(reader.HasRows)
                            {
                                foundMySql = true;
                            }
                        }
                        connectionMySql.Dispose();

                        return foundMySql;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Returns true at once when the database already exists, otherwise the result of
        /// performCreateDatabase.
        /// </summary>
        public bool CreateNewDatabase(IConnectionData connectionData)
        {
            this.connectionData = connectionData;

            if (!databaseExists)
            {
                var result = performCreateDatabase();
                if (!result)
                    return false;
            }
            
            return true;
        }

        private bool performCreateDatabase()
        { 
            return false;
        }
    }
}
