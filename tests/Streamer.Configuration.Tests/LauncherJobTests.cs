/*
 * Exercises launcher tasks without its screens. One test saves and reloads a service configuration
 * holding an encrypted password. Others test a SQLite connection and a MariaDB connection. The
 * last runs the configurator console's register action as a child process. Each test instance gets
 * a fresh temp folder, which Dispose deletes.
 */
using System;
using System.IO;
using Helium.Abstractions.Types;
using Helium.Api.Configuration;
using Helium.Api.Configuration.Encryption;
using Helium.Api.Configuration.Params;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Models.Exceptions;
using Helium.Api.Models.Types;
using Helium.Dal.Core;
using Helium.Models;

namespace Streamer.Configuration.Tests
{
    /// <summary>
    /// Runs only when .ci/setup-mariadb.sh's settings are in the environment
    /// (HELIUM_TEST_MARIADB_SERVER, _PORT, _USER, _PASSWORD).
    /// </summary>
    public sealed class MariaDbFactAttribute : FactAttribute
    {
        public MariaDbFactAttribute()
        {
            // The environment is read when the attribute is constructed. A missing or empty server
            // variable marks the test as skipped instead of failed.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HELIUM_TEST_MARIADB_SERVER")))
            {
                Skip = "MariaDB not configured: run .ci/setup-mariadb.sh and set HELIUM_TEST_MARIADB_SERVER/_PORT/_USER/_PASSWORD.";
            }
        }
    }

    /// <summary>
    /// What the launcher does below its screens: it saves the service configuration the way its
    /// settings and database pages do (ConfigurationModel.ToConfigurationParams, then SetHost,
    /// SetDataSource and SaveConfiguration on ApiConfiguration), tests the database chosen in the open
    /// database window (DataAccessBase + GeneralDataAccess.TestConnection), and registers a licence
    /// through the configurator's console action.
    /// </summary>
    public class LauncherJobTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "streamer-launcher-" + Guid.NewGuid().ToString("N"));

        public LauncherJobTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Pools are cleared before the folder, and any database file in it, is deleted.
            Connection.ClearConnectionPool();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SavedConfigurationHoldsThePasswordEncryptedAndReadsItBackPlain()
        {
            // Longer than three cipher blocks, so decrypting takes more than one read.
            const string password = "s3cret-pass-of-a-library-database-user-on-a-mysql-server";
            var path = Path.Combine(_folder, "config.json");
            // The starting file holds a SQLite data source and host port 8090; the test then
            // replaces both and saves.
            File.WriteAllText(path, "{ \"DataSource\": { \"DatabaseType\": \"SQLite\", \"Filename\": \"library.db\" }, \"Host\": { \"Port\": 8090 }, \"ApplicationPaths\": { \"AppRootPath\": \".\" } }");

            var persistence = new ApiConfiguration(path);
            persistence.SetHost(new Host { Port = 8091 }, out var hostChanged);
            persistence.SetDataSource(new DataSource
            {
                DatabaseType = DatabaseTypes.MySQL,
                ServerName = "127.0.0.1",
                DatabaseName = "helium",
                UserName = "helium",
                Password = SimpleEncryptDecrypt.Encrypt(password),
                PasswordFormat = PasswordFormat.Encrypted,
                Port = 3306,
            });
            persistence.SaveConfiguration();

            // True because 8091 differs from the 8090 already saved.
            Assert.True(hostChanged);
            // The plain password must not appear in the saved file, yet the reloaded configuration
            // must return it decrypted.
            Assert.DoesNotContain(password, File.ReadAllText(path));
            // A new ApiConfiguration reads the file written above, so these checks cover what was
            // persisted rather than what is held in memory.
            var reloaded = new ApiConfiguration(path);
            Assert.Equal(password, reloaded.Password);
            Assert.Equal((DatabaseTypes.MySQL, "127.0.0.1", 3306, 8091), (reloaded.DatabaseType, reloaded.Server, reloaded.Port, reloaded.HostPort));
            Assert.Equal(".", reloaded.ApplicationRootPath);
        }

        [Fact]
        public void ConnectionTestAcceptsASQLiteLibraryAndRefusesAMissingFile()
        {
            var props = new TestConnectionProps();
            var library = new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = Path.Combine(_folder, "library.db") };
            // The database is created first, the same way the desktop does it, so TestConnection
            // has a real library to open.
            TestLibraryDatabase.Create(library, props);

            Assert.True(new GeneralDataAccess(new DataAccessBase(library, props)).TestConnection());

            // The "none" subfolder is never created. The SqliteException from the failed open must
            // arrive as the inner exception of a HeliumDbException.
            var missing = new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = Path.Combine(_folder, "none", "library.db") };
            var refused = Assert.Throws<HeliumDbException>(() => new GeneralDataAccess(new DataAccessBase(missing, props)).TestConnection());
            Assert.IsType<Microsoft.Data.Sqlite.SqliteException>(refused.InnerException);
        }

        [MariaDbFact]
        public void ConnectionTestOnMariaDbWithAWrongPasswordIsRefusedAsAccessDenied()
        {
            var server = new ConnectionData
            {
                DatabaseType = DatabaseTypes.MySQL,
                Server = Environment.GetEnvironmentVariable("HELIUM_TEST_MARIADB_SERVER"),
                Port = int.TryParse(Environment.GetEnvironmentVariable("HELIUM_TEST_MARIADB_PORT"), out var port) ? port : 3306,
                Username = Environment.GetEnvironmentVariable("HELIUM_TEST_MARIADB_USER"),
                Password = Environment.GetEnvironmentVariable("HELIUM_TEST_MARIADB_PASSWORD") + "-wrong",
                Database = "",
                UserId = 1,
            };

            var refused = Assert.Throws<HeliumDbException>(() => new GeneralDataAccess(new DataAccessBase(server, new TestConnectionProps())).TestConnection());

            Assert.Equal(DbErrorType.AccessDenied, refused.ErrorType);
        }

        [Fact]
        public void RegisterActionRefusesTheKeyAndExitsWithOne()
        {
            // Runs the console program built beside the tests with a key the register action
            // refuses. It must exit with 1 and print the refusal message.
            var result = ProgramRunner.Run("Streamer.Configurator.Console.dll", "register", "Mira Vale", "mira@example.org", "ABCD-EFGH-IJKL");

            Assert.Equal(1, result.ExitCode);
            Assert.Contains("The license details entered weren't correct.", result.Output);
        }
    }
}
