/*
 * Builds a ConfigurationModel from config.json in the application data folder. Each call creates a
 * new ApiConfiguration for that path and copies its database, host, certificate and path values
 * into a fresh model. Callers such as the database page view model take their snapshot of the
 * settings from here.
 */
using System.IO;
using Helium.Api.Configuration;
using Helium.Api.Utils.Helpers;
using Streamer.Launcher.Interfaces;
using Streamer.Launcher.Model;

namespace Streamer.Launcher.Infrastructure.Helpers
{
    public class SettingsHelper : ISettingsHelper
    {
        public ConfigurationModel GetConfiguration()
        {
            var appDataFolderPath = FileSystemHelper.GetAppDataFolder();
            var cfgPath = Path.Combine(appDataFolderPath, "config.json");

            var configuration = new ApiConfiguration(cfgPath);

            // Several target names differ from their sources: HostCertificatePfxPath becomes
            // CertificatePfxPath, ApplicationRootPath becomes AppRootPath, and
            // BassBinariesRootPath becomes BassBinRootPath. Keep this mapping in step when a
            // setting is added to either type.
            return new ConfigurationModel
            {
                DatabasePort = configuration.Port,
                DatabaseFileName = configuration.Filename,
                DatabaseServerName = configuration.Server,
                DatabaseName = configuration.Database,
                DatabasePassword = configuration.Password,
                DatabaseUserName = configuration.Username,
                DatabaseType = configuration.DatabaseType,
                HostPort = configuration.HostPort,
                HostUseSsl = configuration.HostUseSsl,
                CertificateSource = configuration.HostCertificateSource,
                CertificatePfxPath = configuration.HostCertificatePfxPath,
                CertificatePassword = configuration.HostCertificatePassword,
                CertificateThumbprint = configuration.HostCertificateThumbprint,
                AppRootPath = configuration.ApplicationRootPath,
                BassBinRootPath = configuration.BassBinariesRootPath,
            };
        }
    }
}
