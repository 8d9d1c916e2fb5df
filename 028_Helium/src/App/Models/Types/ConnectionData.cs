/*
 * Holds the database connection settings, loads them from the JSON settings file, then tells the
 * global state which database type is active. The two display properties are left out of
 * serialization.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Helium.App.Models.Helpers;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.App.Models.Types
{
    public class ConnectionData : IConnectionData
    {
        public string? Filename { get; set; }
        public string? Server { get; set; }
        public string? Database { get; set; }
        public string? Username { get; set; }
        public string? Password { get; set; }
        public int Port { get; set; }
        public int UserId { get; set; }
        public bool SecureConnection { get; set; }
        public bool VerifyServerCertificate { get; set; }
        public string? SslRootCertificate { get; set; }
        public DatabaseTypes DatabaseType { get; set; }

        public void LoadDatabaseSettings()
        {
            // If the settings file does not exist, the current values are kept and only the type
            // default below applies.
            if (File.Exists(TalrofenHelpers.DatabaseSettingsFile))
            {
                var returnValue = JsonSerializer.Deserialize<ConnectionData>(File.ReadAllText(TalrofenHelpers.DatabaseSettingsFile));

                // Loaded values are copied onto this instance instead of replacing it, so code
                // holding a reference to it sees the loaded settings.
                Filename = returnValue.Filename;
                Server = returnValue.Server;
                Database = returnValue.Database;
                Password = returnValue.Password;
                Username = returnValue.Username;
                Port = returnValue.Port;
                DatabaseType = returnValue.DatabaseType;
                UserId = returnValue.UserId;
                SecureConnection = returnValue.SecureConnection;
                VerifyServerCertificate = returnValue.VerifyServerCertificate;
                SslRootCertificate = returnValue.SslRootCertificate;
            }

            // An unset type falls back to MySQL before it is published, so this method never
            // passes zero or Undefined to the global state.
            if (DatabaseType == 0 || DatabaseType == DatabaseTypes.Undefined)
            {
                DatabaseType = DatabaseTypes.MySQL;
            }

            HeliumGlobal.Instance.SetActiveDatabaseType(DatabaseType);
        }

        [JsonIgnore]
        public string? FilenameDisplay => Path.GetFileName(Filename);
        [JsonIgnore]
        public string? PathDisplay => Path.GetDirectoryName(Filename);
    }
}
