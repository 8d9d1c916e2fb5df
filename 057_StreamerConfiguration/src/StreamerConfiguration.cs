/*
 * Loads the streamer settings from a JSON file, or builds empty defaults when no file exists, and
 * keeps them in one ConfigurationParams object that every public property reads and writes
 * through. The class also serves as connection data, so callers see DataSource values with their
 * type-based blanking and the password decrypted. Changes stay in memory until SaveConfiguration
 * writes the whole object back as indented JSON to the same path.
 */
using System;
using System.IO;
using Streamer.Configuration.Encryption;
using Streamer.Configuration.Params;
using Streamer.Models.Interfaces.StreamerConfiguration;
using Streamer.Models.Types;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Newtonsoft.Json;

namespace Streamer.Configuration
{
    public class StreamerConfiguration : IStreamerConfiguration, IConnectionData, IStreamerConfigurationPersistence
    {
        private string _configurationFileName;

        /// <summary>
        /// Set by LoadConfiguration in the constructor; SetHost and SetDataSource replace parts of
        /// it.
        /// </summary>
        private IConfigurationParams ConfigurationParams { get; set; }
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

        /// <summary>
        /// Has no setting of its own and always follows ApplicationRootPath.
        /// </summary>
        public string ImageCacheRootPath { get { return ApplicationRootPath; } }

        public string BassBinariesRootPath
        {
            get { return ConfigurationParams.ApplicationPaths.BassBinRootPath; }
            set { ConfigurationParams.ApplicationPaths.BassBinRootPath = value; }
        }

        public string Filename
        {
            get { return ConfigurationParams.DataSource.Filename; }
            set { ConfigurationParams.DataSource.Filename = value; }
        }

        public string Server
        {
            get { return ConfigurationParams.DataSource.ServerName; }
            set
            { ConfigurationParams.DataSource.ServerName = value; }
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
        public string Password
        {
            get
            {
                try
                {
                    // With PasswordFormat Clear the stored text is returned as is; otherwise it is
                    // decrypted with the default salt and passphrase, and any failure, such as
                    // text that is not Base64, yields an empty string. The setter stores the value
                    // unchanged, so it must already be in the format PasswordFormat names.
                    return ConfigurationParams.DataSource.PasswordFormat == PasswordFormat.Clear ? ConfigurationParams.DataSource.Password : SimpleEncryptDecrypt.Decrypt(ConfigurationParams.DataSource.Password);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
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
            // Always reads 1 and the setter discards the value, so UserId is never saved.
            get { return 1; }
            set {  }
        }

        public DatabaseTypes DatabaseType
        {
            get { return ConfigurationParams.DataSource.DatabaseType; }
            set { ConfigurationParams.DataSource.DatabaseType = value; }
        }

        public StreamerConfiguration(string configurationFileName)
        {
            _configurationFileName = configurationFileName;
            LoadConfiguration();
        }

        private void LoadConfiguration()
        {
            if (File.Exists(_configurationFileName))
            {
                var fileStr = File.ReadAllText(_configurationFileName);
                // Malformed JSON throws out of the constructor.
                ConfigurationParams = JsonConvert.DeserializeObject<ConfigurationParams>(fileStr);
            }
            else
            {
                CreateDefaultConfigurationParams();
            }
        }

        public void SaveConfiguration()
        {
            var jsonString = JsonConvert.SerializeObject(ConfigurationParams, Formatting.Indented);
            // GetDirectoryName returns null for a root path, which EnsureFolder skips.
            EnsureFolder(Path.GetDirectoryName(_configurationFileName));
            Console.WriteLine(string.Format("Saving configuration to: {0}.", _configurationFileName));
            File.WriteAllText(_configurationFileName, jsonString);
        }

        private void EnsureFolder(string path)
        {
            try
            {
                if (path != null)
                {
                    Directory.CreateDirectory(path);
                    // CreateDirectory returns quietly when the folder already exists, so this
                    // check fails only if no folder is present afterwards.
                    if (!Directory.Exists(path))
                    {
                        throw new Exception("Created folder but it does not exist.");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Unable to create folder: {0}", path), ex);
            }
        }

        public void SetHost(IHost host, out bool isHostChanged)
        {
            // Only the port is compared: port 8080 replaced by 8080 with SSL switched on reports
            // false.
            isHostChanged = ConfigurationParams.Host.Port != host.Port ? true : false;
            // Stored by reference, so later changes the caller makes to this object are saved too.
            ConfigurationParams.Host = host;
        }

        public void SetDataSource(IDataSource dataSource)
        {
            ConfigurationParams.DataSource = dataSource;
        }

        private void CreateDefaultConfigurationParams()
        {
            // Defaults hold null strings, zero ports and the enums' zero values; nothing reaches
            // disk before SaveConfiguration.
            ConfigurationParams = new ConfigurationParams(new DataSource(), new Host(), new ApplicationPaths());
        }
    }
}
