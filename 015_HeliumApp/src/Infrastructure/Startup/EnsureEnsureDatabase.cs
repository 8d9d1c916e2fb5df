/*
 * Makes sure a usable library database is configured before the rest of startup. Init asks
 * ShouldCreateDatabase whether the saved settings point to a reachable database that has a version
 * table. If not, or if the last import failed, it either adopts an existing SQLite streamer
 * database or creates a new default SQLite database. In both branches the shared IConnectionData
 * instance is filled and passed to ConnectionDataManager and the recent-database list.
 */
using System;
using System.IO;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.App.Dal.Helpers;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Interfaces;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;
using Helium.Abstractions.Types;

namespace Helium.App.Infrastructure.Startup
{
	public class EnsureEnsureDatabase : IEnsureDatabase
	{
		private readonly Func<IDatabaseBusiness> _databaseBusiness;
		private readonly ICreateDatabaseBusiness _createDatabaseBusiness;
		private readonly IRecentDatabase _recentDatabase;
		private readonly IImLog _logger;
		private readonly IConnectionData _connectionData;

		public EnsureEnsureDatabase(Func<IDatabaseBusiness> databaseBusiness, ICreateDatabaseBusiness createDatabaseBusiness,
							IRecentDatabase recentDatabase, IImLog logger, IConnectionData connectionData)
		{
			_databaseBusiness = databaseBusiness;
			_createDatabaseBusiness = createDatabaseBusiness;
			_recentDatabase = recentDatabase;
			_logger = logger;
			_connectionData = connectionData;
		}

		public void Init()
		{
			_logger.Debug("Ensure database.");
			bool shouldCreateDatabase;

			try
			{
				shouldCreateDatabase = ShouldCreateDatabase();
			}
			catch (Exception exception)
			{
				// Any exception during the check counts as needing a new database, so a broken
				// setup leads to creation instead of a failed start.
				_logger.Error($"Error in ShouldCreateDatabase.", exception);
				shouldCreateDatabase = true;
			}

			_logger.Info("Database should be created: " + shouldCreateDatabase);
			// A failed last import forces this branch even when the current database passes the
			// check.
			if (shouldCreateDatabase || HeliumGlobal.Instance.LastImportFailed)
			{
				var data = GeneralAppHelpers.GetStreamerConnectionData();
				var exists = data.StreamerDbExists;
				var streamerConnectionData = data.StreamerConnectionData;
				// The streamer database is adopted only when it exists, the version is premium, it
				// is SQLite and the streamer option is on. Otherwise a new default database is
				// created.
				if (exists && GeneralAppHelpers.IsPremiumVersion &&
					streamerConnectionData.DatabaseType == DatabaseTypes.SQLite && HeliumGlobal.Instance.UseStreamerConnection)
				{
					_logger.Info("Streamer found: ");
					_connectionData.Filename = streamerConnectionData.Filename;
					_connectionData.DatabaseType = streamerConnectionData.DatabaseType;
					_connectionData.Database = streamerConnectionData.Database;
					_connectionData.Server = streamerConnectionData.Server;
					_connectionData.Port = streamerConnectionData.Port;
					_connectionData.Password = streamerConnectionData.Password;
					_connectionData.Username = streamerConnectionData.Username;
					// The cast requires the injected IConnectionData to be a
					// Helium.Models.ConnectionData. This branch has no catch, so any exception
					// here reaches Run's handler.
					ConnectionDataManager.Instance.ConnectionData = (Helium.Models.ConnectionData)_connectionData;
					// Only this branch writes the settings file here. The create branch sets
					// ConnectionDataManager without saving.
					ConnectionDataManager.Instance.SaveToFile(TalrofenHelpers.DatabaseSettingsFile);
					_recentDatabase.AddRecentDatabase(_connectionData);
				}
				else
				{
					try
					{
						var connectionProps = ServiceLocator.Instance.Resolve<IConnectionProps>();

						_logger.Info($"Creating new database. Use lic: {connectionProps.UseLicense}");
						SplashScreenHelper.ShowText(TranslationHelper.GetString("CreateingDatabase"));

						var generator = ServiceLocator.Instance.Resolve<IFromGenerator>();
						var connectionData = _createDatabaseBusiness.CreateNewDefaultDatabase(connectionProps, _logger, generator);

						_connectionData.Filename = connectionData.Filename;
						_connectionData.DatabaseType = DatabaseTypes.SQLite;
						_logger.Info($"New database being used: {_connectionData.Filename}");

						ConnectionDataManager.Instance.ConnectionData = (Helium.Models.ConnectionData)_connectionData;
						_recentDatabase.AddRecentDatabase(_connectionData);
					}
					catch (Exception exception)
					{
						_logger.Error($"Unable to create database.", exception);
						MessageBox.Show($"Unable to create database: {exception.Message}");
						// After the message, Init returns without clearing LastImportFailed, and
						// startup continues.
						return;
					}
				}

				// Cleared only after a database has been adopted or created.
				HeliumGlobal.Instance.LastImportFailed = false;
			}
		}

		/// <summary>
		/// Returns true when a new database is needed. The checks run in order: the settings file
		/// is missing or unreadable, the database is not SQLite without premium, the SQLite file is
		/// missing, the connection test fails, or the version table is absent. As a side effect, it
		/// loads the settings into ConnectionDataManager.Instance.
		/// </summary>
		private bool ShouldCreateDatabase()
		{
			var logger = ServiceLocator.Instance.Log;
			logger.Info("SC1");
			if (!File.Exists(TalrofenHelpers.DatabaseSettingsFile))
			{
				return true;
			}
			logger.Info("SC2");
			var connectionDataManager = ConnectionDataManager.Instance;
			try
			{
				connectionDataManager.LoadFromFile(TalrofenHelpers.DatabaseSettingsFile);
				if (!GeneralAppHelpers.IsPremiumVersion && connectionDataManager.ConnectionData.DatabaseType != DatabaseTypes.SQLite)
				{
					return true;
				}
			}
			catch
			{
				return true;
			}
			logger.Info("SC3");
			if (connectionDataManager.ConnectionData.DatabaseType == DatabaseTypes.SQLite && !File.Exists(connectionDataManager.ConnectionData.Filename))
			{
				return true;
			}
			logger.Info("SC4");
			if (!_databaseBusiness().ConnectTestToDatabase(connectionDataManager.ConnectionData))
			{
				return true;
			}
			// A reachable database without the version table is treated as not yet set up.
			var val = !_databaseBusiness().TblVersionExists();
			logger.Info("SC5 " + val);
			return val;
		}
	}
}
