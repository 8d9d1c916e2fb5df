/*
 * Offers library operations as thin wrappers over GeneralRepository. Every call builds a fresh
 * connection and repository through Repository() and runs one repository member through Use or
 * UseAsync. The repository is disposed when the delegate returns or its task completes, so no
 * state is carried between calls. Wrappers around synchronous repository methods that return tasks
 * use Task.Run, and wrappers around repository tasks await them. CreateDatabase is the exception:
 * it builds its own repositories from the connection data it is given.
 */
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
        /// <summary>
        /// When null, Repository() builds the connection through ConnectionFactory instead of from
        /// ConnectionDataManager's settings.
        /// </summary>
        private readonly IConnectionProps _connectionProps;
        private readonly IImLog _log;
        /// <summary>
        /// Read only by CreateDatabase and may be null.
        /// </summary>
        private readonly IFromGenerator _fromGenerator;

        /// <summary>
        /// Works on the library that ConnectionDataManager holds.
        /// </summary>
        public GeneralBusiness() : this(null, null)
        {
        }

        /// <summary>
        /// log and fromGenerator may be null, and connectionProps decides how Repository()
        /// connects.
        /// </summary>
        public GeneralBusiness(IConnectionProps connectionProps, IImLog log, IFromGenerator fromGenerator = null)
        {
            _connectionProps = connectionProps;
            _log = log;
            _fromGenerator = fromGenerator;
        }

        /// <summary>
        /// Same as calling the constructor, offered as a static factory.
        /// </summary>
        public static GeneralBusiness GeneralBusinessFactory(IConnectionProps connectionProps, IImLog log, IFromGenerator fromGenerator = null)
        {
            return new GeneralBusiness(connectionProps, log, fromGenerator);
        }

        /// <summary>
        /// Without connection props, ConnectionFactory makes the connection; otherwise a Connection
        /// is built from ConnectionDataManager's current settings with the given props and log. The
        /// explicit cast throws InvalidCastException if the connection does not implement the core
        /// IConnection.
        /// </summary>
        private GeneralRepository Repository()
        {
            var connection = _connectionProps == null
                ? ConnectionFactory.CreateConnection()
                : new Connection(ConnectionDataManager.Instance.ConnectionData, _connectionProps, _log);
            return new GeneralRepository((Helium.Dal.Core.Abstractions.Interfaces.IConnection)connection, HeliumGlobal.Instance);
        }

        /// <summary>
        /// Runs one delegate on a new repository and disposes the repository afterwards, even when
        /// the delegate throws.
        /// </summary>
        private T Use<T>(Func<GeneralRepository, T> action)
        {
            using (var repository = Repository())
            {
                return action(repository);
            }
        }

        private void Use(Action<GeneralRepository> action)
        {
            using (var repository = Repository())
            {
                action(repository);
            }
        }

        /// <summary>
        /// Awaits inside the using block, so the repository lives until the task finishes;
        /// returning the task unawaited would dispose it too early.
        /// </summary>
        private async Task<T> UseAsync<T>(Func<GeneralRepository, Task<T>> action)
        {
            using (var repository = Repository())
            {
                return await action(repository);
            }
        }

        private async Task UseAsync(Func<GeneralRepository, Task> action)
        {
            using (var repository = Repository())
            {
                await action(repository);
            }
        }

        #region History and play counts

        /// <summary>
        /// Writes the play to the history and returns the track's new play counter, which the cached track
        /// takes over (0 when the track is not in the library).
        /// </summary>
        public async Task<int> PostToHistoryAsync(int detailId, DateTime playedDate, IHeliumTracksCache tracksCache)
        {
            // The repository call runs on the thread pool, so its connection is opened and closed
            // there.
            var playCounter = await Task.Run(() => Use(r => r.PostToHistory(detailId, playedDate)));
            var track = tracksCache?.GetById(detailId);
            // The cached track changes only when the history write returns a positive counter; a
            // null cache or a track missing from it is skipped.
            if (track != null && playCounter > 0)
            {
                track.PlayCounter = playCounter;
                track.LastPlayed = playedDate;
            }

            return playCounter;
        }

        /// <summary>
        /// Both this and GetLastPlayedTime read the active user at call time.
        /// </summary>
        public int GetPlayCounter(int detailId) => Use(r => r.GetPlayCounter(detailId, HeliumGlobal.Instance.ActiveUserId));

        public DateTime? GetLastPlayedTime(int detailId) => Use(r => r.GetLastPlayedTime(detailId, HeliumGlobal.Instance.ActiveUserId));

        public Task<List<HistoryHolderHelper>> GetHistoryForSubtracksAsync(List<int> detailIds) =>
            Task.Run(() => Use(r => r.GetHistoryForSubtracks(detailIds)));

        public void AddToHistory(List<HistoryHolderHelper> holders) => Use(r => r.AddToHistory(holders));

        /// <summary>
        /// Although this is a property, every read opens a connection and loads the history again.
        /// </summary>
        public Dictionary<int, HistoryItem> GetHistoryItems => Use(r => r.GetHistoryItems);

        #endregion

        #region Files and paths

        public HashSet<string> GetAllFiles() => Use(r => r.GetAllFiles());

        /// <summary>
        /// Runs the same query as GetAllFiles, on the thread pool.
        /// </summary>
        public Task<HashSet<string>> GetAllFilesAsync() => Task.Run(() => Use(r => r.GetAllFiles()));

        public void AddAddPath(string folder) => Use(r => r.AddAddPath(folder));

        public void DeleteSyncPath(int id) => Use(r => r.DeleteSyncPath(id));

        public Task<HashSet<int>> GetDetailIdsFromArtistFavouritesAsync() => Task.Run(() => Use(r => r.GetDetailIdsFromArtistFavourites()));

        #endregion

        #region Users and rights

        /// <summary>
        /// The repository fills the given user manager in place; the async form does the same on
        /// the thread pool.
        /// </summary>
        public void PopulateUserManager(ZalreLia.Abstractions.Interfaces.IUserManager userManager) => Use(r => r.PopulateUserManager(userManager));

        public Task PopulateUserManagerAsync(ZalreLia.Abstractions.Interfaces.IUserManager userManager) =>
            Task.Run(() => Use(r => r.PopulateUserManager(userManager)));

        public int CreateUser(HeliumUser user) => Use(r => r.CreateUser(user));

        public void UpdateUser(HeliumUser user, bool updatePassword) => Use(r => r.UpdateUser(user, updatePassword));

        public void DeleteUser(HeliumUser user) => Use(r => r.DeleteUser(user));

        public UserPermissions PopulateUserRights(int userId) => Use(r => r.PopulateUserRights(userId));

        public void SaveUserRights(UserPermissions permissions, int userId) => Use(r => r.SaveUserRights(permissions, userId));

        public bool UserHasAvatar(int userId) => Use(r => r.UserHasAvatar(userId));

        public byte[] GetUserAvatar(int userId) => Use(r => r.GetUserAvatar(userId));

        public void UploadAvatar(byte[] avatar, int userId) => Use(r => r.UploadAvatar(avatar, userId));

        public void RemoveAvatar(int userId) => Use(r => r.RemoveAvatar(userId));

        #endregion

        #region External ids

        public Task<string> GetIdItemAsync(int idType, int referenceId) => UseAsync(r => r.GetIdItemAsync(idType, referenceId));

        public Task<Dictionary<int, string>> GetIdItemsForType(BrateRix.Abstractions.Entities.Enums.PluginExternalIds idType) =>
            UseAsync(r => r.GetIdItemsForType(idType));

        public Task UpdateIdReference(Helium.App.Dal.Repositories.IdReferenceItem item) => UseAsync(r => r.UpdateIdReference(item));

        public Task UpdateIdReferences(List<Helium.App.Dal.Repositories.IdReferenceItem> items) => UseAsync(r => r.UpdateIdReferences(items));

        #endregion

        #region Templates and custom names

        public List<HeliumTemplate> GetTemplates(TemplateType templateType) => Use(r => r.GetTemplates(templateType));

        public HeliumTemplate GetTemplateById(int id) => Use(r => r.GetTemplateById(id));

        /// <summary>
        /// The template type is stored under its enum name, as produced by ToString.
        /// </summary>
        public void SaveTemplate(string description, TemplateType templateType, string data) =>
            Use(r => r.SaveTemplate(description, templateType.ToString(), data));

        public void UpdateTemplate(int id, string data) => Use(r => r.UpdateTemplate(id, data));

        public void DeleteTemplate(int id) => Use(r => r.DeleteTemplate(id));

        public void LoadCustomReleaseTypes() => Use(r => r.LoadCustomReleaseTypes());

        public void SaveCustomReleaseTypes() => Use(r => r.SaveCustomReleaseTypes());

        public void LoadCustomFieldNames() => Use(r => r.LoadCustomFieldNames());

        public void SaveCustomFieldNames() => Use(r => r.SaveCustomFieldNames());

        #endregion

        #region Countries and web radio

        public List<Helium.App.Dal.Repositories.CountryDto> GetCountries() => Use(r => r.GetCountries());

        public int AddCountry(string country) => Use(r => r.AddCountry(country));

        public void UpdateCountry(string country, int countryId) => Use(r => r.UpdateCountry(country, countryId));

        public void DeleteCountry(int countryId, IHeliumArtistCache artistCache, IHeliumLabelCache labelCache) =>
            Use(r => r.DeleteCountry(countryId, artistCache, labelCache));

        public List<Helium.App.Models.Classes.WebRadioChannel> GetWebRadioChannels() => Use(r => r.GetWebRadioChannels());

        public void AddNewWebRadioChannel(Helium.App.Models.Classes.WebRadioChannel channel) => Use(r => r.AddNewWebRadioChannel(channel));

        public void UpdateWebRadioChannel(Helium.App.Models.Classes.WebRadioChannel channel) => Use(r => r.UpdateWebRadioChannel(channel));

        public void DeleteWebRadioChannel(Helium.App.Models.Classes.WebRadioChannel channel) => Use(r => r.DeleteWebRadioChannel(channel));

        #endregion

        #region Genres, lyrics and column sizes

        public Task UpdateGenreCacheAsync(IHeliumGenreCache genreCache, IHeliumGenreStyleCache genreStyleCache) =>
            UseAsync(r => r.UpdateGenreCacheAsync(genreCache, genreStyleCache));

        public Task<string> LyricsForTrackEx(int detailId) => UseAsync(r => r.LyricsForTrack(detailId));

        public Dictionary<string, int> PopulateDetailConstraints() => Use(r => r.PopulateDetailConstraints());

        public Dictionary<string, int> PopulateAlbumConstraints() => Use(r => r.PopulateAlbumConstraints());

        #endregion

        #region Housekeeping and optimising

        /// <summary>
        /// Each housekeeping and optimising step gets its own connection, so the steps run as
        /// separate calls.
        /// </summary>
        public void FixPostgreIterator() => Use(r => r.FixPostgreIterator());

        public Task HouseKeepRatingsAsync() => Task.Run(() => Use(r => r.HouseKeepRatings()));

        public Task HouseKeepReleaseTypesAsync() => Task.Run(() => Use(r => r.HouseKeepReleaseTypes()));

        public Task HouseKeepNullSettingKeysAsync() => Task.Run(() => Use(r => r.HouseKeepNullSettingKeys()));

        public void RepairRatings() => Use(r => r.RepairRatings());

        /// <summary>Maps the albums that have no artist to the artist of their album artist (start-up).</summary>
        public Task RepairArtistAlbumAsync() => Task.Run(() => Use(r => r.RepairArtistAlbum()));

        public void OptimizeCETables() => Use(r => r.OptimizeCETables());

        public void ShrinkCeDatabase(string filename) => Use(r => r.ShrinkCeDatabase(filename));

        public void OptimizeSqlServerDatabase() => Use(r => r.OptimizeSqlServerDatabase());

        public void OptimizeMySqlDatabase() => Use(r => r.OptimizeMySqlDatabase());

        /// <summary>
        /// Like GetHistoryItems, each read opens a connection.
        /// </summary>
        public StatusBarHelper StatusbarData => Use(r => r.StatusbarData);

        #endregion

        #region Database checks

        /// <summary>
        /// Creates the library database cd names (019's create repository), stores its picture cache folder when one
        /// is given, and makes it the program's library when saveToSettings is set.
        /// </summary>
        public void CreateDatabase(Helium.Dal.Core.Abstractions.Interfaces.IConnectionData cd, string imageCachePath, bool saveToSettings)
        {
            // The create helper is told the database type of cd before the repository uses it.
            var databaseHelpers = new Helium.Dal.Core.Helpers.DatabaseHelpers(null);
            using (var repository = new Helium.Dal.Core.Repositories.CreateDatabaseRepository(
                       new Helium.Dal.Core.Helpers.CreateDatabaseHelper(databaseHelpers) { DatabaseType = cd.DatabaseType },
                       databaseHelpers, HeliumGlobal.Instance, _connectionProps, _log, _fromGenerator))
            {
                repository.CreateDatabase(cd, false);
            }

            // The picture cache folder is written through a connection built directly from cd, so
            // it reaches the new database even when it is not the active library.
            if (!string.IsNullOrEmpty(imageCachePath))
            {
                using (var repository = new GeneralRepository(new Connection(cd, _connectionProps, _log), HeliumGlobal.Instance))
                {
                    repository.UpdateImageCachePath(imageCachePath);
                }
            }

            // Copies field by field into the existing settings object, so everything reading
            // ConnectionDataManager.Instance.ConnectionData sees the new library; the settings are
            // then written to the database settings file.
            if (saveToSettings)
            {
                var manager = ConnectionDataManager.Instance;
                var data = manager.ConnectionData;
                data.DatabaseType = cd.DatabaseType;
                data.Filename = cd.Filename;
                data.Server = cd.Server;
                data.Database = cd.Database;
                data.Username = cd.Username;
                data.Password = cd.Password;
                data.Port = cd.Port;
                data.UserId = cd.UserId;
                data.SecureConnection = cd.SecureConnection;
                data.VerifyServerCertificate = cd.VerifyServerCertificate;
                data.SslRootCertificate = cd.SslRootCertificate;
                manager.SaveToFile(TalrofenHelpers.DatabaseSettingsFile);
            }
        }

        public Task<List<string>> GetUniqueTableDataAsync(string table, string field) =>
            Task.Run(() => Use(r => r.GetUniqueTableData(table, field)));

        /// <summary>
        /// These checks take cd as an argument but run over a repository that Repository() connects
        /// as usual.
        /// </summary>
        public bool IsOldDatabase(ConnectionData cd) => Use(r => r.IsOldDatabase(cd));

        public bool NeedsUpgrade(ConnectionData cd) => Use(r => r.NeedsUpgrade(cd));

        public void UpgradeDatabase(ICreateDatabaseHelper createDatabaseHelper, ConnectionData cd) => Use(r => r.UpgradeDatabase(createDatabaseHelper, cd));

        public bool IsValidDatabase(ConnectionData cd) => Use(r => r.IsValidDatabase(cd));

        public bool IsValidImportDatabase(ConnectionData cd, ref string message)
        {
            // A ref parameter cannot be captured in a lambda, so the out value goes into a local
            // first. message then always takes whatever the check wrote, replacing the caller's
            // value.
            string error = null;
            var ok = Use(r => r.IsValidImportDatabase(cd, out error));
            message = error;
            return ok;
        }

        public bool IsValidNeonDatabase(ConnectionData cd, ref string message)
        {
            // Uses the same local-then-copy step as IsValidImportDatabase for the ref message.
            string error = null;
            var ok = Use(r => r.IsValidNeonDatabase(cd, out error));
            message = error;
            return ok;
        }

        public bool ConnectTestToDatabase(ConnectionData cd) => Use(r => r.ConnectTestToDatabase(cd));

        public bool IsOldSqlServerEngine(ConnectionData cd) => Use(r => r.IsOldSqlServerEngine(cd));

        public bool TestMySqlCase(ConnectionData cd) => Use(r => r.TestMySqlCase(cd));

        public void GetMySqlInstances() => Use(r => r.GetMySqlInstances());

        public bool DeleteSqlServerDatabase(ConnectionData cd) => Use(r => r.DeleteSqlServerDatabase(cd));

        public bool DeleteMySqlDatabase(ConnectionData cd) => Use(r => r.DeleteMySqlDatabase(cd));

        #endregion
    }
}
