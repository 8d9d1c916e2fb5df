/*
 * Backs a dialog that either creates or opens a MySQL database. Its bound properties hold the
 * server, credentials, port, SSL options and database name, and three commands act on them. The
 * show-databases command logs into the server's "mysql" system database with the password taken
 * from the view's PasswordBox. It then fills MySqlDatabaseList and calls UpdateListAction so the
 * view can refresh. The close command connects again and runs the check that Mode selects, raising
 * CloseEvent only when OkResult ends true, after which the view reads OkResult and
 * GetConnectionData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Helium.App.Dal.Exceptions;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.Abstractions.Types;
using ServiceLocator = Helium.App.Infrastructure.Bootstrapper.ServiceLocator;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DatabaseManagement.MySql
{
    public class MySqlVm : ViewModelBase
    {
        /// <summary>
        /// Replaced as a whole by the show-databases command; entries come straight from the
        /// business service.
        /// </summary>
        private List<string> _mySqlDatabaseList;
        private string _selectedMySqlDatabase;
        /// <summary>
        /// The defaults point at a local server with the root account; both stay editable through
        /// the bound properties.
        /// </summary>
        private string _instanceName = "localhost";
        private string _user = "root";
        /// <summary>
        /// The close command fills this field from the PasswordBox, not through Password, so the
        /// captured value raises no change notification; GetConnectionData reads it from here.
        /// </summary>
        private string _password;
        private int _port;
        private string _database;
        private bool _invalidDatabaseName;
        private bool _secureConnection;
        private bool _verifyServerCertificate;
        private string _sslRootCertificate;

        public RelayCommand ShowDatabasesCommand { get; }

        public RelayCommand CloseCommand { get; }

        public RelayCommand BrowseRootCertificateCommand { get; }

        /// <summary>
        /// Raised by the close command only after a successful check; the window subscribes to set
        /// its DialogResult and close.
        /// </summary>
        public EventHandler? CloseEvent { get; set; }

        public MySqlModes Mode { get; set; }    

        /// <summary>
        /// Invoked right after MySqlDatabaseList is replaced, letting the view rebind its list
        /// control to the new list.
        /// </summary>
        public Action UpdateListAction { get; set; }

        public List<string> MySqlDatabaseList
        {
            get { return _mySqlDatabaseList; }
            set
            {
                _mySqlDatabaseList = value;
                OnPropertyChanged(() => MySqlDatabaseList);
            }
        }

        public string SelectedMySqlDatabase
        {
            get { return _selectedMySqlDatabase; }
            set
            {
                _selectedMySqlDatabase = value;
                OnPropertyChanged(() => SelectedMySqlDatabase);
            }
        }

        public MySqlVm()
        {
            // 3306 is the standard MySQL port; the bound Port property can overwrite it.
            Port = 3306;
            // CloseCommand is enabled only while IsValid holds, and ShowDatabasesCommand only
            // while a server name is entered.
            CloseCommand = new RelayCommand(ExecuteCloseCommand, () => IsValid);
            ShowDatabasesCommand = new RelayCommand(ExecuteGetDatabasesCommand,
                () => !string.IsNullOrEmpty(InstanceName));
            BrowseRootCertificateCommand = new RelayCommand(ExecuteBrowseRootCertificateCommand);
        }

        /// <summary>
        /// True only when the latest close command run passed its mode's check; each run resets it
        /// to false first.
        /// </summary>
        public bool OkResult { get; private set; }

        /// <summary>
        /// Reads the password from the PasswordBox passed as parameter and calls TryConnect. In
        /// Create mode it fails if the named database already exists; in Open mode the test
        /// connection to the selected database must succeed. Every failure shows a message and
        /// leaves OkResult false, so the dialog stays open.
        /// </summary>
        private async void ExecuteCloseCommand(object param)
        {
            var businessService = ServiceLocator.Instance.Resolve<Business.Interfaces.IDatabaseBusiness>();

            var cd = new ConnectionData()
            {
                Database = string.Empty,
                Server = InstanceName,
                DatabaseType = DatabaseTypes.MySQL
            };

            // Any parameter that is not a PasswordBox keeps the password stored by an earlier run.
            if (param is PasswordBox passwordBox)
            {
                _password = passwordBox.Password;
            }

            cd.Password = _password;
            cd.Username = User;
            cd.Port = Port;
            ApplySslSettings(cd);

            // Reset before any check, so an early return or an exception cannot leave a true
            // result from an earlier attempt.
            OkResult = false;

            // An empty password stops here, after cd is built but before any server call.
            if (string.IsNullOrEmpty(_password))
            {
                MessageBoxWindow.ShowMessage("No password entered", "");
                return;
            }

            // Create uses the typed name, Open uses the name picked from the fetched list.
            var database = Mode == MySqlModes.Create ? Database : SelectedMySqlDatabase;

            try
            {
                // Called before the mode checks; if it throws, the catch blocks below report the
                // error and OkResult stays false.
                businessService.TryConnect(cd);
                if (Mode == MySqlModes.Create)
                {
                    if ( await businessService.CheckIfDatabaseExistsAsync(cd, database))
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Error_DatabaseAlreadyExists"));
                    }
                    else
                    {
                        OkResult = true;
                    }
                }
                else if (Mode == MySqlModes.Open)
                {
                    // Only Open puts the database name into cd; Create checks for an existing
                    // database with cd's Database still empty.
                    cd.Database = database;
                    if (businessService.ConnectTestToDatabase(cd))
                    {
                        OkResult = true;
                    }
                    else
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_CannotConnect"));
                    }
                }
            }
            catch (HeliumDbException dbe)
            {
                // The enum is cast to int, so the numeric error type appears next to the
                // exception's ErrorCode below the translated text.
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Error_CannotConnectToServer") +
                                             "\r\n\r\n" +
                                             $"ERROR TYPE: {(int)dbe.ErrorType}" +
                                             "\r\n" +
                                             $"ERROR CODE: {dbe.ErrorCode}");

                ServiceLocator.Instance.Log.Warning("Unable to connect to database. " + dbe.Message);
            }
            catch (Exception ex)
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Error_CannotConnectToServer"));
                ServiceLocator.Instance.Log.Warning("Unable to connect to database. " + ex.Message);
            }

            // Also reached after either catch block; since those leave OkResult false, a failed
            // attempt never closes the dialog.
            if (OkResult)
            {
                CloseEvent.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Open mode needs only a selected database; Create mode needs server, new database name
        /// and user. The password is not part of this check; the close command rejects an empty one
        /// itself.
        /// </summary>
        public bool IsValid => Mode == MySqlModes.Open
            ? (!string.IsNullOrEmpty(SelectedMySqlDatabase))
            : (!string.IsNullOrEmpty(InstanceName) &&
            !string.IsNullOrEmpty(Database) &&
            !string.IsNullOrEmpty(User));

        public string InstanceName
        {
            get { return _instanceName; }
            set
            {
                _instanceName = value;
                OnPropertyChanged(() => InstanceName);
            }
        }

        public string User
        {
            get { return _user; }
            set
            {
                _user = value;
                OnPropertyChanged(() => User);
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(() => Password);
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {
                _port = value;
                OnPropertyChanged(() => Port);
            }
        }

        public string Database
        {
            get { return _database; }
            set
            {
                _database = value;
                OnPropertyChanged(() => Database);
                // Each assignment revalidates, so InvalidDatabaseName follows the name as it is
                // typed.
                ValidateDatabaseName();
            }
        }

        public bool InvalidDatabaseName
        {
            get { return _invalidDatabaseName; }
            set
            {
                _invalidDatabaseName = value;
                OnPropertyChanged(() => InvalidDatabaseName);
            }
        }

        public bool SecureConnection
        {
            get { return _secureConnection; }
            set
            {
                _secureConnection = value;
                OnPropertyChanged(() => SecureConnection);
            }
        }

        public bool VerifyServerCertificate
        {
            get { return _verifyServerCertificate; }
            set
            {
                _verifyServerCertificate = value;
                OnPropertyChanged(() => VerifyServerCertificate);
            }
        }

        public string SslRootCertificate
        {
            get { return _sslRootCertificate; }
            set
            {
                _sslRootCertificate = value;
                OnPropertyChanged(() => SslRootCertificate);
            }
        }

        private void ExecuteBrowseRootCertificateCommand(object param)
        {
            // The filter offers .crt, .pem and .cer files plus all files; if the dialog returns
            // false the current path is kept.
            if (GeneralToolHelpers.OpenFileDialogNew(out var file, string.Empty, string.Empty, "Certificates|*.crt;*.pem;*.cer|All files|*.*", ".crt"))
            {
                SslRootCertificate = file;
            }
        }

        /// <summary>
        /// Copies the three SSL options onto the connection data; GetConnectionData and Get set the
        /// same fields inline.
        /// </summary>
        private void ApplySslSettings(ConnectionData cd)
        {
            cd.SecureConnection = SecureConnection;
            cd.VerifyServerCertificate = VerifyServerCertificate;
            cd.SslRootCertificate = SslRootCertificate;
        }

        private void ValidateDatabaseName()
        {
            // The flag is the negation of the validator's result for MySQL rules, so true means
            // the current name is rejected.
            InvalidDatabaseName = !DatabaseNameValidator.DatabaseNameValid(Database, DatabaseTypes.MySQL);
        }

        /// <summary>
        /// Builds a new object from the current values on every read. It takes the password from
        /// _password, so it only carries one after the close command has stored it.
        /// </summary>
        public Helium.Dal.Core.Abstractions.Interfaces.IConnectionData GetConnectionData => new ConnectionData
        {
            Database = Mode == MySqlModes.Create ? Database : SelectedMySqlDatabase,
            DatabaseType = DatabaseTypes.MySQL,
            Username = User,
            Password = _password,
            Port = Port,
            Server = InstanceName,
            SecureConnection = SecureConnection,
            VerifyServerCertificate = VerifyServerCertificate,
            SslRootCertificate = SslRootCertificate
        };

        /// <summary>
        /// Targets the built-in "mysql" system database, which every MySQL server has, so databases
        /// can be listed before one is chosen. Port is not set here; the caller assigns it.
        /// </summary>
        ConnectionData Get(string password)
        {
            var cd = new ConnectionData()
            {
                Database = "mysql",
                Server = InstanceName,
                DatabaseType = DatabaseTypes.MySQL,
                Password = password,
                Username = User,
                SecureConnection = SecureConnection,
                VerifyServerCertificate = VerifyServerCertificate,
                SslRootCertificate = SslRootCertificate
            };

            return cd;
        }

        /// <summary>
        /// Lists the server's databases for Open mode. Unlike the close command, this keeps the
        /// password in a local and never stores it in _password.
        /// </summary>
        private void ExecuteGetDatabasesCommand(object param)
        {
            try
            {
                var businessService = ServiceLocator.Instance.Resolve<Business.Interfaces.IDatabaseBusiness>();

                var password = string.Empty;
                if (param is PasswordBox passwordBox)
                {
                    password = passwordBox.Password;
                }

                var cSql = Get(password);
                cSql.Port = Port;

                // An empty password shows a message and leaves the current list unchanged.
                if (string.IsNullOrEmpty(password))
                {
                    MessageBoxWindow.ShowMessage("No password entered", "");
                    return;
                }

                // The setter raises change notification, and UpdateListAction additionally lets
                // the window assign ItemsSource directly.
                MySqlDatabaseList = businessService.GetMySqlDatabases(cSql).ToList();
                UpdateListAction?.Invoke();
            }
            catch (HeliumDbException dbe)
            {
                // Known error types get a specific message naming the server; only the default
                // case and the general catch write to the log, including the stack trace.
                switch (dbe.ErrorType)
                {
                    case DbErrorType.AccessDenied:
                        System.Windows.MessageBox.Show("Unable to log in using the provided credentials.");
                        break;
                    case DbErrorType.InstanceNotFound:
                        System.Windows.MessageBox.Show("Unable to connect to database server at " + InstanceName +
                                                       ".");
                        break;
                    case DbErrorType.ServerNotFound:
                        System.Windows.MessageBox.Show("Cannot find database server at " + InstanceName + ".");
                        break;
                    default:
                        ServiceLocator.Instance.Log.Warning($"MySqlConnectError: {dbe.Message}\n{dbe.StackTrace}");
                        System.Windows.MessageBox.Show(
                            "An unknown error occured while connecting to the database. This error has been logged.");
                        break;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning($"MySqlConnectError(2): {ex.Message}\n{ex.StackTrace}");
                System.Windows.MessageBox.Show(
                    "An unknown error occured while connecting to the database. This error has been logged.");
            }
        }
    }
}
