/*
 * Drives a dialog that collects PostgreSQL server settings and then either names a new database to
 * create or picks an existing one to open, depending on Mode. The show-databases command logs in
 * with the password from a PasswordBox passed as the command parameter, and fills
 * PostgreSQLDatabaseList for selection. The close command reads that password again, checks the
 * server and the chosen database, and raises CloseEvent only when the checks pass. A caller then
 * reads OkResult and GetConnectionData, which carries the password only after the close command
 * has stored it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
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
using Telerik.Windows.Controls;
using Action = System.Action;

namespace Helium.App.Features.DatabaseManagement.PostgreSQL
{
    public class PostgreSQLViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for CloseCommand; its can-execute check is IsValid, so the rules there
        /// decide when the dialog can be confirmed.
        /// </summary>
        private readonly RelayCommand closeCommand;

        public RelayCommand ShowDatabasesCommand { get; }
        /// <summary>
        /// Selects how the close command checks input: Create requires that Database does not exist
        /// yet, Open test-connects to SelectedPostgreSQLDatabase.
        /// </summary>
        public PostgreSqlModes Mode { get; set; }
        public Action UpdateListAction { get; set; }
        public RelayCommand CloseCommand => closeCommand;
        public EventHandler CloseEvent { get; set; }
        public bool OkResult { get; private set; }

        private List<string> _postgreSQLDatabaseList;
        private string _selectedPostgreSQLDatabase;
        private string instanceName;
        private int port;
        private string user;
        /// <summary>
        /// Set only by executeCloseCommand from the PasswordBox; the show-databases command uses
        /// its own local copy and leaves this field unchanged.
        /// </summary>
        private string password;
        private string database;

        public List<string> PostgreSQLDatabaseList
        {
            get => _postgreSQLDatabaseList;
            set
            {
                _postgreSQLDatabaseList = value;
                OnPropertyChanged(() => PostgreSQLDatabaseList);
            }
        }

        public string SelectedPostgreSQLDatabase
        {
            get => _selectedPostgreSQLDatabase;
            set
            {
                _selectedPostgreSQLDatabase = value;
                OnPropertyChanged(() => SelectedPostgreSQLDatabase);
            }
        }

        public string InstanceName
        {
            get => instanceName;
            set
            {
                instanceName = value;
                OnPropertyChanged(() => InstanceName);
            }
        }

        public int Port
        {
            get => port;
            set
            {
                port = value;
                OnPropertyChanged(() => Port);
            }
        }

        public string User
        {
            get => user;
            set
            {
                user = value;
                OnPropertyChanged(() => User);
            }
        }

        public string Password
        {
            get => password;
            set
            {
                password = value;
                OnPropertyChanged(() => Password);
            }
        }

        public string Database
        {
            get => database;
            set
            {
                database = value;
                OnPropertyChanged(() => Database);
            }
        }

        public PostgreSQLViewModel()
        {
            // 5432 is the standard PostgreSQL port; the host and user defaults point at a local
            // server and its default superuser account.
            this.Port = 5432;
            this.instanceName = "localhost";
            this.User = "postgres";

            // Listing databases needs only a host name, so this command is enabled before a user
            // or database is filled in.
            this.ShowDatabasesCommand = new RelayCommand(executeGetDatabasesCommand, () => { return !string.IsNullOrEmpty(InstanceName); });
            this.closeCommand = new RelayCommand(executeCloseCommand, () => { return IsValid; });
        }

        /// <summary>
        /// Builds a server-level connection with an empty database name, then applies the check for
        /// the current Mode; an exception from the data layer is shown and logged, and OkResult
        /// stays false. Being async void, its outcome reaches the caller only through OkResult and
        /// CloseEvent.
        /// </summary>
        private async void executeCloseCommand(object param)
        {
            var db = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
            var connectionData = new ConnectionData
            {
                Database = string.Empty,
                Server = InstanceName,
                DatabaseType = WeltaVan.DatabaseTypes.PostgreSQL,
            };

            var passwordBox = param as PasswordBox;
            this.password = passwordBox.Password;

            connectionData.Password = password;
            connectionData.Username = this.User;
            connectionData.Port = Port;

            // Reset first so that a success from an earlier attempt cannot close the dialog when
            // this attempt fails.
            OkResult = false;

            if (string.IsNullOrEmpty(password))
            {
                MessageBoxWindow.ShowMessage("No password entered", "");
                return;
            }

            // Create uses the typed name; any other mode, Open included, uses the list selection.
            string dbName = Mode switch
            {
                PostgreSqlModes.Create => this.Database,
                _ => this.SelectedPostgreSQLDatabase
            };

            try
            {
                // Runs before the mode checks; only an exception it throws stops the flow here.
                db.TryConnect(connectionData);

                if(Mode == PostgreSqlModes.Create)
                {
                    // The existence check runs on the server connection, whose Database is still
                    // empty at this point.
                    if (await db.CheckIfDatabaseExistsAsync(connectionData, dbName))
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Error_DatabaseAlreadyExists"), "");
                        return;
                    }

                    OkResult = true;
                }
                else if(Mode == PostgreSqlModes.Open)
                {
                    // Only Open mode puts the database name into the connection, so the test
                    // targets that database itself.
                    connectionData.Database = dbName;
                    if(db.ConnectTestToDatabase(connectionData))
                    {
                        OkResult = true;
                    }
                    else
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_CannotConnect"), "");
                    }
                }
            }
            catch (HeliumDbException dbEx)
            {
                // ErrorType is cast to its integer value, so the message shows numbers rather than
                // enum names under the translated heading.
                MessageBoxWindow.ShowMessage($"{TranslationHelper.GetString("Error_CannotConnectToServer")}\r\n\r\n" +
                    $"{$"ERROR TYPE: {(int)dbEx.ErrorType}"}\r\n" +
                    $"ERROR CODE: {dbEx.ErrorCode}", "");

                ServiceLocator.Instance.Log.Error("Unable to connect to database.", dbEx);
            }
            catch (Exception ex)
            {
                MessageBoxWindow.ShowMessage($"{TranslationHelper.GetString("Error_CannotConnectToServer")}", "");
                ServiceLocator.Instance.Log.Error("Unable to connect to database.", ex);
            }

            // Reached on every path that does not return early; only a passed check raises
            // CloseEvent.
            if(OkResult)
            {
                CloseEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Open mode needs only a selection from the list; Create needs host, new database name and
        /// user, while Port and password are not checked here.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (Mode == PostgreSqlModes.Open)
                {
                    return !string.IsNullOrEmpty(SelectedPostgreSQLDatabase);
                }
                else
                {
                    return !(string.IsNullOrEmpty(InstanceName) ||
                         string.IsNullOrEmpty(Database) ||
                         string.IsNullOrEmpty(User));
                }
            }
        }

        /// <summary>
        /// Builds a new object on every read; Database follows Mode the same way as in
        /// executeCloseCommand, and Password is the field that command stored.
        /// </summary>
        public IConnectionData GetConnectionData => new ConnectionData
        {
            Database = this.Mode == PostgreSqlModes.Create ? Database : SelectedPostgreSQLDatabase,
            DatabaseType = WeltaVan.DatabaseTypes.PostgreSQL,
            Username = this.User,
            Password = this.password,
            Port = this.Port,
            Server = this.InstanceName
        };

        /// <summary>
        /// Targets the database named postgres so the server can be queried before any user
        /// database is chosen; Port is left for the caller to set.
        /// </summary>
        private IConnectionData Get(string password) => new ConnectionData
        {
            Database = "postgres",
            Server = InstanceName,
            DatabaseType = WeltaVan.DatabaseTypes.PostgreSQL,
            Password = password,
            Username = this.User
        };

        private void executeGetDatabasesCommand(object param)
        {
            try
            {
                var db = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();

                var passwordBox = param as PasswordBox;
                var password = passwordBox.Password;

                var connectionData = Get(password);
                connectionData.Port = Port;

                // This check comes after the connection data is built but before any server call.
                if (string.IsNullOrEmpty(password))
                {
                    MessageBoxWindow.ShowMessage("No password entered", "");
                    return;
                }

                this.PostgreSQLDatabaseList = db.GetPostgreSQLDatabases(connectionData).ToList();
                UpdateListAction?.Invoke();
            }
            catch (HeliumDbException dbEx)
            {
                // Known error kinds get a plain message naming the host; only unrecognized kinds
                // are logged with their stack trace.
                switch (dbEx.ErrorType)
                {
                    case DbErrorType.Authentication:
                        MessageBox.Show("Unable to log in using the provided credentials.");
                        break;

                    case DbErrorType.Network:
                        MessageBox.Show("Unable to connect to database server at " + InstanceName + ".");
                        break;

                    case DbErrorType.DatabaseNotFound:
                        MessageBox.Show("Cannot find database server at " + InstanceName + ".");
                        break;

                    default:
                        ServiceLocator.Instance.Log.Error($"PostgreSqlConnectError: {dbEx.Message}\n{dbEx.StackTrace}");
                        MessageBox.Show("An unknown error occured while connecting to the database. This error has been logged.");
                        break;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Error($"PostgreSqlConnectError(2): {ex.Message}\n{ex.StackTrace}");
                MessageBox.Show("An unknown error occured while connecting to the database. This error has been logged.");
            }
        }
    }
}
