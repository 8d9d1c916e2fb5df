/*
 * Builds a JSON settings file for a remote web service from the running application's state.
 * CreateConfig fills a private tree of nested settings classes from the resolved IConnection,
 * HeliumGlobal settings and paths under the application base directory. It then serializes that
 * tree with System.Text.Json and writes it to ConfigFilename, replacing any existing file. The
 * nested classes only shape the JSON, and their property names become its keys. CreateConfig needs
 * the service locator to resolve an IConnection and HeliumGlobal.Instance to be set up.
 */
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Helium.App.Classes.WSConfig {
    public class WsConfig {
        private const string S5_CONFIG_FILENAME = "remoteconfig.json";

        /// <summary>
        /// Stored beside Password so a reader knows whether to decrypt it; with default serializer
        /// options the enum is written as a number, so Plain is 0 and Encrypted is 1.
        /// </summary>
        private enum PasswordFormat {
            Plain,
            Encrypted
        }

        private sealed class DataSource {
            public string DatabaseName { get; set; }
            public DatabaseTypes DatabaseType { get; set; }
            public string Filename { get; set; }
            public string Password { get; set; }
            public PasswordFormat PasswordFormat { get; set; }
            public int Port { get; set; }
            public string ServerName { get; set; }

            public string UserName { get; set; }
            /// <summary>
            /// CreateConfig never sets SecureConnection, so it is always written as false.
            /// </summary>
            public bool SecureConnection { get; set; }
        }

        private sealed class Host {
            public int Port { get; set; }

            public bool UseSsl { get; set; }

            /// <summary>
            /// DebugMode is never set by CreateConfig and is always written as false.
            /// </summary>
            public bool DebugMode { get; set; }
            public bool ExtendedLogging { get; set; }
        }

        private sealed class ApplicationPaths {
            /// <summary>
            /// WwwPath and AppRootPath are never assigned, so both are written as null.
            /// </summary>
            public string WwwPath { get; set; }

            public string AppRootPath { get; set; }

            public string BassBinRootPath { get; set; }
            public string LameExePath { get; set; }
            public string CliConvPath { get; set; }
            public string ImageCacheRootPath { get; set; }
        }

        private sealed class ConfigurationParams {
            public DataSource DataSource { get; init; }

            public Host Host { get; init; }

            public ApplicationPaths ApplicationPaths { get; init; }
            /// <summary>
            /// Only ever filled with an empty dictionary, which serializes as an empty JSON object.
            /// </summary>
            public Dictionary<string, string> PathRedirects { get; set; }
        }

        /// <summary>
        /// Points to the machine-wide common application data folder plus a fixed subfolder, so
        /// every user account reads and writes the same file.
        /// </summary>
        public static string ConfigFilename {
            get {
                return Path.Combine(
                    Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Lornevik Software"),
                    S5_CONFIG_FILENAME
                );
            }
        }

        private static string BassDir {
            get {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        /// <summary>
        /// Relative segments here use backslashes, so these paths assume Windows separators.
        /// </summary>
        private static string LamePath {
            get {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Encoders\lame.exe");
            }
        }

        private static string ImageCacheRootPath {
            get {
                return HeliumGlobal.Instance.ImageCacheRootFolder;
            }
        }

        private static string CliConvPath {
            get {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Helium.Api\CliConv.exe");
            }
        }

        public static void CreateConfig() {
            var config = new ConfigurationParams {
                DataSource = new DataSource(),
                Host = new Host(),
                ApplicationPaths = new ApplicationPaths(),
                PathRedirects = new Dictionary<string, string>()
            };

            IConnection connection = ServiceLocator.Instance.Resolve<IConnection>();

            config.DataSource.Filename = connection.ConnectionData.Filename;
            config.DataSource.DatabaseName = connection.ConnectionData.Database;
            config.DataSource.DatabaseType = connection.DatabaseType;
            // A null password becomes an empty string before encryption, so the file always holds
            // an encrypted value.
            config.DataSource.Password = Helium.Api.Configuration.Encryption.SimpleEncryptDecrypt.Encrypt(connection.ConnectionData.Password ?? string.Empty);
            config.DataSource.PasswordFormat = PasswordFormat.Encrypted;
            config.DataSource.Port = connection.ConnectionData.Port;
            config.DataSource.ServerName = connection.ConnectionData.Server;
            config.DataSource.UserName = connection.ConnectionData.Username;

            config.ApplicationPaths.BassBinRootPath = BassDir;
            config.ApplicationPaths.LameExePath = LamePath;
            config.ApplicationPaths.CliConvPath = CliConvPath;
            // The fallback to an empty string keeps the key from being written as null when the
            // helper returns null.
            config.ApplicationPaths.ImageCacheRootPath = FileSystemHelper.IncludeTrailingBackslash(ImageCacheRootPath) ?? "";

            config.Host.Port = HeliumGlobal.Instance.WebservicePort;
            // SSL is always written as off, whatever the application settings are.
            config.Host.UseSsl = false;
            config.Host.ExtendedLogging = HeliumGlobal.Instance.LogRemoteCalls;

            var jsonString = JsonSerializer.Serialize(config);

            // CreateDirectory does nothing if the folder already exists, and it must run first
            // because WriteAllText fails when the folder is missing.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilename));
            File.WriteAllText(ConfigFilename, jsonString);
        }
    }
}
