/*
 * Connection properties and logging settings for tests, plus a helper that creates a library
 * database through CreateDatabaseRepository using them.
 */
using Helium.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using Helium.Models;

namespace Helium.Tests.Shared
{
    public sealed class TestConnectionProps : IConnectionProps
    {
        /// <summary>
        /// Always false; every other property can be set.
        /// </summary>
        public bool UseLicense => false;
        public bool ValidateConnections { get; set; }
        public bool CompressMySqlData { get; set; }
        public bool LocalFailover { get; set; }
        public int PingInterval { get; set; }
        public bool MySqlDisablePooling { get; set; }
        /// <summary>
        /// SQLite pooling is off by default, and the SQLite and MySQL timeouts default to 30. Every
        /// other value keeps its type's default.
        /// </summary>
        public bool SQLiteDisablePooling { get; set; } = true;
        public int SQLiteMaxPools { get; set; }
        public int MySqlMaxPools { get; set; }
        public int SQLiteTimeout { get; set; } = 30;
        public int MySqlTimeout { get; set; } = 30;
        public bool IsCreate { get; set; }
        public bool PostgreDisablePooling { get; set; }
        public int PostgreMaxPools { get; set; }
        public int PostgreTimeout { get; set; }
    }

    public sealed class TestLogging : IExtendedLogging
    {
        public string ActiveSql { get; set; }
        public string ActiveUrl { get; set; }
        public bool LogRemoteCalls { get; set; }
    }

    public static class TestLibraryDatabase
    {
        /// <summary>
        /// Creates the library database the way the desktop's CreateDatabaseBusiness does.
        /// </summary>
        public static void Create(ConnectionData connectionData, IConnectionProps props)
        {
            // The create helper and the repository share one DatabaseHelpers instance. The helper
            // is given the target database type before creation starts.
            var databaseHelpers = new DatabaseHelpers(null);
            using var repository = new CreateDatabaseRepository(
                new CreateDatabaseHelper(databaseHelpers) { DatabaseType = connectionData.DatabaseType },
                databaseHelpers, new TestLogging(), props, null, null);
            // The repository is disposed as soon as this call returns.
            repository.CreateDatabase(connectionData, false);
        }
    }
}
