/*
 * Builds the JSON settings file for a web service host from the current database connection and
 * application-wide settings. CreateConfig fills the nested private classes, which exist only to
 * shape the JSON, since their property names become the keys. It then serializes them with default
 * System.Text.Json options and writes the result under the machine-wide common application data
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.App.Classes.WSConfig;

public class WsConfig
{
	private const string S5_CONFIG_FILENAME = "remoteconfig.json";

	/// <summary>
	/// Recomputed on every read, so the path follows the current common application data folder.
	/// </summary>
	public static string ConfigFilename
	{
		get
		{
			var commonData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lornevik Software");
			return Path.Combine(commonData, S5_CONFIG_FILENAME);
		}
	}

	enum PasswordFormat
	{
		Plain,
		Encrypted
	}

	private class DataSource
	{
		public string DatabaseName { get; set; }
		/// <summary>
		/// Without a converter, System.Text.Json writes enums such as this and PasswordFormat as
		/// numbers, not names.
		/// </summary>
		public WeltaVan.DatabaseTypes DatabaseType { get; set; }
		public string Filename { get; set; }
		public string Password { get; set; }
		public PasswordFormat PasswordFormat { get; set; }
		public int Port { get; set; }
		public string ServerName { get; set; }
		public string UserName { get; set; }
		public bool SecureConnection { get; set; }
	}

	private class Host
	{
		public int Port { get; set; }
		public bool UseSsl { get; set; }
		public bool DebugMode { get; set; }
		public bool ExtendedLogging { get; set; }
	}

	private class ApplicationPaths
	{
		public string? WwwPath { get; set; }
		public string? AppRootPath { get; set; }
		public string BassBinRootPath { get; set; }
		public string LameExePath { get; set; }
		public string CliConvPath { get; set; }
		public string ImageCacheRootPath { get; set; }
	}

	private class ConfigurationParams
	{
		/// <summary>
		/// Init-only, so these can be set only in the object initializer inside CreateConfig.
		/// </summary>
		public DataSource DataSource { get; init; }
		public Host Host { get; init; }
		public ApplicationPaths ApplicationPaths { get; init; }
		public Dictionary<string, string> PathRedirects { get; set; }
	}

	private static string BassDir
	{
		get => AppDomain.CurrentDomain.BaseDirectory;
	}

	private static string LamePath
	{
		get => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Encoders\lame.exe");
	}

	private static string ImageCacheRootPath
	{
		get => HeliumGlobal.Instance.ImageCacheRootFolder;
	}

	private static string CliConvPath
	{
		get => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Helium.Api\CliConv.exe");
	}

	public static void CreateConfig()
	{
		var config = new ConfigurationParams
		{
			DataSource = new DataSource(),
			Host = new Host(),
			ApplicationPaths = new ApplicationPaths(),
			PathRedirects = new Dictionary<string, string>()
		};

		// Connection details come from whichever IConnection the service locator resolves.
		IConnection connection = ServiceLocator.Instance.Resolve<IConnection>();
		config.DataSource.Filename = connection.ConnectionData.Filename;
		config.DataSource.DatabaseName = connection.ConnectionData.Database;
		config.DataSource.DatabaseType = connection.DatabaseType;
		// A null password is encrypted as an empty string; PasswordFormat.Encrypted tells the
		// reader of the file to decrypt it.
		config.DataSource.Password = Helium.Api.Configuration.Encryption.SimpleEncryptDecrypt.Encrypt(connection.ConnectionData.Password ?? string.Empty);
		config.DataSource.PasswordFormat = PasswordFormat.Encrypted;
		config.DataSource.Port = connection.ConnectionData.Port;
		config.DataSource.ServerName = connection.ConnectionData.Server;
		config.DataSource.UserName = connection.ConnectionData.Username;

		config.ApplicationPaths.BassBinRootPath = BassDir;
		config.ApplicationPaths.LameExePath = LamePath;
		config.ApplicationPaths.CliConvPath = CliConvPath;
		// A trailing backslash is added so consumers can append file names directly; a null result
		// is written as an empty string.
		config.ApplicationPaths.ImageCacheRootPath = (FileSystemHelper.IncludeTrailingBackslash(ImageCacheRootPath) ?? "")!;

		config.Host.Port = HeliumGlobal.Instance.WebservicePort;
		// DebugMode, SecureConnection, WwwPath, AppRootPath and PathRedirects are never set here,
		// so they serialize as false, null or an empty object.
		config.Host.UseSsl = false;
		config.Host.ExtendedLogging = HeliumGlobal.Instance.LogRemoteCalls;

		string json = JsonSerializer.Serialize(config);

		// WriteAllText fails if the folder is missing; CreateDirectory does nothing when it
		// already exists.
		Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilename)!);
		// Any existing file is overwritten.
		File.WriteAllText(ConfigFilename, json);
	}
}
