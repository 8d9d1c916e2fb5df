using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.App.Dal.Helpers;
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Repositories;
using Helium.Business.Helpers;
using HeliumUser = Helium.Abstractions.Models.HeliumUser;
using UserPermissions = Helium.Abstractions.Models.UserPermissions;

namespace Helium.Business
{
    /// <summary>
    /// The desktop's general library tasks (history and play counts, users and rights, templates, sync paths,
    /// custom names, housekeeping and database checks) over the library's GeneralRepository (049). Each call
    /// opens its own connection to the active library.
    /// </summary>
    public class GeneralBusiness
    {
        private readonly IConnectionProps _connectionProps;
        private readonly IImLog _log;

        /// <summary>
        /// Works on the library that ConnectionDataManager holds.
        /// </summary>
        public GeneralBusiness() : this(null, null)
        {
        }

        public GeneralBusiness(IConnectionProps connectionProps, IImLog log)
        {
            _connectionProps = connectionProps;
            _log = log;
        }

        /// <summary>
        /// fromGenerator is taken for the callers' sake; the general repository builds its queries itself.
        /// </summary>
        public static GeneralBusiness GeneralBusinessFactory(IConnectionProps connectionProps, IImLog log, IFromGenerator fromGenerator = null)
        {
            return new GeneralBusiness(connectionProps, log);
        }

        private GeneralRepository Repository()
        {
            var connection = _connectionProps == null
                ? ConnectionFactory.CreateConnection()
                : new Connection(ConnectionDataManager.Instance.ConnectionData, _connectionProps, _log);
            return new GeneralRepository((Helium.Dal.Core.Abstractions.Interfaces.IConnection)connection, HeliumGlobal.Instance);
        }

        #region History and play counts

        /// <summary>
        /// Writes the play to the history and returns the track's new play counter, which the cached track
        /// takes over (0 when the track is not in the library).
        /// </summary>
        public async Task<int> PostToHistoryAsync(int detailId, DateTime playedDate, IHeliumTracksCache tracksCache)
        {
            var playCounter = await Task.Run(() => Repository().PostToHistory(detailId, playedDate));
            var track = tracksCache?.GetById(detailId);
            if (track != null && playCounter > 0)
            {
                track.PlayCounter = playCounter;
                track.LastPlayed = playedDate;
            }

            return playCounter;
        }

        public int GetPlayCounter(int detailId) => Repository().GetPlayCounter(detailId, HeliumGlobal.Instance.ActiveUserId);

        public DateTime? GetLastPlayedTime(int detailId) => Repository().GetLastPlayedTime(detailId, HeliumGlobal.Instance.ActiveUserId);

        public Task<List<HistoryHolderHelper>> GetHistoryForSubtracksAsync(List<int> detailIds) =>
            Task.Run(() => Repository().GetHistoryForSubtracks(detailIds));

        public void AddToHistory(List<HistoryHolderHelper> holders) => Repository().AddToHistory(holders);

        public Dictionary<int, HistoryItem> GetHistoryItems => Repository().GetHistoryItems;

        #endregion

        #region Files and paths

        public HashSet<string> GetAllFiles() => Repository().GetAllFiles();

        public Task<HashSet<string>> GetAllFilesAsync() => Task.Run(() => Repository().GetAllFiles());

        public void AddAddPath(string folder) => Repository().AddAddPath(folder);

        public void DeleteSyncPath(int id) => Repository().DeleteSyncPath(id);

        public Task<HashSet<int>> GetDetailIdsFromArtistFavouritesAsync() => Task.Run(() => Repository().GetDetailIdsFromArtistFavourites());

        #endregion

        #region Users and rights

        public void PopulateUserManager(ZalreLia.Abstractions.Interfaces.IUserManager userManager) => Repository().PopulateUserManager(userManager);

        public Task PopulateUserManagerAsync(ZalreLia.Abstractions.Interfaces.IUserManager userManager) =>
            Task.Run(() => Repository().PopulateUserManager(userManager));

        public int CreateUser(HeliumUser user) => Repository().CreateUser(user);

        public void UpdateUser(HeliumUser user, bool updatePassword) => Repository().UpdateUser(user, updatePassword);

        public void DeleteUser(HeliumUser user) => Repository().DeleteUser(user);

        public UserPermissions PopulateUserRights(int userId) => Repository().PopulateUserRights(userId);

        public void SaveUserRights(UserPermissions permissions, int userId) => Repository().SaveUserRights(permissions, userId);

        #endregion

        #region Templates and custom names

        public List<HeliumTemplate> GetTemplates(TemplateType templateType) => Repository().GetTemplates(templateType);

        public void SaveTemplate(string description, TemplateType templateType, string data) =>
            Repository().SaveTemplate(description, templateType.ToString(), data);

        public void UpdateTemplate(int id, string data) => Repository().UpdateTemplate(id, data);

        public void DeleteTemplate(int id) => Repository().DeleteTemplate(id);

        public void LoadCustomReleaseTypes() => Repository().LoadCustomReleaseTypes();

        public void SaveCustomReleaseTypes() => Repository().SaveCustomReleaseTypes();

        public void LoadCustomFieldNames() => Repository().LoadCustomFieldNames();

        public void SaveCustomFieldNames() => Repository().SaveCustomFieldNames();

        #endregion

        #region Housekeeping and optimising

        public void FixPostgreIterator() => Repository().FixPostgreIterator();

        public Task HouseKeepRatingsAsync() => Task.Run(() => Repository().HouseKeepRatings());

        public void RepairRatings() => Repository().RepairRatings();

        public void OptimizeCETables() => Repository().OptimizeCETables();

        public void ShrinkCeDatabase(string filename) => Repository().ShrinkCeDatabase(filename);

        public void OptimizeSqlServerDatabase() => Repository().OptimizeSqlServerDatabase();

        public void OptimizeMySqlDatabase() => Repository().OptimizeMySqlDatabase();

        public StatusBarHelper StatusbarData => Repository().StatusbarData;

        #endregion

        #region Database checks

        public bool IsOldDatabase(ConnectionData cd) => Repository().IsOldDatabase(cd);

        public bool NeedsUpgrade(ConnectionData cd) => Repository().NeedsUpgrade(cd);

        public void UpgradeDatabase(ICreateDatabaseHelper createDatabaseHelper, ConnectionData cd) => Repository().UpgradeDatabase(createDatabaseHelper, cd);

        public bool IsValidDatabase(ConnectionData cd) => Repository().IsValidDatabase(cd);

        public bool IsValidImportDatabase(ConnectionData cd, ref string message)
        {
            var ok = Repository().IsValidImportDatabase(cd, out var error);
            message = error;
            return ok;
        }

        public bool IsValidNeonDatabase(ConnectionData cd, ref string message)
        {
            var ok = Repository().IsValidNeonDatabase(cd, out var error);
            message = error;
            return ok;
        }

        public bool ConnectTestToDatabase(ConnectionData cd) => Repository().ConnectTestToDatabase(cd);

        public bool IsOldSqlServerEngine(ConnectionData cd) => Repository().IsOldSqlServerEngine(cd);

        public bool TestMySqlCase(ConnectionData cd) => Repository().TestMySqlCase(cd);

        public void GetMySqlInstances() => Repository().GetMySqlInstances();

        public bool DeleteSqlServerDatabase(ConnectionData cd) => Repository().DeleteSqlServerDatabase(cd);

        public bool DeleteMySqlDatabase(ConnectionData cd) => Repository().DeleteMySqlDatabase(cd);

        #endregion
    }
}
