/*
 * Carries out database-level work for SQLite, SQL Server, MySQL and PostgreSQL on top of
 * RepositoryBase. It checks that required tables and version rows exist, tests connections, lists
 * and drops databases, and backs up and restores data. Many methods build a short-lived Connection
 * and a new RepositoryBase from a passed IConnectionData instead of using the instance's own
 * connection, so they can probe servers other than the current one; others use base.GetConnection.
 * MySQL and PostgreSQL backup and restore start the command-line tools through ProcessStartInfo
 * and pass the password in an environment variable, while SQL Server backup and restore run T-SQL
 * against master. Several methods overwrite cd.Database on the IConnectionData they receive, so
 * callers see that change afterwards. Static helpers at the end read song paths and playlists from
 * a separate SQLite file into lists and dictionaries.
 */
using Helium.Abstractions.Constants;
using System.Data;
using System.Data.Common;
using Helium.App.Dal.Extensions;
using Helium.App.Dal.Helpers;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Abstractions.Types;
using Microsoft.Data.Sqlite;
using Microsoft.Data.SqlClient;
using MySqlConnector;
using Npgsql;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Models;
using System.Diagnostics;
using System.Text;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using System.Globalization;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.App.Dal.Repositories;

public class DatabaseRepository : RepositoryBase
{
    /// <summary>
    /// Placeholders are {0} server and {1} catalog, with Windows integrated authentication.
    /// TestSqlServerConnection passes "master" as the catalog, so the login is checked even when
    /// the target database does not exist yet.
    /// </summary>
    private const string CONNECTION_STRING_SQLSERVER = "Data Source={0};Initial Catalog={1};Integrated Security=True;Connection Timeout=10;TrustServerCertificate=True;";
    /// <summary>
    /// Same as the integrated form, with {2} user and {3} password each wrapped in double quotes.
    /// TestSqlServerConnection uses this form whenever cd.Username is non-empty.
    /// </summary>
    private const string CONNECTION_STRING_SQLSERVER_SQL_AUTH = "Data Source={0};Initial Catalog={1};User ID=\"{2}\";Password=\"{3}\";Connection Timeout=10;TrustServerCertificate=True;";
    /// <summary>
    /// Serves both as the file stem appended to the backup folder (giving "mssqlbackup.bak") and as
    /// the backup set NAME in MSSQL_BACKUP.
    /// </summary>
    private const string BACKUP_NAME = "mssqlbackup";
    /// <summary>
    /// Doubled braces in the interpolated string leave literal {0}, {1} and {2} for the later
    /// string.Format: {0} is the bracketed database name, {1} the quoted disk path and {2} the
    /// quoted set name. INIT overwrites existing backup sets in the file, and STATS = 10 reports
    /// progress every ten percent.
    /// </summary>
    private const string MSSQL_BACKUP = $"BACKUP DATABASE [{{0}}] TO DISK = {{1}} WITH NOFORMAT, INIT,  NAME = {{2}}, SKIP, NOREWIND, NOUNLOAD,  STATS = 10";

    public DatabaseRepository(IConnection connection, IImLog log, IExtendedLogging extendedLogging,
        IConnectionProps connectionProps, IFromGenerator fromGenerator)
        : base(connection, log, extendedLogging, connectionProps, fromGenerator)
    {
    }

    /// <summary>
    /// Checks the repository's own connection data; on failure errorMessage names the first
    /// required table that is missing.
    /// </summary>
    public bool ValidateDatabase(out string errorMessage)
    {
        return ValidateDatabaseForSpecificConnection(this.Connection.ConnectionData, out errorMessage);
    }

    /// <summary>
    /// Checks one table on an already-open connection, choosing the method by engine. SQLite and
    /// MySQL list all tables and compare names in C#; SQL Server and PostgreSQL run the
    /// parameterized query and treat a null scalar as a missing table. Any other DatabaseType
    /// reaches the final return false and leaves errorMessage empty.
    /// </summary>
    private bool TableExistsSpecialCon(string tableName, Helium.Dal.Core.Connection globalCon, out string errorMessage)
    {
        errorMessage = string.Empty;
        // The SQL and parameters are built for every engine, but only the SQL Server and
        // PostgreSQL branch passes them on. @catalog comes from the live connection's Database,
        // not from the caller's connection data.
        var sql = DatabaseSqlRepository.TableExists(globalCon.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@tablename", tableName),
            new DatabaseParameter("@catalog", globalCon.DatabaseConnection.Database)
        };
        switch (globalCon.DatabaseType)
        {
            case DatabaseTypes.SQLite:
                var sqliteResult = this.InternalSqlIteTableExists(tableName, globalCon);

                if (!sqliteResult)
                    errorMessage = $"Table {tableName} does not exist";

                return sqliteResult;
            case DatabaseTypes.SQLServer:
            case DatabaseTypes.PostgreSQL:
                if (this.ExecuteScalar<object?>(sql, globalCon.DatabaseConnection, globalCon.DatabaseType, null, parameters) == null)
                {
                    errorMessage = $"Table {tableName} does not exist";
                    return false;
                }

                return true;
            case DatabaseTypes.MySQL:
                var result = this.InternalMySqlTableExists(tableName, globalCon);

                if (!result)
                    errorMessage = $"Table {tableName} does not exist";

                return result;
        }

        return false;
    }

    /// <summary>
    /// Reads every row of the SQLite table-listing query and returns true on the first row whose
    /// column 0 equals tableName, ignoring case. An empty result set gives false. The using
    /// declaration disposes the reader on either return.
    /// </summary>
    private bool InternalSqlIteTableExists(string tableName, Helium.Dal.Core.Connection con)
    {
        var sql = DatabaseSqlRepository.TableExists(DatabaseTypes.SQLite);
        using var dr = base.ExecuteReader(sql, con);
        while (dr.Read())
        {
            if (DbHelpers.GetDbString(dr, 0).Equals(tableName, StringComparison.InvariantCultureIgnoreCase))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Same scan as the SQLite variant, using the MySQL listing query. The case-insensitive
    /// comparison lets "tblAlbums" match a server that reports "tblalbums".
    /// </summary>
    private bool InternalMySqlTableExists(string tableName, Helium.Dal.Core.Connection globalCon)
    {
        var sql = DatabaseSqlRepository.TableExists(DatabaseTypes.MySQL);
        using var dr = base.ExecuteReader(sql, globalCon);
        while (dr.Read())
        {
            if (DbHelpers.GetDbString(dr, 0).Equals(tableName, StringComparison.InvariantCultureIgnoreCase))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Opens a single Connection from cd and checks each key of the dictionary in turn. It stops at
    /// the first missing table, so errorMessage names exactly that table. Returns true only when
    /// all 39 tables exist. Only the dictionary keys are read here; the column values are not used.
    /// </summary>
    public bool ValidateDatabaseForSpecificConnection(IConnectionData cd, out string errorMessage)
    {
        errorMessage = string.Empty;

        // Dictionary keys must be unique, so listing a table name twice throws when the dictionary
        // is built, before any connection is opened.
        var table = new Dictionary<string, string>
        {
            { "tblartists_x_album", "Artist_ID" },
            { "tblVersion", "ID" },
            { "tblAddPaths", "AddPath_ID" },
            { "tblAlbumCollections", "AlbumCollection_ID" },
            { "tblAlbumCollections_x_Albums", "AlbCXAlbumPK" },
            { "tblAlbumRating", "AlbumRating_ID" },
            { "tblAlbumReview", "Album_ID" },
            { "tblAlbums", "Album_ID" },
            { "tblArtist_x_Detail", "Artist_ID" },
            { "tblArtistRating", "ArtistRating_ID" },
            { "tblArtistRelations", "ArtistRelation_ID" },
            { "tblArtists", "Artist_ID" },
            { "tblBulk", "Bulk_ID" },
            { "tblComments", "Comment_ID" },
            { "tblCountries", "Country_ID" },
            { "tblDetail", "Detail_ID" },
            { "tblEntries", "Entry_ID" },
            { "tblGenre_x_Detail", "Genre_ID" },
            { "tblGenres", "Genre_ID" },
            { "tblGroup", "Group_ID" },
            { "tblGroupRole", "GroupRole_ID" },
            { "tblHistory", "History_ID" },
            { "tblLabels", "Label_ID" },
            { "tblLabels_x_Detail", "LabelXDetailPK" },
            { "tblLyrics", "Lyrics_ID" },
            { "tblPlaylistFolders", "folder_id" },
            { "tblPlaylists", "Playlist_ID" },
            { "tblRating", "Rating_ID" },
            { "tblServices", "Service_ID" },
            { "tblSmpFolders", "folder_id" },
            { "tblSmps", "SMP_ID" },
            { "tblTexts", "TextKey" },
            { "tblUser", "User_ID" },
            { "tblUserGroup", "UserGroup_ID" },
            { "tblUserMap", "UserMap_ID" },
            { "tblUserTexts", "Text_ID" },
            { "tblVolumes", "Volume_ID" },
            { "tmp", "id" },
            { "tblTemplates", "Template_ID" }
        };

        // The using declaration disposes the connection when the method returns, including the
        // early return inside the loop.
        using var connection = new Helium.Dal.Core.Connection(cd, this.ConnectionProps, Log, true);
        foreach (string keyTable in table.Keys)
        {
            if (!this.TableExistsSpecialCon(keyTable, connection, out errorMessage))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Reads the version scalar through a new repository over cd and compares it to
    /// HeliumDbConstants.CurrentDatabaseVersion() by exact string equality, so "12.4" and "12.40"
    /// are not equal. Exceptions from connecting or querying propagate to the caller; unlike the
    /// methods below, this one has no catch.
    /// </summary>
    public bool IsValidDatabase(IConnectionData cd)
    {
        var repo = new RepositoryBase(new Helium.Dal.Core.Connection(cd, this.ConnectionProps),
            Log,
            HeliumGlobal.Instance,
            this.ConnectionProps,
            this.FromGenerator);

        var version = repo.ExecuteScalarAsString(DatabaseSqlRepository.GetVersion());

        return version == HeliumDbConstants.CurrentDatabaseVersion();
    }

    /// <summary>
    /// Runs the same version read but accepts only the exact text "11.08". Any exception becomes
    /// false, with the exception text in message.
    /// </summary>
    public bool IsValidImportDatabase(IConnectionData cd, out string message)
    {
        message = string.Empty;
        try
        {
            var repo = new RepositoryBase(new Helium.Dal.Core.Connection(cd, this.ConnectionProps),
                Log,
                HeliumGlobal.Instance,
                this.ConnectionProps,
                this.FromGenerator);

            var versionString = repo.ExecuteScalarAsString(DatabaseSqlRepository.GetVersion());

            return versionString == "11.08";
        }
        catch (Exception ex)
        {
            message = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Parses the version with the invariant culture, so the dot is the decimal separator whatever
    /// the OS locale, and accepts any value of 12.04 or higher. For example, "12.1" parses to 12.1
    /// and passes, while "11.08" fails. Connection errors, null text and unparsable text all return
    /// false with the exception text in message.
    /// </summary>
    public bool IsValidNeonDatabase(IConnectionData cd, out string message)
    {
        message = string.Empty;
        try
        {
            using var con = new Helium.Dal.Core.Connection(cd, this.ConnectionProps);
            var repo = new RepositoryBase(con,
                Log,
                HeliumGlobal.Instance,
                this.ConnectionProps,
                this.FromGenerator);

            var versionString = repo.ExecuteScalarAsString(DatabaseSqlRepository.GetVersion());

            return double.Parse(versionString, CultureInfo.InvariantCulture) >= 12.04;
        }
        catch (Exception ex)
        {
            message = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Returns true when the version is 11.08 or lower. Any failure (no version row, null or
    /// unparsable text, no connection) sets the value to 0, so an unreachable or empty database is
    /// also reported as old.
    /// </summary>
    public bool IsOldDatabase(IConnectionData cd)
    {
        double dblVersion;
        try
        {
            using var repo = new RepositoryBase(new Helium.Dal.Core.Connection(cd, this.ConnectionProps),
                Log,
                HeliumGlobal.Instance,
                this.ConnectionProps,
                this.FromGenerator);
            string? strVersion = repo.ExecuteScalarAsString(DatabaseSqlRepository.GetVersion());
            dblVersion = double.Parse(strVersion, CultureInfo.InvariantCulture);
        }
        catch
        {
            dblVersion = 0;
        }

        return dblVersion <= 11.08;
    }

    /// <summary>
    /// Runs the engine-specific connect-test query through a new repository and discards the
    /// result. A DbException is logged with the database and port, then rethrown as the result of
    /// ToHeliumDbException, so callers receive that type rather than the provider's. Other
    /// exception types propagate unchanged.
    /// </summary>
    public void TryConnect(IConnectionData cd)
    {
        var sql = DatabaseSqlRepository.ConnectTest(cd.DatabaseType);

        using var connection = new Helium.Dal.Core.Connection(cd, this.ConnectionProps, Log, true);
        RepositoryBase repo = new RepositoryBase(connection, this.Log, HeliumGlobal.Instance,
            ConnectionProps, FromGenerator);

        try
        {
            _ = repo.ExecuteScalar<object>(sql, connection.DatabaseConnection, cd.DatabaseType);
        }
        catch (DbException ex)
        {
            Log.Warning($"TyConnect: {cd.Database},{cd.Port}. {ex.Message}\n{ex.StackTrace}");
            throw ex.ToHeliumDbException();
        }
    }

    /// <summary>
    /// Lists the server's database names and reports whether databaseName is among them, ignoring
    /// case. Any exception, including a failed connection, sets the result to false, so false
    /// covers both a missing database and an unreachable server.
    /// </summary>
    public async Task<bool> CheckIfDatabaseExistsAsync(IConnectionData cd, string databaseName)
    {
        var repo = new RepositoryBase(new Helium.Dal.Core.Connection(cd, this.ConnectionProps),
            Log,
            HeliumGlobal.Instance,
            this.ConnectionProps,
            this.FromGenerator);

        var sql = DatabaseSqlRepository.DatabaseExists(cd.DatabaseType);
        var res = false;
        try
        {
            var names = new List<string>();
            // The connection taken from repo.GetConnection is disposed by this using declaration
            // once the names have been read.
            using var rcon = repo.GetConnection;
            await using var reader = await repo.ExecuteReaderAsync(sql, rcon);
            while (await reader.ReadAsync())
            {
                names.Add(await DbHelpers.GetDbStringAsync(reader, 0));
            }

            var results = names.FirstOrDefault(x => x.Equals(databaseName, StringComparison.InvariantCultureIgnoreCase));
            res = results != null;
        }
        catch (Exception)
        {
            res = false;
        }

        return res;
    }



    /// <summary>
    /// Sets cd.Database to "Master" before connecting, so the caller's connection data still points
    /// at Master afterwards. The text before the first dot is taken as the major number:
    /// "15.0.2000.5" gives 15 and returns false, and "11.0.7001.0" gives 11 and returns true. An
    /// empty version, text with no dot (IndexOf returns -1 and Substring throws) or any other error
    /// is treated as old and returns true.
    /// </summary>
    public bool IsOldSqlServerEngine(IConnectionData cd)
    {
        cd.Database = "Master";
        var repo = new RepositoryBase(new Helium.Dal.Core.Connection(cd, this.ConnectionProps),
            Log,
            HeliumGlobal.Instance,
            this.ConnectionProps,
            this.FromGenerator);

        var sql = DatabaseSqlRepository.SqlServerVersion();

        try
        {
            var versionString = repo.ExecuteScalarAsString(sql);

            if (string.IsNullOrEmpty(versionString))
                return true;

            var number = int.Parse(versionString.Substring(0, versionString.IndexOf('.')));

            return number < 12;
        }
        catch
        {
            return true;
        }
    }

    /// <summary>
    /// The DROP statement is built from the original database name before cd.Database is switched
    /// to the system database, because a server will not drop the database a session is connected
    /// to. cd keeps the system name after the call. Failures are logged under the original name and
    /// return false instead of throwing.
    /// </summary>
    private bool GenericDropDatabase(IConnectionData cd, string systemDbName)
    {
        var sql = DatabaseSqlRepository.DropDatabase(cd.Database, cd.DatabaseType);
        var databaseName = cd.Database;

        cd.Database = systemDbName;
        RepositoryBase repo = new RepositoryBase(new Helium.Dal.Core.Connection(cd, this.ConnectionProps), Log,
            HeliumGlobal.Instance, ConnectionProps,
            FromGenerator);

        try
        {
            repo.ExecNonQueryUsingNewConnection(sql);
            return true;
        }
        catch (Exception ex)
        {
            Log.Warning($"Unable to delete database: {databaseName}, {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// The three Delete methods differ only in the system database they connect through: "Master"
    /// here, "mysql" and "postgres" below.
    /// </summary>
    public bool DeleteSqlServerDatabase(IConnectionData cd)
    {
        return GenericDropDatabase(cd, "Master");
    }

    public bool DeleteMySqlDatabase(IConnectionData cd)
    {
        return GenericDropDatabase(cd, "mysql");
    }

    public bool DeletePostgreSqlDatabase(IConnectionData cd)
    {
        return GenericDropDatabase(cd, "postgres");
    }




    /// <summary>
    /// Opens the connection explicitly with ConnectToDatabase, then runs the version query. True
    /// therefore means the server was reachable and the version query ran. Any exception, including
    /// a missing version table, is logged and returns false.
    /// </summary>
    public bool ConnectTestToDatabase(IConnectionData cd)
    {
        var sql = DatabaseSqlRepository.GetVersion();
        using var con = new Helium.Dal.Core.Connection(cd, this.ConnectionProps, Log, false);
        RepositoryBase repo = new RepositoryBase(con,
            Log,
            HeliumGlobal.Instance,
            this.ConnectionProps,
            FromGenerator);
        try
        {
            con.ConnectToDatabase();
            repo.ExecuteScalar<string>(sql, con.DatabaseConnection, con.DatabaseType);
            return true;
        }
        catch (Exception e)
        {
            Log.Warning("Error connect to database. ex: " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Runs only for SQLite; with any other provider the method returns without doing anything. The
    /// TRUNCATE checkpoint copies the write-ahead log into the main database file and then
    /// truncates the log file to zero bytes.
    /// </summary>
    public void CheckpointSqLiteDatabase()
    {
        using var con = base.GetConnection;
        if (con.DatabaseConnection is not SqliteConnection sqlLiteCon)
            return;

        using var cmd = sqlLiteCon.CreateCommand();
        cmd.CommandText = "PRAGMA wal_checkpoint(TRUNCATE)";
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Resolves the full path of one of the MySQL command-line tools used for backup/restore.
    /// When <paramref name="mySqlToolsPath"/> is set the resolved binary must exist there - this
    /// is reported as a clear, actionable message otherwise. When no path is configured the bare
    /// executable name is returned so it can still be picked up from PATH.
    /// </summary>
    /// <param name="mySqlToolsPath">Optional folder that contains the MySQL command-line tools.</param>
    /// <param name="exeName">Executable to resolve, e.g. <c>mysqldump</c> or <c>mysql</c>.</param>
    private static string ResolveMySqlToolPath(string? mySqlToolsPath, string exeName)
    {
        if (string.IsNullOrWhiteSpace(mySqlToolsPath))
            return exeName;

        // With a tools folder "C:\mysql\bin" and exeName "mysqldump", this resolves to
        // "C:\mysql\bin\mysqldump.exe". When that file is missing, the exception carries this full
        // path as its FileName.
        var resolved = Path.Combine(mySqlToolsPath, $"{exeName}.exe");
        if (!File.Exists(resolved))
        {
            throw new FileNotFoundException(
                $"{exeName}.exe not found in the configured MySQL tools path '{mySqlToolsPath}'. " +
                "Check the MySQL tools path in Database Options.",
                resolved);
        }

        return resolved;
    }

    /// <summary>
    /// Turns the Win32Exception that Process.Start raises when the executable cannot be launched
    /// into a FileNotFoundException with setup guidance, keeping the original as InnerException. It
    /// returns the exception instead of throwing it, so each caller writes the throw and the throw
    /// site stays in the caller.
    /// </summary>
    private static Exception WrapMissingMySqlTool(global::System.ComponentModel.Win32Exception ex, string exeName)
    {
        return new FileNotFoundException(
            $"{exeName} could not be started. It was not found on PATH and no MySQL tools path is configured. " +
            "Install the MySQL command-line client tools or set the MySQL tools path in Database Options.",
            ex);
    }

    /// <summary>
    /// Dumps the current database, taken from ConnectionDataManager rather than this repository's
    /// connection, to rootPath/&lt;database&gt;.sql by copying mysqldump's standard output into the
    /// file. Returns the full file path. A non-zero exit code throws with the tool's stderr text,
    /// and a failed start throws the wrapped FileNotFoundException.
    /// </summary>
    public string BackupMySqlDatabase(string rootPath, string? mySqlToolsPath = null)
    {
        var cd = ConnectionDataManager.Instance.ConnectionData;
        var backupFilename = cd.Database + ".sql";
        var filename = Path.Combine(rootPath, backupFilename);

        // ArgumentList passes each entry as a separate argument, so server names or user names
        // containing spaces need no manual quoting. The database name comes last as the positional
        // argument.
        var psi = new ProcessStartInfo
        {
            FileName = ResolveMySqlToolPath(mySqlToolsPath, "mysqldump"),
            ArgumentList =
            {
                $"--host={cd.Server}",
                $"--port={cd.Port}",
                $"--user={cd.Username}",
                "--column-statistics=0", // skip the column-statistics query, a privilege newer mysqldump issues that requires PROCESS
                cd.Database
            },
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };

        // The MySQL client tools read the password from MYSQL_PWD, so it is not placed in the
        // argument list.
        psi.Environment["MYSQL_PWD"] = cd.Password;
        Process process;
        try
        {
            // Process.Start can return null when no new process was started; that case becomes an
            // explicit exception instead of a null dereference later.
            process = Process.Start(psi)
                ?? throw new InvalidOperationException("Failed to start mysqldump.");
        }
        catch (global::System.ComponentModel.Win32Exception mysqldumpEx)
        {
            throw WrapMissingMySqlTool(mysqldumpEx, "mysqldump");
        }

        using (process)
        {
            using (FileStream outFile = new(filename, FileMode.Create, FileAccess.Write))
            {
                // Copies raw bytes, so the dump keeps the exact encoding mysqldump produced.
                // FileMode.Create replaces an earlier dump with the same name, and the file is
                // closed before the exit code is checked.
                process.StandardOutput.BaseStream.CopyTo(outFile);
            }

            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();

            if (process.ExitCode != 0)
                throw new InvalidOperationException($"mysqldump exited with code {process.ExitCode}: {error}");
        }

        Console.WriteLine("Dumped.");
        return filename;
    }

    /// <summary>
    /// Runs the validation query on the repository's own connection and reports only whether it
    /// succeeded. The returned value is discarded, and any exception gives false.
    /// </summary>
    public bool ValidateSqlServerDatabase()
    {
        try
        {
            var sql = DatabaseSqlRepository.ValidateSqlServerDatabase();
            _ = base.ExecuteScalarAsString(sql);
            return true;
        }
        catch
        {
            return false;
        }
    }


    /// <summary>
    /// Connects to the "mysql" system database rather than cd.Database, so the server can be tested
    /// before the target database exists. It lists database names with the connect-test query and
    /// sets databaseExists by a case-insensitive match. The return value says whether the server
    /// could be queried; databaseExists is only meaningful when it returns true.
    /// </summary>
    public bool TestMySqlConnection(IConnectionData cd, out string errorMessage, out bool databaseExists)
    {
        errorMessage = string.Empty;
        databaseExists = false;

        // Default Command Timeout=0 removes the command time limit, and the connection string asks
        // for the utf8mb4 character set.
        const string CONNECTION_STRING_MYSQL = "SERVER={0};USER={1};PWD={2};PORT={3};DATABASE={4};charset=utf8mb4;Default Command Timeout=0;Connection Timeout=60;";
        var constring = string.Format(CONNECTION_STRING_MYSQL, cd.Server, cd.Username, cd.Password, cd.Port, "mysql");
        // Only the logged copy masks the password with asterisks; the connection string actually
        // used contains it.
        base.Log.Info("Backup constr: " + string.Format(CONNECTION_STRING_MYSQL, cd.Server, cd.Username, "*****", cd.Port, "mysql"));
        try
        {
            var result = new List<string>();
            using var con = new MySqlConnection(constring);
            using var cmd = new MySqlCommand();

            con.Open();
            cmd.Connection = con;

            cmd.CommandText = DatabaseSqlRepository.ConnectTest(DatabaseTypes.MySQL);
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                result.Add(DbHelpers.GetDbString(reader, 0));
            }
                
            var item = result.FirstOrDefault(x => x.Equals(cd.Database, StringComparison.InvariantCultureIgnoreCase));
            databaseExists = item != null;
                
            return true;
        }
        catch (Exception ex)
        {
            errorMessage = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Streams the dump file into the mysql client's standard input in 64 KiB chunks and reports
    /// whole-number percentages through progressFunc, calling it only when the value changes. A
    /// non-zero exit returns false with the stderr text. Every exception, including a missing tool,
    /// is caught and returned as false with its message, so this method does not throw.
    /// </summary>
    public bool RestoreMySqlDatabase(IConnectionData cd, string dbFile, Action<int> progressFunc, out string errorMessage, string? mySqlToolsPath = null)
    {
        try
        {
            base.Log.Warning("RestoreMySqlDatabase(1)");
            base.ConnectionProps.IsCreate = false;
            base.Log.Warning("RestoreMySqlDatabase(2)");
            var psi = new ProcessStartInfo
            {
                FileName = ResolveMySqlToolPath(mySqlToolsPath, "mysql"),
                ArgumentList =
                {
                    $"--host={cd.Server}",
                    $"--port={cd.Port}",
                    $"--user={cd.Username}",
                    cd.Database
                },
                RedirectStandardInput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            psi.Environment["MYSQL_PWD"] = cd.Password;
            base.Log.Warning("RestoreMySqlDatabase(3)");
            Process process;
            try
            {
                process = Process.Start(psi)
                    ?? throw new InvalidOperationException("Failed to start mysql.");
            }
            catch (global::System.ComponentModel.Win32Exception mysqlEx)
            {
                throw WrapMissingMySqlTool(mysqlEx, "mysql");
            }

            using (process)
            {
                base.Log.Warning("RestoreMySqlDatabase(4)");
                // Progress example: a 1,000,000-byte file after its first 65,536-byte chunk gives
                // (int)(65536 * 100 / 1000000) = 6. An empty file never enters the read loop, so
                // progressFunc is not called at all.
                long totalBytes = new FileInfo(dbFile).Length;
                long streamed = 0;
                int lastPercent = -1;

                using (FileStream dump = new FileStream(dbFile, FileMode.Open, FileAccess.Read))
                {
                    byte[] buffer = new byte[64 * 1024];
                    int read;
                    while ((read = dump.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        process.StandardInput.BaseStream.Write(buffer, 0, read);
                        streamed += read;

                        int percent = totalBytes > 0 ? (int)(streamed * 100d / totalBytes) : 100;
                        if (percent != lastPercent)
                        {
                            lastPercent = percent;
                            progressFunc(percent);
                        }
                    }
                }

                base.Log.Warning("RestoreMySqlDatabase(5)");
                // Closing standard input signals end of input to mysql, which keeps reading until
                // then. Without this step the client would not exit and WaitForExit would block.
                process.StandardInput.Close();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();

                base.Log.Warning("RestoreMySqlDatabase(6)");
                if (process.ExitCode != 0)
                {
                    errorMessage = error;
                    base.Log.Warning($"RestoreMySqlDatabase(mysql exited with code {process.ExitCode}): {error}");
                    return false;
                }

                errorMessage = string.Empty;
                return true;
            }
        }
        catch (Exception ex)
        {
            base.Log.Warning("RestoreMySqlDatabase(ex): " + ex.Message + "\nST:" + ex.StackTrace);
            errorMessage = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Static, so it can run without a repository. It builds a master connection string, using SQL
    /// authentication when a username is given and integrated security otherwise. It lists names
    /// from master.dbo.sysdatabases and matches cd.Database ignoring case. Like the other Test
    /// methods, it returns false with the message on any failure, and databaseExists is valid only
    /// when it returns true.
    /// </summary>
    public static bool TestSqlServerConnection(IConnectionData cd, out string errorMessage, out bool databaseExists)
    {
        errorMessage = string.Empty;
        databaseExists = false;
        var constring = string.Format(CONNECTION_STRING_SQLSERVER, cd.Server, "master");
        if (!string.IsNullOrEmpty(cd.Username))
            constring = string.Format(CONNECTION_STRING_SQLSERVER_SQL_AUTH, cd.Server, "master", cd.Username, cd.Password);

        try
        {
            var result = new List<string>();
            using var con = new SqlConnection(constring);
            using var cmd = new SqlCommand();

            con.Open();
            // CommandTimeout is in seconds, so 9999 allows the listing query about two and
            // three-quarter hours.
            cmd.CommandTimeout = 9999;
            cmd.Connection = con;

            cmd.CommandText = $"SELECT name FROM master.dbo.sysdatabases";
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.Add(DbHelpers.GetDbString(reader, 0));
                }
            }

            var item = result.FirstOrDefault(x => x.Equals(cd.Database, StringComparison.InvariantCultureIgnoreCase));
            databaseExists = item != null;
        }
        catch (Exception ex)
        {
            errorMessage = ex.Message;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads a fixed set of server variables into a name-to-number map, skipping values that do not
    /// parse as long. It then adds one warning line per threshold not met: buffer pool below 1 GiB,
    /// log file below 500 MiB, max packet below 16 MiB and wait_timeout below 7000. A variable
    /// missing from the map counts as not met. An empty string means every check passed.
    /// </summary>
    public string CheckMySqlStatus()
    {
        // Query MySQL settings
        var result = new Dictionary<string, long>();
        using (var connection = base.GetConnection)
        {
            string query = "SHOW VARIABLES " +
                           "where (variable_name like 'wait_timeout') or (variable_name like 'NET_read_timeout') or (variable_name like 'connect_timeout') or " +
                           "(variable_name like 'lower_case_table_names') or (variable_name like 'innodb_buffer_pool_size') or (variable_name like 'innodb_log_file_size') or (variable_name like 'max_allowed_packet') or (variable_name like 'connect_timeout') ";
                         
            using (var dr = base.ExecuteReader(query, connection))
            {
                while (dr.Read())
                {
                    // Names are lower-cased so the ContainsKey lookups below match whatever letter
                    // case the server reports.
                    string type = DbHelpers.GetDbString(dr, 0).ToLowerInvariant();
                    if (long.TryParse(DbHelpers.GetDbString(dr, 1), out var val))
                        result[type] = val;
                }
            }
        }

        // Example: an innodb_buffer_pool_size of 134217728 (128 MiB) is below 1073741824, so
        // buffpool is false and the buffer pool warning is added. The check !(x < limit) equals x
        // >= limit, so a value exactly at the limit passes.
        bool buffpool = result.ContainsKey("innodb_buffer_pool_size") && !(result["innodb_buffer_pool_size"] < 1024 * 1024 * 1024);
        bool log = result.ContainsKey("innodb_log_file_size") && !(result["innodb_log_file_size"] < 500 * 1024 * 1024);
        bool max_allowed = result.ContainsKey("max_allowed_packet") && !(result["max_allowed_packet"] < 16 * 1024 * 1024);
        bool wait_out = result.ContainsKey("wait_timeout") && !(result["wait_timeout"] < 7000);
        var sb = new StringBuilder();
        if (!buffpool)
            sb.AppendLine("-Buffer pool size should be bigger");
        if (!log)
            sb.AppendLine("-Log file size should be bigger");
        if (!max_allowed)
            sb.AppendLine("-Max allowed packet size should be bigger");
        if (!wait_out)
            sb.AppendLine("-Wait timeout is to small");

        return sb.ToString();
    }

    /// <summary>
    /// The file name is appended without a separator, so backupPath must already end with one:
    /// "D:\bak\" becomes "D:\bak\mssqlbackup.bak". The backup connects to master on the current
    /// server with integrated security, not with the stored credentials. Closing brackets in the
    /// database name are doubled so the name stays inside the bracketed identifier, and both the
    /// path and the set name go through QuotedArg. SQL errors propagate as exceptions; otherwise
    /// result holds the .bak path and true is returned.
    /// </summary>
    public bool BackupSqlServerDatabaseEx(string backupPath, out string result)
    {
        result = string.Empty;
        backupPath = backupPath + $"{BACKUP_NAME}.bak";
        string masterConnectionString = $"Server={base.Connection.ConnectionData.Server};Database=master;Integrated Security=True;TrustServerCertificate=True";

        string q = string.Format(MSSQL_BACKUP,
            base.Connection.ConnectionData.Database?.Replace("]", "]]"),
            DbHelpers.QuotedArg(backupPath),
            DbHelpers.QuotedArg(BACKUP_NAME));

        using var con = new SqlConnection(masterConnectionString);
        using var cmd = new SqlCommand(q, con);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
        result = backupPath;
        return true;
    }

    /// <summary>
    /// Returns column 1 of the first row of the backup-path query, because the loop returns on its
    /// first pass. No rows gives an empty string.
    /// </summary>
    public async Task<string> GetMsSqlBackupPathAsync()
    {
        var sql = DatabaseSqlRepository.MsSqlBackupPath();
        using var con = base.GetConnection;
        await using var reader = await base.ExecuteReaderAsync(sql, con);
        while (await reader.ReadAsync())
        {
            return await DbHelpers.GetDbStringAsync(reader, 1);
        }

        return string.Empty;
    }

    /// <summary>
    /// Restores backupFile as cd.Database on cd.Server through master with integrated security. It
    /// first reads the logical file names from the backup, then moves the data file to
    /// destPath/&lt;db&gt;.mdf and the log to destPath/&lt;db&gt;_log.ldf by passing the old and
    /// new names as parameters. SQL errors propagate as exceptions, so errorMessage is always empty
    /// when the method returns.
    /// </summary>
    public bool RestoreSqlServerDatabaseX(string destPath, IConnectionData cd, string backupFile, out string errorMessage)
    {
        errorMessage = string.Empty;
        string masterConnectionString = $"Server={cd.Server};Database=master;Integrated Security=True;TrustServerCertificate=True";

        // InternalGetLdfMdfFiles returns (log, data), so Item1 is the log file's logical name and
        // Item2 the data file's.
        var t = InternalGetLdfMdfFiles(masterConnectionString, backupFile);
        var oldlog = t.Item1;
        var old = t.Item2;

        var mdf = Path.Combine(destPath, cd.Database + ".mdf");
        var ldf = Path.Combine(destPath, cd.Database + "_log.ldf");
        string sql = DatabaseSqlRepository.MsSqlRestore();

        using var con = new SqlConnection(masterConnectionString);
        using var cmd = new SqlCommand(sql, con);
        cmd.Parameters.AddWithValue("@database", cd.Database);
        cmd.Parameters.AddWithValue("@backupfile", backupFile);

        cmd.Parameters.AddWithValue("@oldmdf", old);
        cmd.Parameters.AddWithValue("@newmdf", mdf);
        cmd.Parameters.AddWithValue("@oldldf", oldlog);
        cmd.Parameters.AddWithValue("@newldf", ldf);

        con.Open();
        cmd.ExecuteNonQuery();

        con.Close();

        return true;
    }

    /// <summary>
    /// Runs the file-list query for the backup file and takes column 0 of the row typed "D" as the
    /// data file and "L" as the log file. If several rows share a type, the last one wins; a type
    /// with no row leaves an empty string. The tuple is returned as (ldf, mdf).
    /// </summary>
    private (string, string) InternalGetLdfMdfFiles(string constring, string backupFile)
    {
        string logical = DatabaseSqlRepository.MsSqlFileList();
        var logicalParams = new List<DatabaseParameter>() 
                { new DatabaseParameter("@filename", backupFile)};

        var ldf = string.Empty;
        var mdf = string.Empty;

        using var con = new SqlConnection(constring);
        var reader = base.ExecuteReaderUsingParams(logical, con, logicalParams, DatabaseTypes.SQLServer);

        while (reader.Read())
        {
            string? type = reader["type"] as string;
            switch (type)
            {
                case "D":
                    mdf = DbHelpers.GetDbString(reader, 0);
                    break;
                case "L":
                    ldf = DbHelpers.GetDbString(reader, 0);
                    break;
            }
        }

        return (ldf, mdf);
    }

    /// <summary>
    /// Returns true as soon as the version query runs and a reader comes back, even when it has no
    /// rows, because the result of Read is ignored. Any exception, such as the table not existing,
    /// returns false.
    /// </summary>
    public bool TblVersionExists()
    {
        var sql = DatabaseSqlRepository.GetVersion();


        try
        {
            using (var con = this.GetConnection)
            {
                using (var rdr = base.ExecuteReader(sql, con))
                {
                    rdr.Read();
                    return true;
                }
            }
            
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Lists SQL Server database names through a dedicated Connection. A DbException is logged and
    /// rethrown as the converted exception type; other exception types propagate unchanged.
    /// </summary>
    public IEnumerable<string> GetSqlServerDatabases(IConnectionData connectionData)
    {
        var sql = DatabaseSqlRepository.MsSqlGetDatabases();
        var result = new List<string>();

        try
        {
            using (var con = new Helium.Dal.Core.Connection(connectionData, this.ConnectionProps, base.Log, true))
            {
                using var reader = base.ExecuteReader(sql, con);
                try
                {
                    while (reader.Read())
                    {
                        result.Add(RepositoryBase.GetDbString((IDataRecord)reader, 0));
                    }
                }
                finally
                {
                    reader.Close();
                }
            }
        }
        catch (DbException ex)
        {
            base.Log.Warning("GetSqlServerDatabases: " + ex.Message + "\n" + ex.StackTrace);
            throw ex.ToHeliumDbException();
        }

        return result;
    }

    /// <summary>
    /// Same pattern as GetSqlServerDatabases, but the Connection is built with no logger. A null
    /// reader is tolerated and gives an empty list.
    /// </summary>
    public IEnumerable<string> GetMySqlDatabases(IConnectionData connectionData)
    {
        var sql = DatabaseSqlRepository.MySqlGetDatabases();
        var result = new List<string>();

        try
        {
            using (var con = new Helium.Dal.Core.Connection(connectionData, this.ConnectionProps, null, true))
            {
                using var reader = base.ExecuteReader(sql, con);
                if (reader != null)
                {
                    try
                    {
                        while (reader.Read())
                        {
                            result.Add(RepositoryBase.GetDbString((IDataRecord)reader, 0));
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }
        }
        catch (DbException ex)
        {
            base.Log.Warning("GetMySqlDatabases: " + ex.Message + "\n" + ex.StackTrace);
            throw ex.ToHeliumDbException();
        }

        return result;
    }

    /// <summary>
    /// PostgreSQL variant. Unlike the SQL Server and MySQL versions, a DbException is logged and
    /// returns an empty array instead of being rethrown, so an empty result can mean either no
    /// databases or a failed query.
    /// </summary>
    public IEnumerable<string> GetPostgreSqlDatabases(IConnectionData connectionData)
    {
        var sql = DatabaseSqlRepository.PostgreGetDatabases();
        var result = new List<string>();

        try
        {
            using (var con = new Helium.Dal.Core.Connection(connectionData, this.ConnectionProps, null, true))
            {
                using var reader = base.ExecuteReader(sql, con);
                if (reader != null)
                {
                    try
                    {
                        while (reader.Read())
                        {
                            result.Add(RepositoryBase.GetDbString((IDataRecord)reader, 0));
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }
        }
        catch (DbException ex)
        {
            Log.Warning("GetPostgreSqlDatabases: " + ex.Message + "\n" + ex.StackTrace);
            return Array.Empty<string>();
        }

        return result;
    }
    /// <summary>
    /// Builds a pg_dump call: "-F c" selects the custom archive format and "-f" names the file to
    /// write, which here is inputFile. A null argument is added as an empty string so the
    /// flag-value pairs stay aligned. The password travels in PGPASSWORD, which PostgreSQL client
    /// tools read.
    /// </summary>
    private static ProcessStartInfo PostgreSqlDumpCommand(string inputFile, string host, string port, string database, string user,
        string password)
    {
        // The executable path is HeliumGlobal.Instance.PostgrePath joined to "pg_dump.exe" with a
        // backslash.
        var psi = ProcessInfoByOs($"{HeliumGlobal.Instance.PostgrePath}\\pg_dump.exe");
        foreach (var arg in new[] { "-F", "c", "-h", host, "-p", port, "-d", database, "-U", user, "-f", inputFile })
            psi.ArgumentList.Add(arg ?? string.Empty);
        psi.Environment["PGPASSWORD"] = password;

        return psi;
    }

    /// <summary>
    /// Dumps the current database from ConnectionDataManager to rootPath/&lt;database&gt; with no
    /// file extension and returns whether pg_dump exited with code 0. The tool's standard output is
    /// logged. Any exception returns false with its message.
    /// </summary>
    public bool BackupPostgreDatabase(string rootPath, out string errorMessage)
    {
        errorMessage = string.Empty;
        bool result = false;
        var cd = ConnectionDataManager.Instance.ConnectionData;
        var onlyMdf = cd.Database;
        // The port is converted to text because every entry in the argument list is a string.
        var psi = PostgreSqlDumpCommand(Path.Combine(rootPath, onlyMdf), cd.Server, cd.Port.ToString(), cd.Database, cd.Username,
                  cd.Password);

        try
        {
            using (var process = Process.Start(psi))
            {
                var output = process.StandardOutput.ReadToEnd();
                Log.Info("Postgre dump:\n" + output);
                process.WaitForExit();
                result = process.ExitCode == 0;
            }
        }
        catch (Exception exception)
        {
            Log.Warning("RestoreMySqlDatabase(ex): " + exception.Message + "\nST:" + exception.StackTrace);
            errorMessage = exception.Message;
            return false;
        }

        return result;
    }

    /// <summary>
    /// Connects to the built-in "postgres" database through NpgsqlConnectionStringBuilder, which
    /// formats each value into the connection string. It lists database names and sets
    /// databaseExists by a case-insensitive match with cd.Database. True means the listing
    /// succeeded; any exception gives false with its message.
    /// </summary>
    public bool TestPostgreConnection(IConnectionData cd, out string errorMessage, out bool databaseExists)
    {
        var connectionString =
            new NpgsqlConnectionStringBuilder
            {
                Port = cd.Port,
                Host = cd.Server,
                Username = cd.Username,
                Password = cd.Password,
                Database = "postgres"
            };

        errorMessage = string.Empty;
        databaseExists = false;
        var result = new List<string>();
        try
        {
            string selectTestConnection = DatabaseSqlRepository.PostgreGetDatabases();
            using (var connection = new NpgsqlConnection(connectionString.ToString()))
            {
                using (var reader = base.ExecuteReaderUsingParams(selectTestConnection, connection, null, DatabaseTypes.PostgreSQL))
                {
                    if (reader != null)
                    {
                        try
                        {
                            while (reader.Read())
                            {
                                result.Add(RepositoryBase.GetDbString((IDataRecord)reader, 0));
                            }
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }
                }
                // The match runs after the reader block has closed, over the names already
                // collected.
                var item = result.FirstOrDefault(x => x.Equals(cd.Database, StringComparison.InvariantCultureIgnoreCase));
                databaseExists = item != null;

                return true;
            }
        }
        catch (Exception ex)
        {
            errorMessage = ex.Message;
            return false;
        }
    }


    /// <summary>
    /// Builds a pg_restore call that restores the archive inputFile into database. The file is the
    /// last, positional argument, and the password again goes through PGPASSWORD.
    /// </summary>
    private static ProcessStartInfo PostgreSqlRestoreCommand(string inputFile, string host, string port, string database, string user,
        string password)
    {
        var psi = ProcessInfoByOs($"{HeliumGlobal.Instance.PostgrePath}\\pg_restore.exe");
        foreach (var arg in new[] { "-h", host, "-p", port, "-d", database, "-U", user, inputFile })
            psi.ArgumentList.Add(arg ?? string.Empty);
        psi.Environment["PGPASSWORD"] = password;

        return psi;
    }

    /// <summary>
    /// Shared start settings for the PostgreSQL tools. UseShellExecute must be false for stream
    /// redirection and the Environment entries to take effect. The working directory is the
    /// application's base folder, and both stdout and stderr are redirected.
    /// </summary>
    private static ProcessStartInfo ProcessInfoByOs(string filePath)
    {
        return new ProcessStartInfo(filePath)
        {
            CreateNoWindow = true,
            UseShellExecute = false,
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            RedirectStandardError = true,
            RedirectStandardOutput = true
        };
    }


    /// <summary>
    /// Runs pg_restore, reading stderr asynchronously while stdout is read synchronously, so the
    /// process can write to both streams at once without the two reads waiting on each other. Both
    /// outputs are logged. True means the process was started and exited; problems pg_restore
    /// reports show up only in the logged error text, and errorMessage is set only when an
    /// exception occurs.
    /// </summary>
    public bool RestorePostgreDatabase(IConnectionData cd, string dbFile, out string errorMessage)
    {
        errorMessage = String.Empty;
        var psi = PostgreSqlRestoreCommand(dbFile, cd.Server, cd.Port.ToString(), cd.Database, cd.Username, cd.Password);
        try
        {
            using (var process = Process.Start(psi))
            {
                var errorTask = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                Log.Info("Postgre restore:\n" + output);
                process.WaitForExit();
                Log.Info("Postgre restore errors:\n" + errorTask.Result);
            }
        }
        catch (Exception exception)
        {
            Log.Warning("RestoreMySqlDatabase(ex): " + exception.Message + "\nST:" + exception.StackTrace);
            errorMessage = exception.Message;
            return false;
        }

        return true;
    }
        
    /// <summary>
    /// Reads (id, number) rows and maps each id to one letter, 'A' plus the number: 0 gives "A" and
    /// 2 gives "C". A later row with the same id overwrites an earlier one. Callers prepend this
    /// letter to stored song paths.
    /// </summary>
    private static async Task<Dictionary<int, string>> GetMediaMonkeyMedias(SqliteConnection con)
    {
        var medias = new Dictionary<int, string>();
        await using (var rdr = await GetReaderAsync(DatabaseSqlRepository.GetMediaMonkeyMedias(), con))
        {
            while (await rdr.ReadAsync())
            {
                int key = RepositoryBase.GetDbInteger(rdr, 0);
                int v = RepositoryBase.GetDbInteger(rdr, 1);
                char letter = (char)('A' + v);
                medias[key] = letter.ToString();
            }

            return medias;
        }
    }

    /// <summary>
    /// Runs sql on a connection the caller has already opened and returns the reader; the caller
    /// owns the reader and disposes it.
    /// </summary>
    private static async Task<DbDataReader> GetReaderAsync(string sql, SqliteConnection con)
    {
        var cmd = new SqliteCommand(sql, con);
        return await cmd.ExecuteReaderAsync();
    }

    /// <summary>
    /// Opens the given SQLite file and builds the letter map first, since every path needs it. For
    /// each song row it prepends the letter for the column-1 key to the column-0 path and keeps
    /// only files that currently exist on disk. Rows whose key has no letter are skipped. Example:
    /// key 2 maps to "C", so a stored ":\Music\a.mp3" becomes "C:\Music\a.mp3".
    /// </summary>
    public static async Task<List<string>> GetFilesFromMediaMonkey(string filename)
    {
        var result = new List<string>();

        var connectionStringBuilder = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder { DataSource = filename };
        var sql = DatabaseSqlRepository.GetMediaMonkeySongData();
            
        await using var con = new SqliteConnection(connectionStringBuilder.ToString());
        con.Open();

        var medias = await GetMediaMonkeyMedias(con);

        await using (var rdr = await GetReaderAsync(sql, con))
        {
            while (await rdr.ReadAsync())
            {
                var songPath = RepositoryBase.GetDbString(rdr, 0);
                var scanClass = RepositoryBase.GetDbInteger(rdr, 1);
                    
                if (medias.TryGetValue(scanClass, out var media))
                {
                    // Fullständigt filnamn med sökväg
                    var completeFile = media + songPath;
                    if (File.Exists(completeFile))
                    {
                        result.Add(completeFile);
                    }
                }
            }
        }

        con.Close();

        return result;
    }

    /// <summary>
    /// Uses one connection in two passes. The first pass reads the playlist query into songs,
    /// mapping the integer in column 0 to the text in column 1. The second pass runs a per-key
    /// query for each of those keys and groups the letter-prefixed paths under result[key]. Unlike
    /// GetFilesFromMediaMonkey, files are not checked for existence. Keys whose rows all lack a
    /// letter get no entry in result.
    /// </summary>
    public static async Task<(Dictionary<int, string>, Dictionary<int, List<string>> )> GetPlaylistsFromMediaMonkey(string filename)
    {
        var result = new Dictionary<int, List<string>>();
        var songs = new Dictionary<int, string>();
        var connectionStringBuilder = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder { DataSource = filename };
        var sql = DatabaseSqlRepository.GetMediaMonkeyPlaylistData();

        await using var con = new SqliteConnection(connectionStringBuilder.ToString());
        con.Open();

        var medias = await GetMediaMonkeyMedias(con);
        await using (var rdr = await GetReaderAsync(sql, con))
        {
            while (await rdr.ReadAsync())
            {
                int songId = RepositoryBase.GetDbInteger(rdr, 0);
                string songPath = RepositoryBase.GetDbString(rdr, 1);
                songs[songId] = songPath;
            }
        }
        
        // The first reader is disposed before this loop begins, and each per-key reader is
        // disposed at the end of its block before the next query runs on the same connection.
        foreach (int key in songs.Keys)
        {
            sql = DatabaseSqlRepository.GetMediaMonkeySongDataForPlaylist(key);
            await using (var rdr = await GetReaderAsync(sql, con))
            {
                while (await rdr.ReadAsync())
                {
                    var songPath = RepositoryBase.GetDbString(rdr, 0);
                    var scanClass = RepositoryBase.GetDbInteger(rdr, 1);

                    if (medias.TryGetValue(scanClass, out var media))
                    {
                        // Fullständigt filnamn med sökväg
                        var completeFile = media + songPath;
                        if (!result.TryGetValue(key, out var list))
                        {
                            list = new List<string>();
                            result[key] = list;
                        }

                        list.Add(completeFile);
                    }
                }
            }
        }

        con.Close();
        
        return (songs, result);
    }
}
