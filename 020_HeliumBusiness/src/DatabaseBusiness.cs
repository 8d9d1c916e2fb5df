/*
 * Gives the rest of the application one entry point for database checks, creation, upgrade,
 * backup, restore and listing. Nearly every public method builds a new repository, makes one call
 * on it and disposes it at the end of a using block, so no repository or connection is kept
 * between calls. Most calls go through CreateDal, while creation, upgrade checks and status bar
 * data use their own repository types. Some methods turn exceptions into false plus a message, or
 * into an empty status bar object. The SQL Server backup and restore also move or copy the backup
 * file on disk around the repository call.
 */
using Helium.App.Dal.Helpers;
using Helium.App.Dal.Repositories;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.Business.Helpers;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories;
using Helium.Dal.Repositories;
using Helium.Abstractions.Types;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Core.Utils;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.Business
{
  public class DatabaseBusiness : IDatabaseBusiness
  {
    private readonly ICreateDatabaseHelper createDatabaseHelper;
    private readonly IDatabaseHelpers databaseHelpers;
    /// <summary>
    /// Passed to ConnectionFactory for each new connection and to every repository built here, so
    /// all of them work against the database these properties describe.
    /// </summary>
    private readonly IConnectionProps connectionProps;
    private readonly IImLog logger;
    private readonly IFromGenerator fromGenerator;

    public DatabaseBusiness(ICreateDatabaseHelper createDatabaseHelper, IDatabaseHelpers databaseHelpers, IConnectionProps connectionProps, IImLog logger, IFromGenerator fromGenerator)
    {
      this.createDatabaseHelper = createDatabaseHelper;
      this.databaseHelpers = databaseHelpers;
      this.connectionProps = connectionProps;
      this.logger = logger;
      this.fromGenerator = fromGenerator;
    }

    /// <summary>
    /// Returns a new DatabaseRepository with its own new connection on every read. The caller owns
    /// it and must dispose it, which each use in this class does through using, so reading the
    /// property twice gives two independent repositories.
    /// </summary>
    private DatabaseRepository CreateDal
    {
      get
      {
        return new DatabaseRepository(ConnectionFactory.CreateConnection(connectionProps), logger, HeliumGlobal.Instance, connectionProps, fromGenerator);
      }
    }

    public bool IsValidDatabase(IConnectionData cd)
    {
      using (var dal = CreateDal)
      {
        return dal.IsValidDatabase(cd);
      }
    }

    public bool IsOldDatabase(IConnectionData cd)
    {
      using (var dal = CreateDal)
      {
        return dal.IsOldDatabase(cd);
      }
    }

    /// <summary>
    /// Any exception is logged as a warning with the database type and file name, and ends as false
    /// with the exception text in message. This includes one thrown while building the repository
    /// or its connection.
    /// </summary>
    public bool IsValidImportDatabase(IConnectionData cd, out string message)
    {
      try
      {
        using (var dal = CreateDal)
        {
          return dal.IsValidImportDatabase(cd, out message);
        }
      }
      catch (Exception ex)
      {
        logger?.Warning($"IsValidImportDatabase: {ex.Message}. dt:{cd.DatabaseType}, file:{cd.Filename}");
        message = ex.Message;
        return false;
      }
    }

    /// <summary>
    /// Unlike IsValidImportDatabase, exceptions from this check are not caught and reach the
    /// caller.
    /// </summary>
    public bool IsValidNeonDatabase(IConnectionData cd, out string message)
    {
      using (var dal = CreateDal)
      {
        return dal.IsValidNeonDatabase(cd, out message);
      }
    }

    public void TryConnect(IConnectionData cd)
    {
      using (var dal = CreateDal)
      {
        dal.TryConnect(cd);
      }
    }

    public async Task<bool> CheckIfDatabaseExistsAsync(IConnectionData cd, string databaseName)
    {
      // The using declaration disposes the repository when the method scope ends, which is after
      // the awaited check completes, so the repository stays alive for the whole query.
      using var dal = CreateDal;
      return await dal.CheckIfDatabaseExistsAsync(cd, databaseName);
    }

    /// <summary>
    /// Any failure, including a connection that cannot be opened, is logged as an error and
    /// reported as false.
    /// </summary>
    public bool ConnectTestToDatabase(IConnectionData cd)
    {
      try
      {
        using (var dal = CreateDal)
        {
          return dal.ConnectTestToDatabase(cd);
        }
      }
      catch (Exception ex)
      {
        logger.Error("ConnectTest failed", ex, false);
        return false;
      }
    }

    public void CreateDatabase(IConnectionData cd, bool saveToSettings = false)
    {
      logger.Warning("CreateDatabase1");
      logger.Warning("CreateDatabase2");
      logger.Warning("CreateDatabase3");
      // createDatabaseHelper is a single injected instance that is also handed to the upgrade
      // repository, so this assignment must come before the repository is built and also affects
      // NeedsUpgrade and UpgradeDatabase.
      createDatabaseHelper.DatabaseType = cd.DatabaseType;
      logger.Warning("CreateDatabase4");
      using (var dal = new CreateDatabaseRepository(createDatabaseHelper, databaseHelpers, HeliumGlobal.Instance, connectionProps, logger, fromGenerator))
      {
        logger.Warning("CreateDatabase5");
        // The repository is always called with false here; saveToSettings only decides whether the
        // connection data is stored and written to the settings file after creation.
        dal.CreateDatabase(cd, false);
        logger.Warning("CreateDatabase6");
        if (saveToSettings)
        {
          var manager = ConnectionDataManager.Instance;
          // The cast requires cd to be the concrete Helium.Models.ConnectionData; any other
          // IConnectionData throws InvalidCastException at this point, after the database already
          // exists.
          manager.ConnectionData = (Helium.Models.ConnectionData)cd;
          var filename = TalrofenHelpers.DatabaseSettingsFile;
          manager.SaveToFile(filename);
        }
      }
    }

    /// <summary>
    /// Follows the same steps as CreateDatabase, but asks only for an empty PostgreSQL database and
    /// never saves settings.
    /// </summary>
    public void CreateEmptyPostgreDatabase(IConnectionData cd)
    {
      logger.Warning("CreateEmptyPostgreDatabase1");
      logger.Warning("CreateEmptyPostgreDatabase2");
      logger.Warning("CreateEmptyPostgreDatabase3");
      createDatabaseHelper.DatabaseType = cd.DatabaseType;
      logger.Warning("CreateEmptyPostgreDatabase4");
      using (var dal = new CreateDatabaseRepository(createDatabaseHelper, databaseHelpers, HeliumGlobal.Instance, connectionProps, logger, fromGenerator))
      {
        logger.Warning("CreateEmptyPostgreDatabase5");
        dal.CreateEmptyPostgreDatabase(cd);
        logger.Warning("CreateEmptyPostgreDatabase6");
      }
    }

    public bool NeedsUpgrade(IConnectionData cd)
    {
      // Uses UpgradeDatabaseRepository with a new connection and the shared createDatabaseHelper,
      // whose DatabaseType CreateDatabase and CreateEmptyPostgreDatabase set.
      using (var dal = new UpgradeDatabaseRepository(ConnectionFactory.CreateConnection(connectionProps), HeliumGlobal.Instance, createDatabaseHelper, connectionProps, logger, fromGenerator))
      {
        return dal.NeedsUpgrade(cd);
      }
    }

    public void UpgradeDatabase(IConnectionData cd)
    {
      // The connection has its own using block, so it is disposed right after the repository
      // whatever the repository does with it on disposal.
      using (var connection = ConnectionFactory.CreateConnection(connectionProps))
      using (var dal = new UpgradeDatabaseRepository(connection, HeliumGlobal.Instance, createDatabaseHelper, connectionProps, logger, fromGenerator))
      {
        dal.UpgradeDatabase(cd);
      }
    }

    public bool IsOldSqlServerEngine(IConnectionData cd)
    {
      using (var dal = CreateDal)
      {
        return dal.IsOldSqlServerEngine(cd);
      }
    }

    public bool DeleteSqlServerDatabase(IConnectionData cd)
    {
      using (var dal = CreateDal)
      {
        return dal.DeleteSqlServerDatabase(cd);
      }
    }

    public bool DeleteMySqlDatabase(IConnectionData cd)
    {
      using (var dal = CreateDal)
      {
        return dal.DeleteMySqlDatabase(cd);
      }
    }

    public bool DeletePostgreSqlDatabase(IConnectionData cd)
    {
      using (var dal = CreateDal)
      {
        return dal.DeletePostgreSqlDatabase(cd);
      }
    }

    public bool TblVersionExists()
    {
      using (var dal = CreateDal)
      {
        return dal.TblVersionExists();
      }
    }

    public bool BackupSqlServerDatabaseEx(string backupPath, string rootPath, string bakName, IImLog log, out string result)
    {
      using (var dal = CreateDal)
      {
        // On success result is used as the source path, and the file is moved to rootPath joined
        // with bakName by the elevated helper. Example: rootPath C:\b and bakName db.bak give
        // C:\b\db.bak. True means the backup succeeded and launching the move threw nothing; the
        // helper's exit code is only logged. result keeps the first path after the move.
        if (dal.BackupSqlServerDatabaseEx(backupPath, out result))
        {
          // move from temp folder to latest zip-folder
          var destName = Path.Combine(rootPath, bakName);
          var (hasException, _) = ElevatedCommandResolver.MoveFile(result, destName, log);
          return !hasException;
        }
        return false;
      }
    }

    public async Task<string?> GetMsSqlBackupPathAsync()
    {
      using var dal = CreateDal;
      return await dal.GetMsSqlBackupPathAsync();
    }

    public string BackupMySqlDatabase(string rootPath, string? mySqlToolsPath = null)
    {
      using (var dal = CreateDal)
      {
        return dal.BackupMySqlDatabase(rootPath, mySqlToolsPath);
      }
    }

    public void CheckpointSqLiteDatabase()
    {
      using (var dal = CreateDal)
      {
        dal.CheckpointSqLiteDatabase();
      }
    }

    public bool ValidateDatabase(out string errorMessage)
    {
      using (var dal = CreateDal)
      {
        return dal.ValidateDatabase(out errorMessage);
      }
    }

    public bool ValidateDatabaseForSpecificConnection(IConnectionData cd, out string errorMessage)
    {
      using (var dal = CreateDal)
      {
        return dal.ValidateDatabaseForSpecificConnection(cd, out errorMessage);
      }
    }

    public bool ValidateSqlServerDatabase()
    {
      using (var dal = CreateDal)
      {
        return dal.ValidateSqlServerDatabase();
      }
    }

    public bool TestMySqlConnection(IConnectionData cd, out string errorMessage, out bool databaseExists)
    {
      using (var dal = CreateDal)
      {
        return dal.TestMySqlConnection(cd, out errorMessage, out databaseExists);
      }
    }

    public bool RestoreMySqlDatabase(IConnectionData cd, string dbFile, Action<int> progressFunc, out string errorMessage, string? mySqlToolsPath = null)
    {
      using (var dal = CreateDal)
      {
        return dal.RestoreMySqlDatabase(cd, dbFile, progressFunc, out errorMessage, mySqlToolsPath);
      }
    }

    public bool TestSqlServerConnection(IConnectionData cd, out string errorMessage, out bool databaseExists)
    {
      // Calls a static repository method directly, so no repository instance or connection from
      // connectionProps is created.
      return DatabaseRepository.TestSqlServerConnection(cd, out errorMessage, out databaseExists);
    }

    /// <summary>
    /// The backup is copied into destFolder first unless it is already there, replacing any file of the same name, and the
    /// restore reads that copy. Copy errors are not caught and will throw.
    /// </summary>
    public bool RestoreSqlServerDatabaseX(string destFolder, IConnectionData cd, string backupFile, string restoreRoot, out string errorMessage)
    {
      var bakName = Path.GetFileName(backupFile);
      var newName = Path.Combine(destFolder, bakName);
      // Full paths are compared case-insensitively, so a relative or differently cased spelling of
      // the same file counts as equal and the file is not deleted and then copied onto itself.
      // Example: D:\Bak\x.bak with destFolder d:\bak skips the copy.
      if (!string.Equals(Path.GetFullPath(backupFile), Path.GetFullPath(newName), StringComparison.OrdinalIgnoreCase))
      {
        if (File.Exists(newName))
        {
          File.Delete(newName);
        }

        File.Copy(backupFile, newName);
      }

      // Only the repository part is guarded here: an exception there becomes false with its text
      // in errorMessage.
      try
      {
        using (var dal = CreateDal)
        {
          return dal.RestoreSqlServerDatabaseX(destFolder, cd, newName, out errorMessage);
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
        return false;
      }
    }

    public string CheckMySqlStatus(IImLog log)
    {
      using (var dal = CreateDal)
      {
        return dal.CheckMySqlStatus();
      }
    }

    public IEnumerable<string> GetSqlServerDatabases(IConnectionData connectionData)
    {
      using (var dal = CreateDal)
      {
        return dal.GetSqlServerDatabases(connectionData);
      }
    }

    /// <summary>
    /// Uses GeneralRepository with its own new connection.
    /// </summary>
    public StatusBarHelper StatusbarData()
    {
      try
      {
        using (var dal = new GeneralRepository(ConnectionFactory.CreateConnection(connectionProps), HeliumGlobal.Instance, connectionProps, logger, fromGenerator))
        {
          return dal.StatusbarData;
        }
      }
      catch (DbException ex)
      {
        logger.Warning("Unable to get statusbar data: " + ex.Message);
        return new StatusBarHelper();
      }
      catch (Exception e)
      {
        logger.Error("Unable to get statusbar data: " + e.Message, e, false);
        return new StatusBarHelper();
      }
    }

    public IEnumerable<string> GetMySqlDatabases(IConnectionData connectionData)
    {
      using (var dal = CreateDal)
      {
        return dal.GetMySqlDatabases(connectionData);
      }
    }

    public IEnumerable<string> GetPostgreSqlDatabases(IConnectionData connectionData)
    {
      using (var dal = CreateDal)
      {
        return dal.GetPostgreSqlDatabases(connectionData);
      }
    }

    public bool BackupPostgreDatabase(string rootPath, out string errorMessage)
    {
      // Set first so errorMessage holds a value on every path. On an exception it gets the
      // exception text, and control falls through to return false.
      errorMessage = string.Empty;
      try
      {
        using (var dal = CreateDal)
        {
          return dal.BackupPostgreDatabase(rootPath, out errorMessage);
        }
      }
      catch (Exception ex)
      {
        logger.Error("BackupPostgre failed", ex, false);
        errorMessage = ex.Message;
      }
      return false;
    }

    public bool TestPostgreConnection(IConnectionData cd, out string errorMessage, out bool databaseExists)
    {
      using (var dal = CreateDal)
      {
        return dal.TestPostgreConnection(cd, out errorMessage, out databaseExists);
      }
    }

    public bool RestorePostgreDatabase(IConnectionData cd, string dbFile, out string errorMessage)
    {
      using (var dal = CreateDal)
      {
        return dal.RestorePostgreDatabase(cd, dbFile, out errorMessage);
      }
    }

    public async Task<List<string>> GetFilesFromMediaMonkey(string filename)
    {
      using var dal = CreateDal;
      return await DatabaseRepository.GetFilesFromMediaMonkey(filename);
    }

    public async Task<(Dictionary<int, string> playlists, Dictionary<int, List<string>> playlist_songs)> GetPlaylistsFromMediaMonkey(string filename)
    {
      using var dal = CreateDal;
      return await DatabaseRepository.GetPlaylistsFromMediaMonkey(filename);
    }
  }
}
