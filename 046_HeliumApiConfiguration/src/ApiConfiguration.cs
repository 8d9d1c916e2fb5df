/*
 * Exposes a JSON configuration file as flat settings properties behind several interfaces. The
 * constructor expands a %PROGRAMDATA% token in the given path, then reads and deserializes the
 * file into a ConfigurationParams graph, and throws if the file is absent. Most properties forward
 * to the Host, ApplicationPaths or DataSource section of that graph. SetHost and SetDataSource
 * replace whole sections in memory only. SaveConfiguration serializes the current graph back to
 * the same path, creating its folder first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Helium.Api.Configuration.Encryption;
using Helium.Api.Configuration.Params;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Models.Json;
using Helium.Api.Models.Types;
using Helium.Dal.Core.Abstractions.Interfaces;
using Host = Helium.Api.Configuration.Params.Host;

namespace Helium.Api.Configuration;

public class ApiConfiguration : IApiConfiguration, IStreamerConfiguration, IConnectionData, Helium.Abstractions.Interfaces.IConnectionData, IApiConfigurationPersistence
{
    #region Field Declarations

    /// <summary>
    /// Path after %PROGRAMDATA% expansion. Loading and saving both use it, and
    /// ConfigurationDirectory is its directory part.
    /// </summary>
    private readonly string _configurationFileName;

    #endregion 

    #region Property Implementations

    public bool DebugMode {
        get => ConfigurationParams.Host.DebugMode;
        set => ConfigurationParams.Host.DebugMode = value;
    }
    public bool ExtendedLogging
    {
        get => ConfigurationParams.Host.ExtendedLogging;
        set => ConfigurationParams.Host.ExtendedLogging = value;
    }
    
    public int HostPort {
        get => ConfigurationParams.Host.Port;
        set => ConfigurationParams.Host.Port = value;
    }
    public bool HostUseSsl {
        get => ConfigurationParams.Host.UseSsl;
        set => ConfigurationParams.Host.UseSsl = value;
    }
    public CertificateSourceType HostCertificateSource {
        get => ConfigurationParams.Host.CertificateSource;
        set => ConfigurationParams.Host.CertificateSource = value;
    }
    public string HostCertificatePfxPath {
        get => ConfigurationParams.Host.CertificatePfxPath;
        set => ConfigurationParams.Host.CertificatePfxPath = value;
    }
    public string HostCertificatePassword {
        get
        {
            // The stored value is treated as ciphertext and decrypted with the default key, while
            // the setter stores whatever it is given unchanged. Null or empty stored text reads as
            // empty. Any decryption failure, such as text that is not Base64, also returns an
            // empty string instead of throwing.
            try
            {
                return SimpleEncryptDecrypt.Decrypt(ConfigurationParams.Host.CertificatePassword);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        set => ConfigurationParams.Host.CertificatePassword = value;
    }
    public string HostCertificateThumbprint {
        get => ConfigurationParams.Host.CertificateThumbprint;
        set => ConfigurationParams.Host.CertificateThumbprint = value;
    }
    public string ApplicationRootPath {
        get => ConfigurationParams.ApplicationPaths.AppRootPath;
        set => ConfigurationParams.ApplicationPaths.AppRootPath = value;
    }
    public string ApplicationBinPath {
        get => ConfigurationParams.ApplicationPaths.AppBinPath;
        set => ConfigurationParams.ApplicationPaths.AppBinPath = value;
    }
    public string WwwPath => ConfigurationParams.ApplicationPaths.WwwPath;

    public string ConfigurationDirectory => Path.GetDirectoryName(_configurationFileName);

    public string ImageCacheRootPath
    {
        // Falls back to the application root when no cache path is set. For example, a stored ""
        // with AppRootPath "/opt/app" reads as "/opt/app". Assigning an empty string restores the
        // fallback.
        get => string.IsNullOrEmpty(ConfigurationParams.ApplicationPaths.ImageCacheRootPath) ? ApplicationRootPath : ConfigurationParams.ApplicationPaths.ImageCacheRootPath;
        set => ConfigurationParams.ApplicationPaths.ImageCacheRootPath = value;
    }

    public string BassBinariesRootPath {
        get => ConfigurationParams.ApplicationPaths.BassBinRootPath;
        set => ConfigurationParams.ApplicationPaths.BassBinRootPath = value;
    }
    public string LameExePath {
        // An empty LameExePath falls back to the Bass binaries root, which is a directory rather
        // than a file path.
        get => string.IsNullOrEmpty(ConfigurationParams.ApplicationPaths.LameExePath) ? ConfigurationParams.ApplicationPaths.BassBinRootPath : ConfigurationParams.ApplicationPaths.LameExePath;
        set => ConfigurationParams.ApplicationPaths.LameExePath = value;
    }
    public string Filename {
        get => ConfigurationParams.DataSource.Filename;
        set => ConfigurationParams.DataSource.Filename = value;
    }
    public string Server {
        get => ConfigurationParams.DataSource.ServerName;
        set => ConfigurationParams.DataSource.ServerName = value;
    }
    public string Database {
        get => ConfigurationParams.DataSource.DatabaseName;
        set => ConfigurationParams.DataSource.DatabaseName = value;
    }
    public string Username {
        get => ConfigurationParams.DataSource.UserName;
        set => ConfigurationParams.DataSource.UserName = value;
    }
    public string Password {
        get {
            try {
                // PasswordFormat.Plain returns the stored text as is; any other format decrypts it
                // with the default key. A decryption failure yields an empty string. For
                // file-based databases the DataSource getter already returns empty, and Decrypt
                // maps that to empty too.
                return ConfigurationParams.DataSource.PasswordFormat == PasswordFormat.Plain
                    ? ConfigurationParams.DataSource.Password
                    : SimpleEncryptDecrypt.Decrypt(ConfigurationParams.DataSource.Password);
            }catch(Exception) {
                return string.Empty;
            }
        }
        set => ConfigurationParams.DataSource.Password = value;
    }
    public PasswordFormat PasswordFormat {
        get => ConfigurationParams.DataSource.PasswordFormat;
        set => ConfigurationParams.DataSource.PasswordFormat = value;
    }
    public int Port {
        get => ConfigurationParams.DataSource.Port;
        set => ConfigurationParams.DataSource.Port = value;
    }
    public int UserId {
        // Always reads as 1; assignments are discarded.
        get => 1;
        set {}
    }
    public bool SecureConnection {
        get => ConfigurationParams.DataSource.SecureConnection;
        set => ConfigurationParams.DataSource.SecureConnection = value;
    }
    /// <summary>
    /// These two live only on this instance, not in ConfigurationParams, so they are never loaded
    /// from or written to the file.
    /// </summary>
    public bool VerifyServerCertificate { get; set; }
    public string SslRootCertificate { get; set; }
    public Helium.Abstractions.Types.DatabaseTypes DatabaseType {
        get => ConfigurationParams.DataSource.DatabaseType;
        set => ConfigurationParams.DataSource.DatabaseType = value;
    }
    public Dictionary<string, string> PathRedirects {
        get => ConfigurationParams.PathRedirects;
        set => ConfigurationParams.PathRedirects = value;
    }
    public void LoadDatabaseSettings() {
    }

    #endregion Property Implementations

    #region Properties
    
    /// <summary>
    /// Backs every forwarding property, so it must be loaded before any of them is read.
    /// </summary>
    private ConfigurationParams ConfigurationParams { get; set; }

    #endregion 

    #region Constructors / Destructors

    public ApiConfiguration(string configurationFileName)
    {
        _configurationFileName = ExpandSpecialFolders(configurationFileName);
        LoadConfiguration();
    }

    #endregion 

    #region Methods

    private string ExpandSpecialFolders(string configurationFileName)
    {
        // The match is case-sensitive, so only the upper-case token is expanded. For example,
        // "%PROGRAMDATA%\App\api.json" with ProgramData = "C:\ProgramData" becomes
        // "C:\ProgramData\App\api.json". If the variable is unset, string.Replace gets null and
        // removes the token.
        return configurationFileName.Replace("%PROGRAMDATA%", Environment.GetEnvironmentVariable("ProgramData"));
    }

    private void LoadConfiguration()
    {
        if (File.Exists(_configurationFileName))
        {
            var serializedConfiguration = File.ReadAllText(_configurationFileName);
            // Uses the same ApiJsonOptions.Default as SaveConfiguration, so a saved file reads
            // back with identical serializer settings.
            ConfigurationParams = JsonSerializer.Deserialize<ConfigurationParams>(serializedConfiguration, ApiJsonOptions.Default);
        }
        else
            throw new Exception($"Could not load configuration file at: {_configurationFileName}.");
    }

    public void SaveConfiguration()
    {
        // Serializing happens before any disk access, so a serialization error leaves the existing
        // file untouched.
        var serializedConfiguration = JsonSerializer.Serialize(ConfigurationParams, ApiJsonOptions.Default);
        EnsureFolder(Path.GetDirectoryName(_configurationFileName));
        File.WriteAllText(_configurationFileName, serializedConfiguration);
    }

    /// <summary>
    /// Creates the directory and any missing parents, and skips a null path. Any failure, including
    /// the existence check, is rethrown with the path in the message and the original error as the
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
        } catch (Exception ex) {
            throw new Exception($"Unable to create folder: {path}", ex);
        }
    }

    public void SetHost(IHost host, out bool isHostChanged)
    {
        // Only a port difference counts as a change; SSL, logging or certificate edits leave
        // isHostChanged false. The comparison must run before the section is replaced.
        isHostChanged = ConfigurationParams.Host.Port != host.Port;
        
        // A Params.Host is stored by reference, so later changes to the caller's object show up
        // here. Any other IHost is copied field by field. The certificate password is copied as
        // given and decrypted only when read.
        ConfigurationParams.Host = host is not Params.Host source ? new Host
        {
            Port = host.Port,
            UseSsl = host.UseSsl,
            DebugMode = host.DebugMode,
            ExtendedLogging = host.ExtendedLogging,
            CertificateSource = host.CertificateSource,
            CertificatePfxPath = host.CertificatePfxPath,
            CertificatePassword = host.CertificatePassword,
            CertificateThumbprint = host.CertificateThumbprint,
        } : source;
    }

    public void SetDataSource(IDataSource dataSource)
    {
        // Follows the same rule as SetHost: a Params.DataSource is kept by reference, and anything
        // else is copied through its interface getters. PasswordFormat travels with Password so
        // the Password getter knows whether to decrypt.
        ConfigurationParams.DataSource = dataSource is not Params.DataSource source ? new Params.DataSource()
            {
                ServerName = dataSource.ServerName,
                DatabaseName = dataSource.DatabaseName,
                Filename = dataSource.Filename,
                UserName = dataSource.UserName,
                Password = dataSource.Password,
                PasswordFormat = dataSource.PasswordFormat,
                DatabaseType = dataSource.DatabaseType,
                Port = dataSource.Port,
                SecureConnection = dataSource.SecureConnection
            } : source;
    }

    #endregion 
}
