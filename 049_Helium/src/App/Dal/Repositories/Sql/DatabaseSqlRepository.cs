using Helium.Abstractions.Types;

namespace Helium.App.Dal.Repositories.Sql;

/// <summary>
/// SQL queries for database operations and version checking
/// </summary>
public static class DatabaseSqlRepository
{
    /// <summary>
    /// Check if a table exists in the database
    /// </summary>
    public static string TableExists(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite => "SELECT name FROM sqlite_master WHERE type='table'",
        DatabaseTypes.SQLServer => "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @tablename AND TABLE_CATALOG = @catalog",
        DatabaseTypes.MySQL => "show tables",
        DatabaseTypes.PostgreSQL => "SELECT EXISTS(SELECT FROM information_schema.tables WHERE table_name = @tablename)",
        _ => string.Empty
    };

    /// <summary>
    /// Get database version from tblVersion table
    /// </summary>
    public static string GetVersion() => 
        "SELECT version FROM tblVersion";

    /// <summary>
    /// SQL query to test the command/connection
    /// </summary>
    public static string ConnectTest(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite => string.Empty,
        DatabaseTypes.SQLServer => "SELECT @@version",
        DatabaseTypes.MySQL => "show databases",
        DatabaseTypes.PostgreSQL => "SELECT datname FROM pg_database",
        _ => string.Empty
    };

    /// <summary>
    /// SQL listing the database names on the server; empty for SQLite.
    /// </summary>
    public static string DatabaseExists(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite => string.Empty,
        DatabaseTypes.SQLServer => "SELECT name FROM sys.databases",
        DatabaseTypes.MySQL => "show databases",
        DatabaseTypes.PostgreSQL => "SELECT datname FROM pg_database",
        _ => string.Empty
    };

    /// <summary>
    /// Get database server version (MSSQL specific)
    /// </summary>
    public static string SqlServerVersion() => 
        "SELECT SERVERPROPERTY('productversion')";

    /// <summary>
    /// The name is quoted as an identifier with each engine's own brackets or quotes, and embedded
    /// closing quote characters are doubled so they stay part of the name. For example, a]b becomes
    /// [a]]b] on SQL Server. Every engine other than SQL Server and PostgreSQL falls to MySQL
    /// backtick quoting, SQLite included. A null name yields an empty quoted identifier.
    /// </summary>
    public static string DropDatabase(string databaseName, Helium.Abstractions.Types.DatabaseTypes database) =>
        database == Helium.Abstractions.Types.DatabaseTypes.SQLServer
            ? $"DROP DATABASE [{databaseName?.Replace("]", "]]")}]"
            : database == Helium.Abstractions.Types.DatabaseTypes.PostgreSQL
                ? $"DROP DATABASE \"{databaseName?.Replace("\"", "\"\"")}\""
                : $"DROP DATABASE `{databaseName?.Replace("`", "``")}`";

    /// <summary>
    /// Validate database (check if records exist)
    /// </summary>
    public static string ValidateSqlServerDatabase() => 
        "select CONCAT(tblDetail.Path, '', tblDetail.Filename) FROM tblDetail WHERE detail_id=0";

    /// <summary>
    /// Get SQL Server backup path
    /// </summary>
    public static string MsSqlBackupPath() => 
        @"EXECUTE[master].dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'SOFTWARE\Microsoft\MSSQLServer\MSSQLServer', N'BackupDirectory'";

    /// <summary>
    /// Get SQL Server backup file list
    /// </summary>
    public static string MsSqlFileList() => 
        "RESTORE FILELISTONLY FROM DISK = @filename";

    /// <summary>
    /// Restore SQL Server database from backup
    /// </summary>
    public static string MsSqlRestore() => 
        "RESTORE DATABASE @database FROM DISK = @backupfile WITH MOVE @oldmdf TO @newmdf, MOVE @oldldf TO @newldf ";

    /// <summary>
    /// Get SQL Server list of databases
    /// </summary>
    public static string MsSqlGetDatabases() =>
        "SELECT * FROM sys.databases WHERE name NOT IN ('master', 'model', 'tempdb', 'msdb')";

    /// <summary>
    /// Get MySQL list of databases
    /// </summary>
    public static string MySqlGetDatabases() => 
        "SHOW databases";

    /// <summary>
    /// Gets the list of databases from PostgreSQL
    /// </summary>
    public static string PostgreGetDatabases() =>
        "SELECT datname FROM pg_database;";

    /// <summary>
    /// Query MediaMonkey database for song paths and media IDs
    /// </summary>
    public static string GetMediaMonkeySongData() =>
        "select SongPath, IDMedia from Songs";

    /// <summary>
    /// Query MediaMonkey database for playlist IDs
    /// </summary>
    public static string GetMediaMonkeyPlaylistData() =>
        "select IDPlaylist, PlaylistName FROM Playlists WHERE IsAutoPlaylist=0 AND srcPath IS NULL";

    /// <summary>
    /// Query MediaMonkey database for songs in specific playlist
    /// </summary>
    public static string GetMediaMonkeySongDataForPlaylist(int playlistId) =>
        "select Songs.SongPath, Songs.IDMedia from Songs inner join PlaylistSongs on PlaylistSongs.IDSong = Songs.ID " +
        $"where PlaylistSongs.IDPlaylist = {playlistId} " +
        "order by PlaylistSongs.SongOrder";

    /// <summary>
    /// Get MediaMonkey medias (drive letters)
    /// </summary>
    public static string GetMediaMonkeyMedias() =>
        "select IDMedia, DriveLetter FROM Medias WHERE DriveType=3";
}
