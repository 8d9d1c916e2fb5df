/*
 * Declares the business-layer contract for database work: creating, validating, connecting to,
 * upgrading, restoring and deleting databases, with separate members for MySQL and SQL Server.
 * Connection details arrive as ConnectionData or IConnectionData, and several methods pair a bool
 * result with an out message.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using Helium.Abstractions.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Models;
using Newtonsoft.Json;

namespace Helium.Business
{
    public interface IDatabaseBusiness
    {
        ConnectionData CreateNewDefaultDatabase(bool forceNewName = false);
        bool TblVersionExists();
        /// <summary>
        /// It takes no connection argument, so the database it checks comes from the implementing
        /// instance.
        /// </summary>
        bool ValidateDatabase(out string errorMessage);
        bool ConnectTestToDatabase(IConnectionData cd);
        bool ValidateSqlServerDatabase();
        void CreateMySqlIndexes();
        bool NeedsUpgrade(ConnectionData cd);
        void UpgradeDatabase(IConnectionData cd);
        bool IsOldSqlServerEngine(ConnectionData cd);
        bool IsOldDatabase(ConnectionData cd);
        bool IsValidDatabase(ConnectionData cd);
        bool IsValidNeonDatabase(ConnectionData cd, out string message);
        bool IsValidImportDatabase(ConnectionData cd, out string message);
        bool ValidateDatabaseOwnConnection(ConnectionData cd, out string errorMessage);
        void CreateDatabase(ConnectionData cd, IExtractArtistSettings eas, bool saveToSettings = false);
        bool DeleteMySqlDatabase(ConnectionData cd);
        bool DeleteSqlServerDatabase(ConnectionData cd);
        /// <summary>
        /// C# requires every implementation to assign errorMessage before returning normally, even
        /// on success.
        /// </summary>
        bool RestoreSqlServerDatabaseX(string destFolder, ConnectionData cd, string backupFile, string restoreRoot, out string errorMessage);
        void TryConnect(ConnectionData cd);
        /// <summary>
        /// progressFunc receives an int each time it is invoked.
        /// </summary>
        bool RestoreMySqlDatabase(ConnectionData cd, string dbFile, Action<int> progressFunc, out string errorMessage);
        string CheckMySqlStatus(ILog log);
    }
}
