/*
 * Gives each test its own SQLite library file in a unique temp folder, built by the data layer's
 * CreateDatabaseRepository so the schema is the one the data layer creates. Tests pass
 * ConnectionData and Props on to DataAccessBase. Dispose clears the connection pool before
 * deleting the folder, so no pooled connection still holds the file when it is removed.
 */
using System;
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Dal.Core;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using Helium.Models;

namespace Helium.Api.Tests
{
    /// <summary>
    /// A new SQLite library database in a temp folder, created by the data layer's own create code
    /// with the default user's password set.
    /// </summary>
    public sealed class LibraryDatabase : IDisposable
    {
        /// <summary>
        /// A dash-free GUID makes the folder name unique, so tests running in parallel never share
        /// a database file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "helium-api-" + Guid.NewGuid().ToString("N"));

        public ConnectionData ConnectionData { get; }
        public ConnectionProps Props { get; } = new ConnectionProps();

        public LibraryDatabase()
        {
            Directory.CreateDirectory(_folder);
            ConnectionData = new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = Path.Combine(_folder, "library.db") };
            var databaseHelpers = new DatabaseHelpers(null);
            using var repository = new CreateDatabaseRepository(
                new CreateDatabaseHelper(databaseHelpers) { DatabaseType = DatabaseTypes.SQLite },
                databaseHelpers, new Logging(), Props, null, null);
            // Runs the data layer's own create code on the file named in ConnectionData; the table
            // names the tests insert into come from this step.
            repository.CreateDatabase(ConnectionData, true);
        }

        public void Dispose()
        {
            Connection.ClearConnectionPool();
            Directory.Delete(_folder, true);
        }

        public sealed class ConnectionProps : IConnectionProps
        {
            /// <summary>
            /// Licensing is always reported as off here.
            /// </summary>
            public bool UseLicense => false;
            public bool ValidateConnections { get; set; }
            public bool CompressMySqlData { get; set; }
            public bool LocalFailover { get; set; }
            public int PingInterval { get; set; }
            public bool MySqlDisablePooling { get; set; }
            /// <summary>
            /// Only SQLite is used, so only its pooling flag and timeout get non-default values;
            /// pooling is switched off by default.
            /// </summary>
            public bool SQLiteDisablePooling { get; set; } = true;
            public int SQLiteMaxPools { get; set; }
            public int MySqlMaxPools { get; set; }
            /// <summary>
            /// Both the SQLite and the MySQL timeouts default to 30, while PostgreTimeout stays 0.
            /// </summary>
            public int SQLiteTimeout { get; set; } = 30;
            public int MySqlTimeout { get; set; } = 30;
            public bool IsCreate { get; set; }
            public bool PostgreDisablePooling { get; set; }
            public int PostgreMaxPools { get; set; }
            public int PostgreTimeout { get; set; }
        }

        /// <summary>
        /// A logging stub with plain settable properties that nothing in this file reads.
        /// </summary>
        private sealed class Logging : IExtendedLogging
        {
            public string ActiveSql { get; set; }
            public string ActiveUrl { get; set; }
            public bool LogRemoteCalls { get; set; }
        }
    }
}
