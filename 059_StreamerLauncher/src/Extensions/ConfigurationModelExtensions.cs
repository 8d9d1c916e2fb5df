/*
 * Maps ConfigurationModel, the launcher's flat settings object, to and from two other shapes.
 * ToConfigurationParams builds ConfigurationParams from three new parts: the data source, the host
 * and the application paths. ToDatabaseSettings and FromDatabaseSettings map to and from
 * DatabaseSettings, the per-database-type form the UI binds to. The model keeps one shared set of
 * server, name, user, password and port fields, and DatabaseType decides which per-type
 * DatabaseSettings fields they are copied to or from. Passwords pass through the database mapping
 * unchanged; only ToConfigurationParams applies encryption.
 */
using Helium.Api.Configuration.Encryption;
using Helium.Api.Configuration.Params;
using Helium.Api.Models.Types;
using Helium.Abstractions.Types;
using Streamer.Launcher.Model;
using Streamer.Launcher.ViewModels.Partials;

namespace Streamer.Launcher.Extensions
{
    /// <summary>
    /// Extension methods for ConfigurationModel to eliminate repetitive conversions
    /// </summary>
    public static class ConfigurationModelExtensions
    {
        /// <summary>
        /// Converts ConfigurationModel to ConfigurationParams (preserving existing encryption behavior)
        /// </summary>
        /// <param name="configurationModel">The configuration model to convert</param>
        /// <param name="encryptPassword">Whether to encrypt the password (default: true to preserve existing behavior)</param>
        /// <returns>ConfigurationParams ready for API configuration</returns>
        public static ConfigurationParams ToConfigurationParams(this ConfigurationModel configurationModel, bool encryptPassword = true)
        {
            // The database password goes through SimpleEncryptDecrypt.Encrypt only when encryptPassword
            // is true; the certificate password always does. A null certificate
            // password is replaced with an empty string before encryption.
            return new ConfigurationParams(
                new DataSource
                {
                    Filename = configurationModel.DatabaseFileName,
                    Port = configurationModel.DatabasePort,
                    DatabaseType = configurationModel.DatabaseType,
                    Password = encryptPassword ? SimpleEncryptDecrypt.Encrypt(configurationModel.DatabasePassword) : configurationModel.DatabasePassword,
                    PasswordFormat = encryptPassword ? PasswordFormat.Encrypted : PasswordFormat.Plain,
                    DatabaseName = configurationModel.DatabaseName,
                    ServerName = configurationModel.DatabaseServerName,
                    UserName = configurationModel.DatabaseUserName
                },
                new Host
                {
                    Port = configurationModel.HostPort,
                    UseSsl = configurationModel.HostUseSsl,
                    CertificateSource = configurationModel.CertificateSource,
                    CertificatePfxPath = configurationModel.CertificatePfxPath,
                    CertificatePassword = SimpleEncryptDecrypt.Encrypt(configurationModel.CertificatePassword ?? string.Empty),
                    CertificateThumbprint = configurationModel.CertificateThumbprint
                },
                new ApplicationPaths
                {
                    BassBinRootPath = configurationModel.BassBinRootPath,
                    AppRootPath = configurationModel.AppRootPath
                });
        }

        /// <summary>
        /// Converts ConfigurationModel DatabaseSettings to DatabaseSettings ViewModel format
        /// </summary>
        /// <param name="configurationModel">The configuration model</param>
        /// <returns>DatabaseSettings ready for UI binding</returns>
        public static DatabaseSettings ToDatabaseSettings(this ConfigurationModel configurationModel)
        {
            // Starts from a new instance, so any field the matching case below does not set keeps
            // whatever value DatabaseSettings gives it on construction.
            var databaseSettings = new DatabaseSettings();

            // Only the fields of the current type are filled. A DatabaseType that matches none of
            // the four cases leaves every per-type field untouched, and only SelectedType is set
            // at the end.
            switch (configurationModel.DatabaseType)
            {
                // SQLite needs only the file name; the model's server, user, password and port are
                // not copied for this type.
                case DatabaseTypes.SQLite:
                    databaseSettings.SQLiteDatabaseFilename = configurationModel.DatabaseFileName;
                    break;
                // SQL Server uses the shared server name as its instance name, and the model's
                // port is not copied for this type.
                case DatabaseTypes.SQLServer:
                    databaseSettings.SqlServerInstanceName = configurationModel.DatabaseServerName;
                    databaseSettings.SqlServerDatabaseName = configurationModel.DatabaseName;
                    databaseSettings.SqlServerUserName = configurationModel.DatabaseUserName;
                    databaseSettings.SqlServerPassword = configurationModel.DatabasePassword;
                    break;
                // Example: a model with DatabaseType MySQL, DatabaseServerName "db1" and
                // DatabasePort 3306 yields MySqlAddress "db1" and MySqlPort 3306, while the
                // PostgreSQL and SQL Server fields stay unset.
                case DatabaseTypes.MySQL:
                    databaseSettings.MySqlAddress = configurationModel.DatabaseServerName;
                    databaseSettings.MySqlDatabaseName = configurationModel.DatabaseName;
                    databaseSettings.MySqlUserName = configurationModel.DatabaseUserName;
                    databaseSettings.MySqlPassword = configurationModel.DatabasePassword;
                    databaseSettings.MySqlPort = configurationModel.DatabasePort;
                    break;
                // PostgreSQL maps the same five shared fields as MySQL, but into its own Postgre*
                // fields.
                case DatabaseTypes.PostgreSQL:
                    databaseSettings.PostgreAddress = configurationModel.DatabaseServerName;
                    databaseSettings.PostgreDatabaseName = configurationModel.DatabaseName;
                    databaseSettings.PostgreUserName = configurationModel.DatabaseUserName;
                    databaseSettings.PostgrePassword = configurationModel.DatabasePassword;
                    databaseSettings.PostgrePort = configurationModel.DatabasePort;
                    break;
            }

            // Set after the switch for every type, so the UI's selection reflects the model even
            // when no case matched.
            databaseSettings.SelectedType = configurationModel.DatabaseType;
            
            return databaseSettings;
        }

        /// <summary>
        /// Updates ConfigurationModel from DatabaseSettings ViewModel
        /// </summary>
        /// <param name="configurationModel">The configuration model to update</param>
        /// <param name="databaseSettings">The database settings from UI</param>
        /// <returns>Updated configuration model</returns>
        public static ConfigurationModel FromDatabaseSettings(this ConfigurationModel configurationModel, DatabaseSettings databaseSettings)
        {
            // Mutates the passed model in place and returns that same instance, which allows call
            // chaining. DatabaseType is written first and unconditionally.
            configurationModel.DatabaseType = databaseSettings.SelectedType;

            // Only the shared fields the selected type uses are overwritten, and the fields of
            // other types keep their previous values. For example, switching from MySQL to SQLite
            // changes DatabaseFileName but leaves DatabaseServerName, DatabasePassword and
            // DatabasePort as they were.
            switch (databaseSettings.SelectedType)
            {
                case DatabaseTypes.SQLite:
                    configurationModel.DatabaseFileName = databaseSettings.SQLiteDatabaseFilename;
                    break;
                // Each assignment goes through a ConfigurationModel setter, so each one raises its
                // own PropertyChanged notification.
                case DatabaseTypes.SQLServer:
                    configurationModel.DatabaseServerName = databaseSettings.SqlServerInstanceName;
                    configurationModel.DatabaseName = databaseSettings.SqlServerDatabaseName;
                    configurationModel.DatabaseUserName = databaseSettings.SqlServerUserName;
                    configurationModel.DatabasePassword = databaseSettings.SqlServerPassword;
                    break;
                case DatabaseTypes.MySQL:
                    configurationModel.DatabaseServerName = databaseSettings.MySqlAddress;
                    configurationModel.DatabaseName = databaseSettings.MySqlDatabaseName;
                    configurationModel.DatabaseUserName = databaseSettings.MySqlUserName;
                    configurationModel.DatabasePassword = databaseSettings.MySqlPassword;
                    configurationModel.DatabasePort = databaseSettings.MySqlPort;
                    break;
                case DatabaseTypes.PostgreSQL:
                    configurationModel.DatabaseServerName = databaseSettings.PostgreAddress;
                    configurationModel.DatabaseName = databaseSettings.PostgreDatabaseName;
                    configurationModel.DatabaseUserName = databaseSettings.PostgreUserName;
                    configurationModel.DatabasePassword = databaseSettings.PostgrePassword;
                    configurationModel.DatabasePort = databaseSettings.PostgrePort;
                    break;
            }

            // In a round trip, ToDatabaseSettings followed by FromDatabaseSettings restores
            // exactly the fields its case covers. The password stays in whatever form it had in
            // the model.
            return configurationModel;
        }
    }
}
