/*
 * Exposes a JSON configuration file as typed host, path, data-source and redirect settings. The
 * constructor expands the %PROGRAMDATA% token in the file name and then loads the file at once, so
 * a missing file fails construction. Almost every property reads or writes a section of the single
 * ConfigurationParams object that was deserialized from the file. Changes stay in memory until
 * SaveConfiguration serializes that object back to the same path. SetHost and SetDataSource
 * replace whole sections instead of changing single fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Helium.Api.Configuration.Encryption;
using Helium.Api.Configuration.Params;
using Helium.Api.Models.Types;
using Helium.Abstractions.Types;
using Newtonsoft.Json;

namespace Helium.Api.Configuration
{
    public class StreamerConfiguration : Models.Interfaces.StreamerConfiguration.IStreamerConfiguration, Helium.Dal.Core.Abstractions.Interfaces.IConnectionData, Helium.Abstractions.Interfaces.IConnectionData, Models.Interfaces.StreamerConfiguration.IStreamerConfigurationPersistence
    {
        /// <summary>
        /// Holds the expanded path, so LoadConfiguration and SaveConfiguration both read and write
        /// the same file.
        /// </summary>
        private readonly string _configurationFileName;
        public bool DebugMode
        {
            get { return ConfigurationParams.Host.DebugMode; }
            set { ConfigurationParams.Host.DebugMode = value; }
        }
        public bool ExtendedLogging
        {
            get { return ConfigurationParams.Host.ExtendedLogging; }
            set { ConfigurationParams.Host.ExtendedLogging = value; }
        }
        public int HostPort
        {
            get { return ConfigurationParams.Host.Port; }
            set { ConfigurationParams.Host.Port = value; }
        }
        public bool HostUseSsl
        {
            get { return ConfigurationParams.Host.UseSsl; }
            set { ConfigurationParams.Host.UseSsl = value; }
        }
        public string ApplicationRootPath
        {
            get { return ConfigurationParams.ApplicationPaths.AppRootPath; }
            set { ConfigurationParams.ApplicationPaths.AppRootPath = value; }
        }
        public string ApplicationBinPath
        {
            get { return ConfigurationParams.ApplicationPaths.AppBinPath; }
            set { ConfigurationParams.ApplicationPaths.AppBinPath = value; }
        }
        public string WwwPath
        {
            get { return ConfigurationParams.ApplicationPaths.WwwPath; }
        }
        /// <summary>
        /// Falls back to the application root when no cache root is set. For example, with
        /// ImageCacheRootPath empty and AppRootPath "C:\App", the getter returns "C:\App". The
        /// setter still stores the raw value, so saving keeps the empty entry.
        /// </summary>
        public string ImageCacheRootPath
        {
            get
            {
                if (!string.IsNullOrEmpty(ConfigurationParams.ApplicationPaths.ImageCacheRootPath))
                    return ConfigurationParams.ApplicationPaths.ImageCacheRootPath;

                return ApplicationRootPath;
            }
            set { ConfigurationParams.ApplicationPaths.ImageCacheRootPath = value; }
        }
        public string BassBinariesRootPath
        {
            get { return ConfigurationParams.ApplicationPaths.BassBinRootPath; }
            set { ConfigurationParams.ApplicationPaths.BassBinRootPath = value; }
        }
        /// <summary>
        /// A null or empty LameExePath resolves to the BASS binaries root folder rather than to an
        /// executable file.
        /// </summary>
        public string LameExePath
        {
            get
            {
                var lameExePath = ConfigurationParams.ApplicationPaths.LameExePath;
                if (string.IsNullOrEmpty(lameExePath))
                    lameExePath = ConfigurationParams.ApplicationPaths.BassBinRootPath;
                return lameExePath;
            }
            set { ConfigurationParams.ApplicationPaths.LameExePath = value; }
        }
        public string Filename
        {
            get { return ConfigurationParams.DataSource.Filename; }
            set { ConfigurationParams.DataSource.Filename = value; }
        }
        public string Server
        {
            get { return ConfigurationParams.DataSource.ServerName; }
            set { ConfigurationParams.DataSource.ServerName = value; }
        }
        public string Database
        {
            get { return ConfigurationParams.DataSource.DatabaseName; }
            set { ConfigurationParams.DataSource.DatabaseName = value; }
        }
        public string Username
        {
            get { return ConfigurationParams.DataSource.UserName; }
            set { ConfigurationParams.DataSource.UserName = value; }
        }
        /// <summary>
        /// Decrypts the stored value unless PasswordFormat is Plain. Any exception during
        /// decryption gives an empty string instead of an error.
        /// </summary>
        public string Password
        {
            get
            {
                try
                {
                    return ConfigurationParams.DataSource.PasswordFormat == PasswordFormat.Plain
                        ? ConfigurationParams.DataSource.Password
                        : SimpleEncryptDecrypt.Decrypt(ConfigurationParams.DataSource.Password);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
            // Stores the value exactly as given, without encrypting it. The caller must pass text
            // that already matches the current PasswordFormat, or the getter will later try to
            // decrypt plain text.
            set { ConfigurationParams.DataSource.Password = value; }
        }
        public PasswordFormat PasswordFormat
        {
            get { return ConfigurationParams.DataSource.PasswordFormat; }
            set { ConfigurationParams.DataSource.PasswordFormat = value; }
        }
        public int Port
        {
            get { return ConfigurationParams.DataSource.Port; }
            set { ConfigurationParams.DataSource.Port = value; }
        }
        public int UserId
        {
            get { return 1; }
            set { }
        }
        public bool SecureConnection
        {
            get { return ConfigurationParams.DataSource.SecureConnection; }
            set { ConfigurationParams.DataSource.SecureConnection = value; }
        }
        /// <summary>
        /// These two auto-properties live only on this object, not in ConfigurationParams.
        /// SaveConfiguration therefore does not write them, and they reset after each load.
        /// </summary>
        public bool VerifyServerCertificate { get; set; }
        public string SslRootCertificate { get; set; }
        public DatabaseTypes DatabaseType
        {
            get { return ConfigurationParams.DataSource.DatabaseType; }
            set { ConfigurationParams.DataSource.DatabaseType = value; }
        }
        public Dictionary<string, string> PathRedirects
        {
            get { return ConfigurationParams.PathRedirects; }
            set { ConfigurationParams.PathRedirects = value; }
        }

        public void LoadDatabaseSettings()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Holds all persisted state. It is set only by LoadConfiguration, so it is assigned once
        /// the constructor has returned.
        /// </summary>
        private ConfigurationParams ConfigurationParams { get; set; }

        public StreamerConfiguration(string configurationFileName)
        {
            // The path is expanded before loading, because LoadConfiguration and SaveConfiguration
            // use the expanded form.
            _configurationFileName = ExpandSpecialFolders(configurationFileName);
            LoadConfiguration();
        }

        /// <summary>
        /// Replaces only the exact, case-sensitive token %PROGRAMDATA%. If that environment
        /// variable is not set, string.Replace with a null value removes the token, which leaves a
        /// relative path.
        /// </summary>
        private string ExpandSpecialFolders(string configurationFileName)
        {
            //Expand environment variables
            return configurationFileName
                .Replace("%PROGRAMDATA%", Environment.GetEnvironmentVariable("ProgramData"));
        }

        /// <summary>
        /// Throws when the file is absent, so construction fails instead of running with no
        /// settings.
        /// </summary>
        private void LoadConfiguration()
        {
            if (File.Exists(_configurationFileName))
            {
                string configurationJson = File.ReadAllText(_configurationFileName);
                ConfigurationParams = JsonConvert.DeserializeObject<ConfigurationParams>(configurationJson);
            }
            else
                throw new Exception(string.Format("Could not load configuration file at: {0}.", _configurationFileName));
        }

        /// <summary>
        /// Writes indented JSON of the whole in-memory object. The folder is created first, because
        /// File.WriteAllText does not create missing directories.
        /// </summary>
        public void SaveConfiguration()
        {
            var configurationJson = JsonConvert.SerializeObject(ConfigurationParams, Formatting.Indented);
            EnsureFolder(Path.GetDirectoryName(_configurationFileName));
            File.WriteAllText(_configurationFileName, configurationJson);
        }

        /// <summary>
        /// A null path, as GetDirectoryName returns for a root path, skips folder creation. Any
        /// failure is rethrown with the folder path, and the original exception is kept as the
        /// inner exception.
        /// </summary>
        private void EnsureFolder(string path)
        {
            try
            {
                if (path != null)
                {
                    Directory.CreateDirectory(path);
                    if (!Directory.Exists(path))
                        throw new Exception("Created folder but it does not exist.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Unable to create folder: {0}", path), ex);
            }
        }

        /// <summary>
        /// Compares only the port. For example, changing UseSsl while keeping port 8080 reports
        /// false. The cast requires the concrete Params.Host type, and any other IHost
        /// implementation raises InvalidCastException.
        /// </summary>
        public void SetHost(Models.Interfaces.StreamerConfiguration.IHost host, out bool isHostChanged)
        {
            isHostChanged = ConfigurationParams.Host.Port != host.Port;
            // Replaces the whole section with the caller's object, so later changes to that object
            // affect this configuration too.
            ConfigurationParams.Host = (Params.Host) host;
        }

        public void SetDataSource(Models.Interfaces.StreamerConfiguration.IDataSource dataSource)
        {
            // Replaces the data source by reference, and the cast needs a Params.DataSource
            // instance. The password stored in that object is read according to its own
            // PasswordFormat.
            ConfigurationParams.DataSource = (Params.DataSource) dataSource;
        }
    }
}
