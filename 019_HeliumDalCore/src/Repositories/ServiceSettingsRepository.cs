/*
 * Keeps one user's external service settings in memory, one ServiceItem per ServiceTypes value,
 * loaded from the tblServices rows whose User_Id is the current user's id. Property getters and
 * setters only read and change those in-memory items, and a setter creates an item on the first
 * write for a service the user has no row for. Nothing reaches the database until SaveSettings
 * runs. It inserts items whose ServicesId is still 0 and updates the rest, so any edits made
 * before a LoadSettings call are lost.
 */
namespace Helium.Dal.Core.Repositories
{
    using System.Collections.Generic;
    using System.Data.Common;
    using Helium.Abstractions.Interfaces;
    using Helium.Dal.Core.Abstractions.Interfaces;
    using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
    using Base;

    public class ServiceSettingsRepository : RepositoryBase, IServiceSettings
    {
        private readonly ICurrentUser currentUser;
        private readonly IDatabaseHelpers databaseHelpers;

        /// <summary>
        /// Holds at most one item per service type. Both loading and the setters replace items by
        /// key, so when the database has two rows of the same type, the one read last overwrites
        /// the first.
        /// </summary>
        private readonly Dictionary<ServiceTypes, ServiceItem> serviceDataDictionary =
            new Dictionary<ServiceTypes, ServiceItem>();

        public ServiceSettingsRepository(IConnection connection, IImLog log, ICurrentUser currentUser, IDatabaseHelpers databaseHelpers, IExtendedLogging extendedLogging) : base(connection, log, extendedLogging)
        {
            this.currentUser = currentUser;
            this.databaseHelpers = databaseHelpers;
            Connection = connection;
            Log = log;
            // Both fields are assigned before this call because loading reads currentUser.UserId.
            // As a result, constructing the repository queries the database straight away.
            loadSettings();
        }

        /// <summary>
        /// Inserts a new tblServices row for the item, then reads back its Services_id by service
        /// type and user and stores it on the item. The next SaveSettings therefore updates that
        /// row instead of inserting another.
        /// </summary>
        private void insertService(ServiceItem item)
        {
            var query = string.Format(SqlConstants.SQL_INSERT_SERVICE,
                (int) item.ServiceType,
                databaseHelpers.QuotedArg(item.UserLogin),
                databaseHelpers.QuotedArg(item.UserPassword),
                databaseHelpers.QuotedArg(item.UserEmail),
                item.InUse ? 1 : 0,
                item.ExtraOption,
                currentUser.UserId,
                databaseHelpers.QuotedArg(item.ServiceOptions));
            ExecuteNonQuery(query);

            query = string.Format(SqlConstants.SQL_GET_NEW_ID, (int) item.ServiceType, currentUser.UserId);
            var id = ExecuteScalarInt(query);

            // The item passed in is the same object held under its ServiceType, so this sets its
            // own ServicesId. Only a property changes, not the dictionary, which keeps the
            // enumeration in SaveSettings valid.
            serviceDataDictionary[item.ServiceType].ServicesId = id;
        }

        /// <summary>
        /// Rewrites every editable column of the row identified by ServicesId. Service_id and
        /// User_Id are left as they were inserted.
        /// </summary>
        private void updateService(ServiceItem item)
        {
            var query = string.Format(SqlConstants.SQL_UPDATE_SERVICE,
                databaseHelpers.QuotedArg(item.UserLogin),
                databaseHelpers.QuotedArg(item.UserPassword),
                databaseHelpers.QuotedArg(item.UserEmail),
                item.InUse ? 1 : 0,
                item.ExtraOption,
                databaseHelpers.QuotedArg(item.ServiceOptions),
                item.ServicesId);
            ExecuteNonQuery(query);
        }

        /// <summary>
        /// The getter gives false when the user has no LastFm item. The setter creates the item if
        /// needed, in memory only.
        /// </summary>
        public bool UseLastFm
        {
            get
            {
                var item = serviceItem(ServiceTypes.LastFm);
                if (item == null)
                    return false;
                return item.InUse;
            }
            set
            {
                var item = serviceItem(ServiceTypes.LastFm);
                if (item == null)
                {
                    item = new ServiceItem
                    {
                        ServiceType = ServiceTypes.LastFm,
                        InUse = value
                    };
                    serviceDataDictionary[ServiceTypes.LastFm] = item;
                }
                else
                    item.InUse = value;
            }
        }

        /// <summary>
        /// Stored in the LastFm item's ServiceOptions column; an empty string comes back when no
        /// item exists.
        /// </summary>
        public string LastFmSession
        {
            get
            {
                var item = serviceItem(ServiceTypes.LastFm);
                if (item == null)
                    return string.Empty;
                return item.ServiceOptions;
            }
            set
            {
                var item = serviceItem(ServiceTypes.LastFm);
                if (item == null)
                {
                    item = new ServiceItem
                    {
                        ServiceType = ServiceTypes.LastFm,
                        ServiceOptions = value
                    };
                    serviceDataDictionary[ServiceTypes.LastFm] = item;
                }
                else
                    item.ServiceOptions = value;
            }
        }

        /// <summary>
        /// UseLastFm, LastFmSession and this property all edit the same LastFm item, each in its
        /// own column.
        /// </summary>
        public string LastFmUser
        {
            get
            {
                var item = serviceItem(ServiceTypes.LastFm);
                if (item == null)
                    return string.Empty;
                return item.UserLogin;
            }
            set
            {
                var item = serviceItem(ServiceTypes.LastFm);
                if (item == null)
                {
                    item = new ServiceItem
                    {
                        ServiceType = ServiceTypes.LastFm,
                        UserLogin = value
                    };
                    serviceDataDictionary[ServiceTypes.LastFm] = item;
                }
                else
                    item.UserLogin = value;
            }
        }

        /// <summary>
        /// The key and secret live in a separate LastFmApi item, in its UserLogin and
        /// ServiceOptions columns respectively.
        /// </summary>
        public string LastFmApiKey
        {
            get => serviceItem(ServiceTypes.LastFmApi)?.UserLogin ?? string.Empty;
            set => serviceItemForWrite(ServiceTypes.LastFmApi).UserLogin = value;
        }

        public string LastFmApiSecret
        {
            get => serviceItem(ServiceTypes.LastFmApi)?.ServiceOptions ?? string.Empty;
            set => serviceItemForWrite(ServiceTypes.LastFmApi).ServiceOptions = value;
        }

        /// <summary>
        /// The three ListenBrainz properties share one item: InUse holds the flag, ServiceOptions
        /// the token and UserLogin the user name.
        /// </summary>
        public bool UseListenBrainz
        {
            get => serviceItem(ServiceTypes.ListenBrainz)?.InUse ?? false;
            set => serviceItemForWrite(ServiceTypes.ListenBrainz).InUse = value;
        }

        public string ListenBrainzToken
        {
            get => serviceItem(ServiceTypes.ListenBrainz)?.ServiceOptions ?? string.Empty;
            set => serviceItemForWrite(ServiceTypes.ListenBrainz).ServiceOptions = value;
        }

        public string ListenBrainzUser
        {
            get => serviceItem(ServiceTypes.ListenBrainz)?.UserLogin ?? string.Empty;
            set => serviceItemForWrite(ServiceTypes.ListenBrainz).UserLogin = value;
        }

        /// <summary>
        /// Clearing first drops every item, including unsaved ones and items created by setters.
        /// Afterwards the dictionary holds exactly the rows the database has for the current user.
        /// </summary>
        public void LoadSettings()
        {
            serviceDataDictionary.Clear();
            loadSettings();
        }

        /// <summary>
        /// The service's row, created (and inserted on SaveSettings) when the user has none yet.
        /// </summary>
        private ServiceItem serviceItemForWrite(ServiceTypes type)
        {
            var item = serviceItem(type);
            if (item == null)
            {
                item = new ServiceItem { ServiceType = type };
                serviceDataDictionary[type] = item;
            }

            return item;
        }

        /// <summary>
        /// Returns null rather than throwing when the type has no item; every getter relies on this
        /// to fall back to false or an empty string.
        /// </summary>
        private ServiceItem serviceItem(ServiceTypes type)
        {
            if (serviceDataDictionary.ContainsKey(type))
                return serviceDataDictionary[type];
            return null;
        }

        /// <summary>
        /// Column indexes follow the select list of SQL_GET_SERVICE_BY_ID: 0 is Services_id and 1
        /// the service type. Column 7, User_Id, is skipped because the query already filters on it.
        /// InUse is true only when the stored value is exactly 1.
        /// </summary>
        private void loadSettings()
        {
            var sql = string.Format(SqlConstants.SQL_GET_SERVICE_BY_ID, currentUser.UserId);

            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var serviceType = (ServiceTypes) GetDbInteger(reader, 1);
                    var item = new ServiceItem
                    {
                        ServicesId = GetDbInteger(reader, 0),
                        UserLogin = GetDbString(reader, 2),
                        UserPassword = GetDbString(reader, 3),
                        UserEmail = GetDbString(reader, 4),
                        InUse = GetDbInteger(reader, 5) == 1,
                        ExtraOption = GetDbInteger(reader, 6),
                        ServiceOptions = GetDbString(reader, 8)
                    };
                    serviceDataDictionary[serviceType] = item;
                }
            }
        }

        /// <summary>
        /// Writes every item, not just changed ones. An item with ServicesId 0 was never read from
        /// the database, so it is inserted; one example is a ListenBrainz item first created by
        /// setting ListenBrainzToken.
        /// </summary>
        public void SaveSettings()
        {
            foreach (var item in serviceDataDictionary.Values)
            {
                if (item.ServicesId == 0)
                    insertService(item);
                else
                    updateService(item);
            }
        }

        /// <summary>
        /// Resets the flag, session and user name, then saves. Because SaveSettings writes every
        /// item, any other pending changes are stored too. A user with no LastFm row gets one
        /// inserted with these cleared values.
        /// </summary>
        public void ClearLastFm()
        {
            UseLastFm = false;
            LastFmSession = string.Empty;
            LastFmUser = string.Empty;
            SaveSettings();
        }

        /// <summary>
        /// Works like ClearLastFm but for the ListenBrainz item, and it likewise saves every other
        /// pending item.
        /// </summary>
        public void ClearListenBrainz()
        {
            UseListenBrainz = false;
            ListenBrainzToken = string.Empty;
            ListenBrainzUser = string.Empty;
            SaveSettings();
        }

        #region Nested type: ServiceItem

        /// <summary>
        /// Mirrors one tblServices row; ServicesId is the row's key, and 0 marks an item not yet
        /// inserted.
        /// </summary>
        internal class ServiceItem
        {
            public int ServicesId { get; set; }

            public ServiceTypes ServiceType { get; set; }

            public string UserLogin { get; set; }

            public string UserPassword { get; set; }

            public string UserEmail { get; set; }

            public bool InUse { get; set; }

            public int ExtraOption { get; set; }

            public string ServiceOptions { get; set; }
        }

        #endregion

        #region Nested type: SqlConstants

        /// <summary>
        /// The placeholders are filled by string.Format with values the callers have already
        /// prepared: text through QuotedArg, and flags as 1 or 0.
        /// </summary>
        internal class SqlConstants
        {
            public const string SQL_GET_SERVICE_BY_ID = @"SELECT Services_id, Service_id, UserLogin, UserPassword, UserEmail, InUse, ExtraOption, User_Id, ServiceOptions FROM tblServices WHERE User_Id={0}";

            public const string SQL_INSERT_SERVICE = @"INSERT INTO tblServices (Service_id, UserLogin, UserPassword, UserEmail, InUse, ExtraOption, User_Id, ServiceOptions) VALUES ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7})";

            public const string SQL_UPDATE_SERVICE = @"UPDATE tblServices SET UserLogin={0}, UserPassword={1}, UserEmail={2}, InUse={3}, ExtraOption={4}, ServiceOptions={5} WHERE Services_id={6}";

            public const string SQL_GET_NEW_ID = @"SELECT Services_id FROM tblServices WHERE Service_id={0} AND User_id={1}";
        }

        #endregion
        
        #region Nested type: ServiceTypes
        /// <summary>
        /// Values are cast to and from the stored Service_id integer, so these numbers must keep
        /// matching the database.
        /// </summary>
        internal enum ServiceTypes
        {
            Undefined = 0,
            LastFm = 1,
            // The numbers the Streamer's user services use (UserServiceType).
            LastFmApi = 2,
            ListenBrainz = 6
        }

        #endregion
    }
}
