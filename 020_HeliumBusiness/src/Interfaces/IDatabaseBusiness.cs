/*
 * Declares administration of SQL Server, MySQL, PostgreSQL and SQLite databases: connection tests,
 * validation, version and upgrade checks, creation, deletion, backup, restore, listing databases,
 * and reading files and playlists from an external file. Most members take an IConnectionData
 * naming the target; others, such as TblVersionExists and CheckpointSqLiteDatabase, take none.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using Helium.App.Models.Helpers;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.Business.Interfaces
{
    public interface IDatabaseBusiness
    {
        bool TblVersionExists();
        bool ValidateDatabase(out string errorMessage);


        bool ConnectTestToDatabase(IConnectionData cd);
        bool ValidateSqlServerDatabase();
        bool NeedsUpgrade(IConnectionData cd);
        void UpgradeDatabase(IConnectionData cd);
        bool IsOldSqlServerEngine(IConnectionData cd);
        bool IsOldDatabase(IConnectionData cd);
        bool IsValidDatabase(IConnectionData cd);
        bool IsValidNeonDatabase(IConnectionData cd, out string message);
        bool IsValidImportDatabase(IConnectionData cd, out string message);
        bool ValidateDatabaseForSpecificConnection(IConnectionData cd, out string errorMessage);
        /// <summary>
        /// saveToSettings is off by default.
        /// </summary>
        void CreateDatabase(IConnectionData cd, bool saveToSettings = false );
        void CreateEmptyPostgreDatabase(IConnectionData cd);
        bool DeleteMySqlDatabase(IConnectionData cd);
        bool DeleteSqlServerDatabase(IConnectionData cd);
        bool DeletePostgreSqlDatabase(IConnectionData cd);
        /// <summary>
        /// Returns success as a bool, with failure text in errorMessage.
        /// </summary>
        bool RestoreSqlServerDatabaseX(string destFolder, IConnectionData cd, string backupFile, string restoreRoot, out string errorMessage);
        void TryConnect(IConnectionData cd);
        /// <summary>
        /// progressFunc receives integer progress updates; mySqlToolsPath is optional and null by
        /// default.
        /// </summary>
        bool RestoreMySqlDatabase(IConnectionData cd, string dbFile, Action<int> progressFunc, out string errorMessage, string mySqlToolsPath = null);
        string CheckMySqlStatus(IImLog log);
        Task<bool> CheckIfDatabaseExistsAsync(IConnectionData cd, string databaseName);
        /// <summary>
        /// Returns a string, unlike the PostgreSQL backup, which returns a bool with an error
        /// message.
        /// </summary>
        string BackupMySqlDatabase(string rootPath, string mySqlToolsPath = null);
        void CheckpointSqLiteDatabase();
        IEnumerable<string> GetSqlServerDatabases(IConnectionData connectionData);
        /// <summary>
        /// The three Test methods report connection success and, separately through databaseExists,
        /// whether the database is present; only the MySQL one accepts a nullable IConnectionData.
        /// </summary>
        bool TestMySqlConnection(IConnectionData? cd, out string  errorMessage, out bool databaseExists);
        bool TestSqlServerConnection(IConnectionData cd, out string errorMessage, out bool databaseExists);
        bool TestPostgreConnection(IConnectionData cd, out string errorMessage, out bool databaseExists);
        StatusBarHelper StatusbarData();
        IEnumerable<string> GetMySqlDatabases(IConnectionData connectionData);
        IEnumerable<string> GetPostgreSqlDatabases(IConnectionData connectionData);
        bool  BackupPostgreDatabase(string rootPath, out string errorMessage);
        bool RestorePostgreDatabase(IConnectionData cd, string dbFile, out string errorMessage);
        Task<List<string>> GetFilesFromMediaMonkey(string filename);
        /// <summary>
        /// Yields two dictionaries keyed by int, one mapping to a string and one to a list of
        /// strings.
        /// </summary>
        Task<(Dictionary<int, string> playlists, Dictionary<int, List<string>> playlist_songs)> GetPlaylistsFromMediaMonkey(string filename);
    }
}
