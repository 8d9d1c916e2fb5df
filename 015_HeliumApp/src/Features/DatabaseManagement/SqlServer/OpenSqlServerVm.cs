/*
 * Backs the dialog that opens an existing SQL Server database. The user enters an instance and
 * credentials, fetches the databases on that instance, picks one and confirms. Both commands build
 * a connection to master through Get. The confirm command then switches that connection to the
 * selected database and tests it before setting OkResult and raising CloseEvent, which the window
 * handles by closing. WindowsAuth drives SqlAuth so the two stay opposite. GetConnectionData gives
 * the caller the final connection to the chosen database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Dal.Exceptions;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.App.Features.DatabaseManagement.SqlServer
{
    public class OpenSqlServerVm : Telerik.Windows.Controls.ViewModelBase
    {
        private bool _windowsAuth;
        private bool _sqlAuth;
        private string _instanceName;
        private string _user;
        private string _password;
        /// <summary>
        /// Replaced as a whole on each successful fetch, which raises a single change notification.
        /// </summary>
        private List<string> _sqlServerDatabaseList;
        private string _selectedSqlServerDatabase;

        public RelayCommand CloseCommand
        {
            get;
        }

        public RelayCommand ShowDatabasesCommand
        {
            get;
        }

        public EventHandler CloseEvent
        {
            get;
            set;
        }

        public OpenSqlServerVm()
        {
            // CloseCommand needs both an instance and a selected database, while
            // ShowDatabasesCommand needs only an instance name.
            CloseCommand = new RelayCommand(ExecuteCloseCommand, () => IsValid);
            ShowDatabasesCommand = new RelayCommand(ExecuteGetDatabasesCommand, () => !string.IsNullOrEmpty(InstanceName));
        }

        public bool OkResult { get; private set; }

        /// <summary>
        /// Takes the PasswordBox as its parameter. The password read here is used for this request
        /// only and is not stored in _password.
        /// </summary>
        private void ExecuteGetDatabasesCommand(object param)
        {
            try
            {
                IDatabaseBusiness dbBus = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
                string pw = (param as PasswordBox)?.Password ?? string.Empty;
                ConnectionData connectionData = Get(pw);

                var dbs = dbBus.GetSqlServerDatabases(connectionData);

                // A null result leaves the previous list in place and is only logged.
                if (dbs != null)
                {
                    SqlServerDatabaseList = dbs.ToList();
                }else
                {
                    ServiceLocator.Instance.Log.Warning($"No databases could be fetched: {connectionData.Server},{connectionData.Database},{connectionData.Username},{connectionData.Port}");
                }
            }
            catch (HeliumDbException ex)
            {
                // Access denied, instance not found and server not found each get their own
                // message. Only other error types are logged, together with their stack trace.
                switch (ex.ErrorType)
                {
                    case DbErrorType.AccessDenied:
                        System.Windows.MessageBox.Show("Unable to log in using the provided credentials.");
                        break;
                    case DbErrorType.InstanceNotFound:
                        System.Windows.MessageBox.Show("Unable to connect to database server. Instance not found: " + InstanceName + ".");
                        break;
                    case DbErrorType.ServerNotFound:
                        System.Windows.MessageBox.Show("Cannot find database server. Server not found: " + InstanceName + ".");
                        break;
                    default:
                        ServiceLocator.Instance.Log.Error("SqlServerConnectError: " + ex.Message + "\n" + ex.StackTrace);
                        System.Windows.MessageBox.Show("An unknown error occured while connecting to the database. This error has been logged.\nMessage:" + ex.Message);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures that are not HeliumDbException are always logged and reported with
                // their message.
                ServiceLocator.Instance.Log.Error("SqlServerConnectError(2): " + ex.Message + "\n" + ex.StackTrace);
                System.Windows.MessageBox.Show("An unknown error occured while connecting to the database. This error has been logged.\nMessage:" + ex.Message);
            }
        }

        private void ExecuteCloseCommand(object param)
        {
            IDatabaseBusiness dbBus = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
            string pw = (param as PasswordBox)?.Password ?? string.Empty;
            // Only a PasswordBox parameter updates _password, which GetConnectionData uses later.
            // Otherwise pw is empty and the stored value is left unchanged.
            if (param is PasswordBox)
                _password = pw;
            ConnectionData connectionData = Get(pw);
            // Reset before the attempt, so only the outcome of this attempt can close the dialog.
            OkResult = false;

            try
            {
                // Reaches the server through master first, then switches to the user's choice and
                // tests that connection. If TryConnect throws, the catch blocks report a server
                // failure. A false test instead shows the Library_CannotConnect message.
                dbBus.TryConnect(connectionData);
                connectionData.Database = SelectedSqlServerDatabase;

                if (dbBus.ConnectTestToDatabase(connectionData))
                {
                    OkResult = true;
                }
                else
                {
                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_CannotConnect", StringCasing.Normal), "");
                }
            }
            catch (HeliumDbException ex)
            {
                MessageBoxWindow.ShowMessage
                (
                    $"{TranslationHelper.GetString("Error_CannotConnectToServer", StringCasing.Normal)}"
                    + "\r\n\r\n"
                    + $"ERROR TYPE: {(int)ex.ErrorType}"
                    + "\r\n"
                    + $"ERROR CODE: {ex.ErrorCode}",
                    ""
                );

                ServiceLocator.Instance.Log.Warning("Unable to connect to database. " + ex.Message);
            }
            catch (Exception ex)
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Error_CannotConnectToServer", StringCasing.Normal), "");
                ServiceLocator.Instance.Log.Warning("Unable to connect to database. " + ex.Message);
            }

            // CloseEvent is raised only after a successful test. The window sets DialogResult from
            // OkResult and then closes.
            if (OkResult)
                CloseEvent.Invoke(this, EventArgs.Empty);
        }

        public bool IsValid
        {
            get
            {
                // Confirming needs a selected database, not just a typed instance name.
                return !string.IsNullOrEmpty(InstanceName) && !string.IsNullOrEmpty(SelectedSqlServerDatabase);
            }
        }

        public bool WindowsAuth
        {
            get
            {
                return _windowsAuth;
            }
            set
            {
                _windowsAuth = value;

                OnPropertyChanged<bool>(() => WindowsAuth);
                // Keeps SqlAuth the inverse of WindowsAuth. Setting SqlAuth on its own does not
                // update WindowsAuth.
                SqlAuth = !_windowsAuth;
            }
        }

        public bool SqlAuth
        {
            get
            {
                return _sqlAuth;
            }
            set
            {
                _sqlAuth = value;

                OnPropertyChanged<bool>(() => SqlAuth);
            }
        }

        public string InstanceName
        {
            get
            {
                return _instanceName;
            }
            set
            {
                _instanceName = value;

                OnPropertyChanged<string>(() => InstanceName);
            }
        }

        public string User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;

                OnPropertyChanged<string>(() => User);
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;

                OnPropertyChanged<string>(() => Password);
            }
        }

        public List<string> SqlServerDatabaseList
        {
            get
            {
                return _sqlServerDatabaseList;
            }
            set
            {
                _sqlServerDatabaseList = value;

                OnPropertyChanged(() => SqlServerDatabaseList);
            }
        }

        public string SelectedSqlServerDatabase
        {
            get
            {
                return _selectedSqlServerDatabase;
            }
            set
            {
                _selectedSqlServerDatabase = value;

                OnPropertyChanged<string>(() => SelectedSqlServerDatabase);
            }
        }

        /// <summary>
        /// Builds the connection to master that both commands use. Example: when SqlAuth is false,
        /// Username and Password stay unset whatever password is passed in, so an empty string from
        /// a missing PasswordBox does no harm in that mode.
        /// </summary>
        private ConnectionData Get(string password)
        {
            ConnectionData connectionData = new ConnectionData
            {
                Database = "master",
                Server = InstanceName,
                DatabaseType = DatabaseTypes.SQLServer
            };

            if (SqlAuth)
            {
                connectionData.Password = password;
                connectionData.Username = User;
            }

            return connectionData;
        }

        /// <summary>
        /// Builds a new object on each read, pointing at SelectedSqlServerDatabase instead of
        /// master. Credentials are added only when WindowsAuth is false, using the stored _password
        /// rather than the PasswordBox. The password is therefore whatever the last confirm or the
        /// Password setter left there.
        /// </summary>
        public IConnectionData GetConnectionData
        {
            get
            {
                ConnectionData cData = new ConnectionData
                {
                    Database = SelectedSqlServerDatabase,
                    DatabaseType = DatabaseTypes.SQLServer,
                };

                if (!WindowsAuth)
                {
                    cData.Username = User;
                    cData.Password = _password;
                }

                cData.Server = InstanceName;

                return cData;
            }
        }
    }
}
