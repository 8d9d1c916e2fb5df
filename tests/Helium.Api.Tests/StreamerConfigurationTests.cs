/*
 * Checks the configuration classes the API host reads: the sample file beside the tests loads into
 * both StreamerConfiguration and ApiConfiguration with the same values, and a missing file fails
 * in the constructor. It also checks that the DataSource section hides the port, file name or
 * server name that don't belong to the chosen database type. Each test instance gets its own temp
 * folder, created in the constructor and deleted with its contents in Dispose, for files a test
 * writes itself, such as the sample rewritten with an encrypted password.
 */
using System;
using System.IO;
using Helium.Abstractions.Types;
using Helium.Api.Configuration;
using Helium.Api.Configuration.Encryption;
using Helium.Api.Configuration.Params;

namespace Helium.Api.Tests
{
    /// <summary>
    /// The configuration Remote.Api builds its host from: the shipped sample file and the rules its
    /// data-source section applies.
    /// </summary>
    public class StreamerConfigurationTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so the GUID gives each test its own folder
        /// and the constructor and Dispose of two tests never touch the same one.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "helium-api-tests-" + Guid.NewGuid().ToString("N"));

        public StreamerConfigurationTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static string SamplePath => Path.Combine(AppContext.BaseDirectory, "streamer.config.json");

        [Fact]
        public void SampleConfigurationLoadsForTheRemoteApiHost()
        {
            var configuration = new StreamerConfiguration(SamplePath);

            Assert.Equal(DatabaseTypes.SQLite, configuration.DatabaseType);
            Assert.Equal("library.db", configuration.Filename);
            Assert.Equal(string.Empty, configuration.Server);
            Assert.Equal(8090, configuration.HostPort);
            // Path.Combine uses the platform's separator, so the expected value matches on any OS.
            Assert.Equal(Path.Combine(".", "www"), configuration.WwwPath);
        }

        [Fact]
        public void CurrentConfigurationReadsTheSameSample()
        {
            var configuration = new ApiConfiguration(SamplePath);

            Assert.Equal(DatabaseTypes.SQLite, configuration.DatabaseType);
            Assert.Equal("library.db", configuration.Filename);
            Assert.Equal(8090, configuration.HostPort);
        }

        [Fact]
        public void MissingConfigurationFileFailsAtConstruction()
        {
            // Assert.Throws matches the exact type, so the constructor must throw Exception
            // itself, not a subclass, and its message must name the missing file.
            var exception = Assert.Throws<Exception>(() => new StreamerConfiguration(Path.Combine(_folder, "none.json")));
            Assert.Contains("none.json", exception.Message);
        }

        [Theory]
        [InlineData(DatabaseTypes.MySQL, 3306)]
        [InlineData(DatabaseTypes.PostgreSQL, 3306)]
        [InlineData(DatabaseTypes.SQLite, 0)]
        [InlineData(DatabaseTypes.SQLServer, 0)]
        public void OnlyServerEnginesWithAPortReportIt(DatabaseTypes databaseType, int expectedPort)
        {
            // The same 3306 goes in for every type; MySQL and PostgreSQL read it back, while
            // SQLite and SQLServer read 0.
            var dataSource = new DataSource { DatabaseType = databaseType, Port = 3306 };

            Assert.Equal(expectedPort, dataSource.Port);
        }

        [Theory]
        [InlineData(DatabaseTypes.SQLite, "lib.db", "")]
        [InlineData(DatabaseTypes.MySQL, "", "db.example")]
        public void FileAndServerFieldsFollowTheDatabaseType(DatabaseTypes databaseType, string expectedFilename, string expectedServer)
        {
            // Both fields are set in every case; SQLite keeps only the file name and MySQL only
            // the server name, and the other field reads back as an empty string.
            var dataSource = new DataSource { DatabaseType = databaseType, Filename = "lib.db", ServerName = "db.example" };

            Assert.Equal(expectedFilename, dataSource.Filename);
            Assert.Equal(expectedServer, dataSource.ServerName);
        }

        [Fact]
        public void EncryptedPasswordIsDecryptedOnRead()
        {
            string path = Path.Combine(_folder, "config.json");
            // Replace leaves the text unchanged when it finds no exact match, so the sample must
            // hold these three strings exactly as written, spacing included; together they make a
            // MySQL source whose password is the encrypted "secret" and whose format says
            // Encrypted.
            File.WriteAllText(path, File.ReadAllText(SamplePath)
                .Replace("\"SQLite\"", "\"MySQL\"")
                .Replace("\"Password\": \"\"", "\"Password\": \"" + SimpleEncryptDecrypt.Encrypt("secret") + "\"")
                .Replace("\"Plain\"", "\"Encrypted\""));

            var configuration = new StreamerConfiguration(path);

            Assert.Equal("secret", configuration.Password);
        }
    }
}
