/*
 * Builds a backup archive from a unique temporary folder. The selected parts (user settings files,
 * a database copy or dump, the picture folders and the scripts folder) are copied into that
 * folder, an index.json describing the backup is written next to them, and the folder is zipped to
 * the destination file. The shared static _backupHolder collects the flags and the database file
 * name as the steps run, and _cliMode decides whether messages go to the console or to dialogs.
 * Both are static, so overlapping calls would share them. The database step picks its helper from
 * the current connection's DatabaseType.
 */
using System.IO.Compression;
using System.Text.Json;
using Helium.App.Dal.Helpers;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using ConnectionData = Helium.Models.ConnectionData;
using Helium.App.Types;
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Abstractions.Types;

namespace Helium.App.Features.Backup;

public static class BackupService
{
    /// <summary>
    /// Serialized into index.json at the end of each backup. The database helpers set
    /// LocalDatabaseName. Nothing in this class resets it, so a call that skips the database keeps
    /// any earlier value.
    /// </summary>
    private static readonly BackupHolder _backupHolder = new();

    private static readonly Abstractions.Interfaces.IImLog _log = ServiceLocator.Instance.Log;

    private static readonly IDatabaseBusiness _databaseBusiness = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();

    /// <summary>
    /// Read by every helper that reports a message. Each PerformBackupAsync call overwrites it
    /// before any step runs.
    /// </summary>
    private static bool _cliMode;

    /// <summary>
    /// Each step runs in its own try block, so one failed part is only logged and the rest still go
    /// into the archive; the method returns false when the PostgreSQL path is missing or the
    /// archive cannot be created.
    /// </summary>
    public static async Task<bool> PerformBackupAsync(string destFile, bool userSettings, bool database,
        bool pictures, bool scripts, string postgrePath, bool cliMode = false, string? mysqlPath = null)
    {
        _cliMode = cliMode;

        var rootPath = HeliumGlobal.Instance.TempPath;
        // A fresh GUID subfolder starts empty, so the File.Copy calls below, which do not
        // overwrite, only collide when two source files share a name.
        var guid = Guid.NewGuid();
        rootPath = Path.Combine(rootPath, guid.ToString());
        Directory.CreateDirectory(rootPath);

        _ = Path.Combine(TalrofenHelpers.AppRootFolder, "db.json"); // DB file

        var connectionDataManager = ConnectionDataManager.Instance;
        // The "as" cast leaves ConnectionData null if the manager holds a different ConnectionData
        // type.
        _backupHolder.ConnectionData = connectionDataManager.ConnectionData as ConnectionData;
        _backupHolder.UserSettings = userSettings;
        _backupHolder.Database = database;
        _backupHolder.Pictures = pictures;
        _backupHolder.Scripts = scripts;

        // User Settings
        try
        {
            _log.Info("Backup: User settings");
            if (userSettings)
            {
                BackupUserSettings(rootPath);
            }
        }
        catch (Exception ex)
        {
            _log.Error("Exception: " + ex.Message);
        }

        // This check ignores the database flag, so a PostgreSQL connection with an empty bin path
        // stops the backup even when the database is not selected. It runs after user settings
        // were already copied, and no archive is made.
        if (connectionDataManager.ConnectionData.DatabaseType == DatabaseTypes.PostgreSQL &&
            string.IsNullOrEmpty(postgrePath))
        {
            MessageBoxWindow.ShowMessage("PostgreSQL bin path not specified", "");
            return false;
        }

        // Database
        try
        {
            _log.Info("Backup: Database");
            if (database)
            {
                // BackupDatabaseAsync catches its own exceptions and shows them, so this catch
                // seldom fires for database failures.
                await BackupDatabaseAsync(rootPath, postgrePath, mysqlPath);
            }
        }
        catch (Exception ex)
        {
            _log.Error("Exception: " + ex.Message);
        }

        // Pictures
        try
        {
            _log.Info("Backup: Pictures");

            if (pictures)
            {
                BackupPictures(rootPath);
            }
        }
        catch (Exception ex)
        {
            _log.Error("Exception: " + ex.Message);
        }

        // Scripts
        try
        {
            _log.Info("Backup: Scripts");

            if (scripts)
            {
                BackupScripts(rootPath);
            }
        }
        catch (Exception ex)
        {
            _log.Error("Exception: " + ex.Message);
        }

        // Backup holder JSON
        var res = JsonSerializer.Serialize(_backupHolder, (JsonSerializerOptions?)null);
        await File.WriteAllTextAsync(Path.Combine(rootPath, "index.json"), res);

        // Zip all the things!
        try
        {
            _log.Info("Backup: Compress");
            // Only a compression failure makes the method return false. Failures in the earlier
            // steps were only logged.
            CompressBackup(destFile, rootPath, database, _log);
        }
        catch (Exception ex)
        {
            _log.Error("Exception: " + ex.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Files are flattened into rootPath by file name only, and listed files that do not exist are
    /// skipped. If two paths share a file name, the second copy throws, and the caller's catch ends
    /// the remaining settings copies.
    /// </summary>
    private static void BackupUserSettings(string rootPath)
    {
        var userSettingsFiles = GeneralAppHelpers.GetBackupFiles();
        foreach (var file in userSettingsFiles)
        {
            // Ok, get the filename only
            var destFile = Path.GetFileName(file);

            // Add the rootpath
            destFile = Path.Combine(rootPath, destFile);

            if (File.Exists(file))
            {
                File.Copy(file, destFile);
            }
        }
    }

    /// <summary>
    /// Dispatches on DatabaseType. Types without a case copy nothing. FileNotFoundException, such
    /// as the one thrown by the MySQL helper, is shown as a plain message. Any other exception is
    /// shown as an error, and neither is rethrown to PerformBackupAsync.
    /// </summary>
    private static async Task BackupDatabaseAsync(string rootPath, string postgrePath, string? mysqlPath = null)
    {
        var connectionDataManager = ConnectionDataManager.Instance;
        var res = string.Empty;

        try
        {
            switch (connectionDataManager.ConnectionData.DatabaseType)
            {
                case DatabaseTypes.SQLite:
                    BackupSqLiteDatabase(rootPath, connectionDataManager);
                    break;

                case DatabaseTypes.SQLServer:
                    res = await BackupSqlServerDatabase(rootPath, connectionDataManager, _log);
                    break;

                case DatabaseTypes.MySQL:
                    BackupMySqlDatabase(rootPath, connectionDataManager, mysqlPath);
                    break;

                case DatabaseTypes.PostgreSQL:
                    if (!BackupPostgreSqlDatabase(rootPath, postgrePath, connectionDataManager, res)) return;
                    break;
            }
        }
        catch (FileNotFoundException fnf)
        {
            _log.Warning("BackupDatabaseAsync: " + fnf.Message);
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                if (_cliMode)
                {
                    Console.WriteLine(fnf.Message);
                }
                else
                {
                    MessageBoxWindow.ShowMessage(fnf.Message, "Backup");
                }
            });
        }
        catch (Exception ex)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                if (_cliMode)
                {
                    Console.WriteLine($"General exception: {ex.Message}");
                }
                else
                {
                    MessageBoxWindow.ShowErrorMessage("Backup", ex);
                }
            });
        }
    }

    /// <summary>
    /// Validation runs on the UI thread because it may show a message box, and the closure copies
    /// the results back out. Returns true when validation fails, which makes the caller return.
    /// Returns false after the dump was attempted.
    /// </summary>
    private static bool BackupPostgreSqlDatabase(string rootPath, string postgrePath,
        ConnectionDataManager connectionDataManager, string res)
    {
        var valid = false;
        var pgpath = string.Empty;
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            pgpath = postgrePath;
            valid = ValidatePostgre(postgrePath);
        });
        if (!valid) return true;

        // The validated path is stored globally before the business layer is asked to dump the
        // database.
        HeliumGlobal.Instance.PostgrePath = pgpath;

        var database = connectionDataManager.ConnectionData.Database;
        // For PostgreSQL this is the bare database name. The other helpers store "name.sql"
        // (MySQL), the .bak file name (SQL Server) or the full path of the copied file (SQLite).
        _backupHolder.LocalDatabaseName = database;

        if (!_databaseBusiness.BackupPostgreDatabase(rootPath, out res))
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                if (_cliMode) Console.WriteLine("PostgreSQL backup: " + res);
            });
        }

        return false;
    }

    private static void BackupMySqlDatabase(string rootPath, ConnectionDataManager connectionDataManager, string? mysqlPath)
    {
        // The FileNotFoundException thrown here is caught by BackupDatabaseAsync and shown to the
        // user there.
        if (!ValidateMySql(mysqlPath)) throw new FileNotFoundException("mysqldump.exe not found. Please check the MySQL tools path in Database Options.");

        HeliumGlobal.Instance.MySqlToolsPath = mysqlPath!;

        var database = connectionDataManager.ConnectionData.Database;
        // For a database named "music", index.json records "music.sql".
        _backupHolder.LocalDatabaseName = database + ".sql";

        var res = _databaseBusiness.BackupMySqlDatabase(rootPath, mysqlPath!);
        if (_cliMode) Console.WriteLine("MySQL backup: " + res);
    }

    /// <summary>
    /// A null or empty path passes. Otherwise the folder must contain mysqldump.exe, and a message
    /// is shown before returning false.
    /// </summary>
    private static bool ValidateMySql(string? mysqlPath)
    {
        if (string.IsNullOrEmpty(mysqlPath)) return true;

        if (!File.Exists(Path.Combine(mysqlPath, "mysqldump.exe")))
        {
            if (_cliMode)
                Console.WriteLine("mysqldump.exe not found. Please check your MySQL tools path.");
            else
                System.Windows.MessageBox.Show("mysqldump.exe not found. Please check your MySQL tools path.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Asks the server for its native backup folder, appends a trailing backslash, and has the
    /// business layer write "&lt;database&gt;.bak" there and bring it into rootPath. The resulting
    /// path comes back through the out parameter.
    /// </summary>
    private static async Task<string> BackupSqlServerDatabase(string rootPath,
        ConnectionDataManager connectionDataManager, Abstractions.Interfaces.IImLog log)
    {
        // Call SQL Server to backup & zip:
        var result = "";

        var SQLServerBakName = connectionDataManager.ConnectionData.Database + ".bak";
        log.Info("SQLServerBakName: " + SQLServerBakName);
        // BackupSqlServerDatabaseEx and GetMsSqlBackupPathAsync need the concrete DatabaseBusiness
        // type. Any other implementation makes dbBiz null, and the call throws a
        // NullReferenceException that BackupDatabaseAsync catches.
        var dbBiz = _databaseBusiness as DatabaseBusiness;
        var serverBackupPath = await dbBiz!.GetMsSqlBackupPathAsync();
        var serverBackupFolder = FileSystemHelper.IncludeTrailingBackslash(serverBackupPath);
        log.Info("NativeBackupPath: " + serverBackupFolder);
        var SQLbackupRes = dbBiz.BackupSqlServerDatabaseEx(serverBackupFolder, rootPath,
            SQLServerBakName, log, out result);
        log.Info($"SQLbackupRes: {SQLbackupRes}");
        if (!SQLbackupRes)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                if (_cliMode) Console.WriteLine("SQL Server backup: " + result);
            });
        }

        // Set even when the backup reported failure, from whatever path string came back. For a
        // database named "music" with a successful result, this would be "music.bak".
        _backupHolder.LocalDatabaseName = Path.GetFileName(result);
        log.Info("SQLServerLocalDbName: " + _backupHolder.LocalDatabaseName);
        return result;
    }

    /// <summary>
    /// The checkpoint runs first so that pending SQLite WAL content is in the main database file
    /// before that single file is copied.
    /// </summary>
    private static void BackupSqLiteDatabase(string rootPath, ConnectionDataManager connectionDataManager)
    {
        // Do a WAL checkpoint before backup
        _databaseBusiness.CheckpointSqLiteDatabase();

        // Database (with filename)
        var sqliteFilename = Path.GetFileName(connectionDataManager.ConnectionData.Filename);

        // Dest name
        var dest = Path.Combine(rootPath, sqliteFilename);

        File.Copy(connectionDataManager.ConnectionData.Filename, dest);

        // Unlike the other database types, this stores the full path inside the temporary folder,
        // for example rootPath\lib.db for a source file named lib.db.
        _backupHolder.LocalDatabaseName = dest;
    }

    /// <summary>
    /// Requires pg_dump.exe directly inside postgrePath. A message is shown before returning false.
    /// </summary>
    private static bool ValidatePostgre(string postgrePath)
    {
        var pgDumpPath = Path.Combine(postgrePath, "pg_dump.exe");
        if (!File.Exists(pgDumpPath))
        {
            if (_cliMode)
                Console.WriteLine("pg_dump.exe not found. Please check your Postgre path.");
            else
                System.Windows.MessageBox.Show("pg_dump.exe not found. Please check your Postgre path.");
            return false;
        }

        var passwordfile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            @"postgresql\pgpass.conf");

        return true;
    }

    private static void BackupPictures(string rootPath)
    {
        // All images (album, label & artist) can be found in:
        // HeliumGlobal.Instance.AlbumImageFolder
        // HeliumGlobal.Instance.ArtistImageFolder
        // HeliumGlobal.Instance.LabelImageFolder
        var piRoot = Path.Combine(rootPath, "pictures");
        // Each image folder lands in its own subfolder under "pictures", so files with equal names
        // in different image folders do not collide.
        Directory.CreateDirectory(piRoot);

        var albumPath = Path.Combine(piRoot, "Album Pictures");
        var artistPath = Path.Combine(piRoot, "Artist Pictures");
        var labelPath = Path.Combine(piRoot, "Label Pictures");

        _log.Info("Will backup album pictures from: " + HeliumGlobal.Instance.AlbumImageFolder + " to: " + albumPath);
        GeneralToolHelpers.CopyAllFilesFromFolder(HeliumGlobal.Instance.AlbumImageFolder, albumPath);

        _log.Info("Will backup artist pictures from: " + HeliumGlobal.Instance.ArtistImageFolder + " to: " + artistPath);
        GeneralToolHelpers.CopyAllFilesFromFolder(HeliumGlobal.Instance.ArtistImageFolder, artistPath);

        _log.Info("Will backup label pictures from: " + HeliumGlobal.Instance.LabelImageFolder + " to: " + labelPath);
        GeneralToolHelpers.CopyAllFilesFromFolder(HeliumGlobal.Instance.LabelImageFolder, labelPath);
    }

    private static void BackupScripts(string rootPath)
    {
        var piRoot = Path.Combine(rootPath, "scripts");
        Directory.CreateDirectory(piRoot);

        // Copies the whole scripts tree, subfolders included, under "scripts".
        GeneralToolHelpers.CopyFolderAndSubFolders(TalrofenHelpers.AppScriptsFolder, piRoot);
    }

    private static void CompressBackup(string zipFilename, string rootPath, bool includeDatabase, Abstractions.Interfaces.IImLog log)
    {
        // ZipFile.CreateFromDirectory throws when the target file exists, so any earlier archive
        // is removed first.
        if (File.Exists(zipFilename))
        {
            File.Delete(zipFilename);
        }

        // The connection type is read from ServiceLocator here, not from ConnectionDataManager.
        // Backups without a database, or on other database types, are zipped in process. SQL
        // Server backups that include the database go through ElevatedCommandResolver.
        if (ServiceLocator.Instance.ConnectionData.DatabaseType != DatabaseTypes.SQLServer || !includeDatabase)
        {
            log.Info("Will create ZIP: " + zipFilename + " from: " + rootPath);
            ZipFile.CreateFromDirectory(rootPath, zipFilename);
        }
        else
        {
            var (result, errorString) = ElevatedCommandResolver.CompressBackup(rootPath, zipFilename, log);
            if (result)
            {
                // UAC aborted
                var message = $"The backup operation was aborted. UAC is required. Message: {errorString}";
                if (_cliMode)
                    Console.WriteLine(message);
                else
                    System.Windows.MessageBox.Show(message);
            }
        }
    }
}
