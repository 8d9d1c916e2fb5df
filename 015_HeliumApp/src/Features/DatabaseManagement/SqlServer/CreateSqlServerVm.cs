/*
 * Backs the dialog that collects a SQL Server instance, an authentication mode and the name of a
 * new database, and checks the entry before the dialog may close. The close command connects to
 * the instance's master database and asks whether the chosen database already exists. Only when it
 * does not is OkResult set and CloseEvent raised, which the owning window handles by closing
 * itself. The bound properties raise change notifications, and the WindowsAuth setter drives
 * SqlAuth so the two stay opposite. Afterwards the caller reads GetConnectionData, which points at
 * the new database rather than at master.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Helium.App.Dal.Exceptions;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.App.Features.DatabaseManagement.SqlServer
{
    public class CreateSqlServerVm : Telerik.Windows.Controls.ViewModelBase
    {
        private bool _windowsAuth;
        private bool _sqlAuth;
        private string _instanceName;
        private string _user;
        private string _password;
        private string _database;
        /// <summary>
        /// Result of the last name-format check, refreshed on every assignment to Database.
        /// </summary>
        private bool _invalidDatabaseName;

        public RelayCommand CloseCommand
        {
            get;
        }

        public EventHandler CloseEvent
        {
            get;
            set;
        }

        public CreateSqlServerVm()
        {
            // CanExecute reads IsValid, so the command stays disabled until the instance name and
            // the database name are both non-empty.
            CloseCommand = new RelayCommand(ExecuteCloseCommand, () => IsValid);
            // Preset to the SQLEXPRESS named instance on the local machine, where the dot stands
            // for the local server.
            InstanceName = ".\\SQLEXPRESS";
        }

        public bool OkResult { get; private set; }

        /// <summary>
        /// The parameter is expected to be the PasswordBox, because its password is read directly
        /// rather than through a binding. Any other parameter leaves _password as it was.
        /// </summary>
        private async void ExecuteCloseCommand(object param)
        {
            IDatabaseBusiness dbBus = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
            // Connects to master rather than to Database, because the target database is not
            // supposed to exist yet.
            ConnectionData connectionData = new ConnectionData
            {
                Database = "master",
                Server = InstanceName,
                DatabaseType = DatabaseTypes.SQLServer
            };

            // Under Windows authentication, no username or password is put on the connection.
            if (SqlAuth)
            {
                if (param is PasswordBox pwbox)
                    _password = pwbox.Password;

                connectionData.Password = _password;
                connectionData.Username = User;
            }

            // Reset before the attempt, so a failed attempt made after an earlier success cannot
            // close the dialog.
            OkResult = false;

            try
            {
                dbBus.TryConnect(connectionData);

                // Example: with instance .\SQLEXPRESS and Database Sales, the check runs on master
                // and asks whether Sales exists. If it does, the user is told so and the dialog
                // stays open.
                if (await dbBus.CheckIfDatabaseExistsAsync(connectionData, Database))
                {
                    Dialogs.MessageBoxWindow.ShowMessage
                    (
                        TranslationHelper.GetString("Error_DatabaseAlreadyExists", StringCasing.Normal),
                        ""
                    );
                }
                else
                    OkResult = true;

            }
            catch (HeliumDbException ex)
            {
                // Adds the numeric error type and the error code to the translated message, so
                // different connection failures can be told apart.
                Dialogs.MessageBoxWindow.ShowMessage
                (
                    $"{TranslationHelper.GetString("Error_CannotConnectToServer", StringCasing.Normal)}" 
                    + "\r\n\r\n"
                    + $"ERROR TYPE: {(int)ex.ErrorType}"
                    + "\r\n"
                    + $"ERROR CODE: {ex.ErrorCode}",
                    ""
                );

                ServiceLocator.Instance.Log.Warning("Unable to connect to database. " + ex.Message);
                OkResult = false;
            }
            catch (Exception ex)
            {
                // Any other failure gets only the translated message, without the type or the
                // code.
                Dialogs.MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Error_CannotConnectToServer", StringCasing.Normal), "");
                ServiceLocator.Instance.Log.Warning("Unable to connect to database. " + ex.Message);

                OkResult = false;
            }

            // CloseEvent is raised only after a successful check. The window sets DialogResult
            // from OkResult and then closes.
            if (OkResult)
                CloseEvent.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Checks only that both strings are non-empty. The name-format result is kept separately
        /// in InvalidDatabaseName.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(InstanceName) && !string.IsNullOrEmpty(Database);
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

                OnPropertyChanged(() => Password);
            }
        }

        public string Database
        {
            get
            {
                return _database;
            }
            set
            {
                _database = value;

                OnPropertyChanged<string>(() => Database);
                // Runs after the change notification, so InvalidDatabaseName follows every edit of
                // the name.
                ValidateDatabaseName();
            }
        }

        public bool InvalidDatabaseName
        {
            get
            {
                return _invalidDatabaseName;
            }
            set
            {
                _invalidDatabaseName = value;

                OnPropertyChanged<bool>(() => InvalidDatabaseName);
            }
        }

        private void ValidateDatabaseName()
        {
            InvalidDatabaseName = !DatabaseNameValidator.DatabaseNameValid(Database, DatabaseTypes.SQLServer);
        }

        /// <summary>
        /// Builds a new object on each read from the current state, using the target Database
        /// instead of master. Credentials are added only when WindowsAuth is false, which matches
        /// SqlAuth being true as long as the WindowsAuth setter kept the two opposite. The password
        /// comes from _password, which is filled by the close command or by the Password setter.
        /// </summary>
        public IConnectionData GetConnectionData
        {
            get
            {
                ConnectionData cData = new ConnectionData
                {
                    Database = Database,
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
