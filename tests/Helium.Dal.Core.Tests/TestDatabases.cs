/*
 * Gives each test its own empty library location: a SQLite file in a new temp folder, or a
 * uniquely named MariaDB database. Create builds the schema, and Dispose removes the folder or
 * drops the database. MariaDbFact turns tests into skips when the server settings are absent.
 */
using System;
using System.IO;
using Helium.Abstractions.Types;
using Helium.Dal.Core;
using Helium.Dal.Core.Repositories.Base;
using Helium.Models;

namespace Helium.Dal.Core.Tests
{
    /// <summary>
    /// Runs only when .ci/setup-mariadb.sh's settings are in the environment
    /// (HELIUM_TEST_MARIADB_SERVER, _PORT, _USER, _PASSWORD).
    /// </summary>
    public sealed class MariaDbFactAttribute : FactAttribute
    {
        public MariaDbFactAttribute()
        {
            // Only the server variable decides; the port falls back to a default, and the user and
            // password stay null when unset.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HELIUM_TEST_MARIADB_SERVER")))
            {
                Skip = "MariaDB not configured: run .ci/setup-mariadb.sh and set HELIUM_TEST_MARIADB_SERVER/_PORT/_USER/_PASSWORD.";
            }
        }
    }

    /// <summary>
    /// A new, empty library location per test: a SQLite file in a temp folder, or a MariaDB
    /// database named helium_test_*, dropped again on Dispose.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public ConnectionData ConnectionData { get; }
        public TestConnectionProps Props { get; } = new TestConnectionProps();
        private readonly string _folder;

        private TestDatabase(ConnectionData cd, string folder)
        {
            ConnectionData = cd;
            _folder = folder;
        }

        public static TestDatabase Sqlite()
        {
            // A new GUID on each call, in "N" form without dashes, keeps the folders of parallel
            // tests apart.
            var folder = Path.Combine(Path.GetTempPath(), "helium-dal-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return new TestDatabase(new ConnectionData
            {
                DatabaseType = DatabaseTypes.SQLite,
                Filename = Path.Combine(folder, "default.db"),
            }, folder);
        }

        public static TestDatabase MariaDb()
        {
            return new TestDatabase(new ConnectionData
            {
                DatabaseType = DatabaseTypes.MySQL,
                Server = Environment.GetEnvironmentVariable("HELIUM_TEST_MARIADB_SERVER"),
                Port = int.TryParse(Environment.GetEnvironmentVariable("HELIUM_TEST_MARIADB_PORT"), out var port) ? port : 3306,
                Username = Environment.GetEnvironmentVariable("HELIUM_TEST_MARIADB_USER"),
                Password = Environment.GetEnvironmentVariable("HELIUM_TEST_MARIADB_PASSWORD"),
                Database = "helium_test_" + Guid.NewGuid().ToString("N").Substring(0, 12),
            }, null);
        }

        /// <summary>
        /// Creates the library database the way the desktop's CreateDatabaseBusiness does.
        /// </summary>
        public void Create()
        {
            TestLibraryDatabase.Create(ConnectionData, Props);
        }

        public RepositoryBase Repository()
        {
            return new RepositoryBase(new Connection(ConnectionData, Props), null, new TestLogging(), Props, null);
        }

        public void Dispose()
        {
            // Pooled connections are cleared first, so none still holds the file or database being
            // removed.
            Connection.ClearConnectionPool();
            if (_folder != null)
            {
                Directory.Delete(_folder, true);
                // A SQLite library ends here; only MariaDB goes on to drop its database.
                return;
            }

            var database = ConnectionData.Database;
            // The name is cleared so the connection opens on the server without selecting the
            // database that is about to be dropped.
            ConnectionData.Database = string.Empty;
            using var connection = new Connection(ConnectionData, Props, null, true);
            using var command = ((System.Data.Common.DbConnection)connection.DatabaseConnection).CreateCommand();
            // Backticks quote the generated name, and IF EXISTS keeps Dispose from failing when
            // Create never made the database.
            command.CommandText = "DROP DATABASE IF EXISTS `" + database + "`";
            command.ExecuteNonQuery();
        }
    }
}
