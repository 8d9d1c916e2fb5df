/*
 * Drives a dialog where the user picks a database engine (SQLite file, SQL Server, MySQL or
 * PostgreSQL), enters connection details into a DatabaseSettings object and tests them. Changes in
 * that object trigger re-evaluation of Save and of the current engine's list command, whose
 * CanExecute checks read the same settings. The list commands build a repository through
 * GetDatabaseRepository and fill a sorted list of database names. Save copies the chosen names
 * into the settings, tests a connection and closes the RadWindow with DialogResult true on
 * success. DatabaseSettings must be assigned before any command or validity check runs, because
 * they all dereference it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.Api.Dal.Core;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Models.Exceptions;
using Helium.Models;
using Helium.Abstractions.Types;
using Microsoft.Win32;
using Streamer.Launcher.Annotations;
using Streamer.Launcher.Commands.Base;
using Streamer.Launcher.Interfaces;
using Streamer.Launcher.Models;
using Streamer.Launcher.ViewModels.Partials;
using Telerik.Windows.Controls;

namespace Streamer.Launcher.ViewModels;

public class OpenDatabaseWindowViewModel : IViewModel, INotifyPropertyChanged
{
    #region Fields

    private readonly IImLog _logger;
    /// <summary>
    /// Passed to every DataAccessBase that GetDatabaseRepository builds.
    /// </summary>
    private readonly IConnectionProps _connectionProps;

    /// <summary>
    /// Command fields are filled lazily by their properties and then reused, so
    /// RaiseCanExecuteChanged reaches the same instance that was handed out.
    /// </summary>
    private ICommand _browseForSQLiteDatabaseCommand;
    private DatabaseSettings _databaseSettings;

    /// <summary>
    /// Name lists for each server engine are filled by that engine's list command and replaced
    /// wholesale on each successful load.
    /// </summary>
    private List<string> _sqlServerDatabaseList;
    private string _selectedSqlServerDatabase;
    private ICommand _showSqlServerDatabasesCommand;
    private ICommand _saveCommand;

    /// <summary>
    /// Starts as SQLite; because the property setter acts only on a change, assigning a settings
    /// object whose SelectedType is SQLite raises no visibility notifications.
    /// </summary>
    private DatabaseTypes _selectedDatabaseType = DatabaseTypes.SQLite;

    /// <summary>
    /// Chosen database names per engine; Save copies all three into DatabaseSettings.
    /// </summary>
    private string _selectedMySqlDatabase;
    private string _selectedPostgreDatabase;
    private ICommand _showMySqlDatabasesCommand;
    private ICommand _showPostgreDatabasesCommand;
    private ICommand _showDatabasesCommand;
    private List<string> _mySqlDatabaseList;
    private List<string> _postgreDatabaseList;

    #endregion Fields

    #region Constructor

    /// <summary>
    /// DatabaseSettings isn't assigned here; the owner must set it before any command or validity
    /// check is evaluated.
    /// </summary>
    public OpenDatabaseWindowViewModel(IImLog logger, IConnectionProps connectionProps)
    {
        _logger = logger;
        _connectionProps = connectionProps;

        // Fills the engine choices before anything reads DatabaseTypeList, which raises no change
        // notification of its own.
        InitDatabaseTypeList();
    }

    #endregion Constructor

    #region Methods

    private void InitDatabaseTypeList()
    {
        var list = new List<DatabaseTypeComboBoxItem>
        {
            new()
            {
                DatabaseType = DatabaseTypes.SQLite, DisplayValue = "SQLite"
            },
            new()
            {
                DatabaseType = DatabaseTypes.SQLServer, DisplayValue = "SQL Server"
            },
            new()
            {
                DatabaseType = DatabaseTypes.MySQL, DisplayValue = "MySQL"
            },
            new()
            {
                DatabaseType = DatabaseTypes.PostgreSQL, DisplayValue = "PostgreSQL"
            }
        };

        DatabaseTypeList = list;
    }

    /// <summary>
    /// Decides whether Save may run for the current engine: SQLite needs only a file name, while
    /// the server engines need valid credentials plus a chosen database. For example, MySQL with
    /// address, user, password and port 3306 but no selected database gives false. A type not
    /// covered by the switch also gives false.
    /// </summary>
    private bool FormIsValid
    {
        get
        {
            switch (SelectedDatabaseType)
            {
                case DatabaseTypes.SQLite:
                    if (!String.IsNullOrEmpty(DatabaseSettings.SQLiteDatabaseFilename))
                        return true;

                    break;

                case DatabaseTypes.SQLServer:
                    if (SqlServerCredentialsValid && !String.IsNullOrEmpty(SelectedSqlServerDatabase))
                        return true;

                    break;

                case DatabaseTypes.MySQL:
                    if (MySqlCredentialsValid && !String.IsNullOrEmpty(SelectedMySqlDatabase))
                        return true;

                    break;

                case DatabaseTypes.PostgreSQL:
                    if (PostgreCredentialsValid && !String.IsNullOrEmpty(SelectedPostgreDatabase))
                        return true;

                    break;
            }

            return false;
        }
    }

    #endregion Methods

    #region Properties

    #region ShowDatabasesCommand

    /// <summary>
    /// Holds Visibility.Visible, the enum's default, until SelectedDatabaseType first changes.
    /// </summary>
    private Visibility _showDatabasesVisible { get; set; }

    public Visibility ShowDatabasesVisible
    {
        get => _showDatabasesVisible;
        set
        {
            _showDatabasesVisible = value;

            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Opens a file picker limited to .db files; only a confirmed choice is stored, and storing it
    /// raises the settings' change event, which re-evaluates Save.
    /// </summary>
    public ICommand BrowseForSQLiteDatabaseCommand => _browseForSQLiteDatabaseCommand ??= new RelayCommand<object>(obj =>
    {
        var dialog = new OpenFileDialog();
        dialog.DefaultExt = ".db";
        dialog.Filter = "SQLite database (*.db)|*.db";

        bool? result = dialog.ShowDialog();

        if (result == true)
        {
            // Saving path.
            DatabaseSettings.SQLiteDatabaseFilename = dialog.FileName;
        }
    });

    /// <summary>
    /// All three fields must be non-empty; SQL Server has no port check, unlike the two engines
    /// below.
    /// </summary>
    private bool SqlServerCredentialsValid =>
        !String.IsNullOrEmpty(DatabaseSettings.SqlServerInstanceName) &&
        !String.IsNullOrEmpty(DatabaseSettings.SqlServerUserName) &&
        !String.IsNullOrEmpty(DatabaseSettings.SqlServerPassword);

    /// <summary>
    /// The port must be positive; a fresh DatabaseSettings starts with 3306, so this passes unless
    /// the port is set to 0 or a negative value.
    /// </summary>
    private bool MySqlCredentialsValid =>
        !String.IsNullOrEmpty(DatabaseSettings.MySqlAddress) &&
        !String.IsNullOrEmpty(DatabaseSettings.MySqlUserName) &&
        !String.IsNullOrEmpty(DatabaseSettings.MySqlPassword) &&
        DatabaseSettings.MySqlPort > 0;

    private bool PostgreCredentialsValid =>
        !String.IsNullOrEmpty(DatabaseSettings.PostgreAddress) &&
        !String.IsNullOrEmpty(DatabaseSettings.PostgreUserName) &&
        !String.IsNullOrEmpty(DatabaseSettings.PostgrePassword) &&
        DatabaseSettings.PostgrePort > 0;

    #endregion ShowDatabasesCommand

    #region Save

    /// <summary>
    /// Routes to the list command of the selected engine; SQLite has no server to list, so nothing
    /// happens for it. This command has no CanExecute of its own.
    /// </summary>
    public ICommand ShowDatabasesCommand => _showDatabasesCommand ??= new RelayCommand<object>(window =>
    {
        switch (SelectedDatabaseType)
        {
            case DatabaseTypes.SQLite:
                break;

            case DatabaseTypes.SQLServer:
                ShowSqlServerDatabasesCommand.Execute(null);
                break;

            case DatabaseTypes.MySQL:
                ShowMySqlDatabasesCommand.Execute(null);
                break;

            case DatabaseTypes.PostgreSQL:
                ShowPostgreDatabasesCommand.Execute(null);
                break;
        }
    });

    /// <summary>
    /// Copies all three selected names into the settings whatever the engine, then tests a
    /// connection only when the parameter is a RadWindow. If TestConnection returns false, the
    /// window stays open and no message appears; exceptions become message boxes. CanExecute
    /// follows FormIsValid.
    /// </summary>
    public ICommand SaveCommand => _saveCommand ??= new RelayCommand<object>(window =>
    {
        DatabaseSettings.SelectedType = SelectedDatabaseType;
        DatabaseSettings.MySqlDatabaseName = SelectedMySqlDatabase;
        DatabaseSettings.SqlServerDatabaseName = SelectedSqlServerDatabase;
        DatabaseSettings.PostgreDatabaseName = SelectedPostgreDatabase;

        if (window is RadWindow radWindow)
        {
            // SQLite maps to an empty name, which GetDatabaseRepository ignores because it uses
            // the file name instead; the ! only silences nullability warnings.
            var databaseToCheck = (SelectedDatabaseType switch
            {
                DatabaseTypes.MySQL => SelectedMySqlDatabase,
                DatabaseTypes.SQLServer => SelectedSqlServerDatabase,
                DatabaseTypes.PostgreSQL => SelectedPostgreDatabase,
                _ => string.Empty
            })!;

            var repository = this.GetDatabaseRepository(databaseToCheck);

            try
            {
                // A true result closes the dialog as confirmed, so the caller can read
                // DialogResult.
                if (repository.TestConnection())
                {
                    radWindow.DialogResult = true;

                    radWindow.Close();
                }
            }
            catch (HeliumDbInvalidVersionException ex)
            {
                // A version mismatch shows both versions and, unlike the other failures here,
                // isn't logged.
                MessageBox.Show($"Invalid database version. Expected {ex.ExpectedVersion}. Got {ex.ActualVersion}.");
            }
            catch (HeliumDbException ex)
            {
                // Known error types get a specific message; every database error is then logged
                // with its code.
                switch (ex.ErrorType)
                {
                    case DbErrorType.AccessDenied:
                        MessageBox.Show(
                            "Unable to connect to the selected database using the provided credentials. Please verify that they are correct and try again.");
                        break;

                    case DbErrorType.NoHeliumDatabase:
                        MessageBox.Show("This does not seem to be a Helium database. Please select a valid database.");
                        break;

                    default:
                        MessageBox.Show("An error occurred while trying to open database.");
                        break;
                }

                _logger.Error($"An error occurred while verifying database. Error code: {ex.ErrorCode}.", ex, false);
            }
            catch (Exception ex)
            {
                // Any other exception gets a generic message and is logged together with the
                // exception itself.
                MessageBox.Show("An unknown error occurred while verifying database. This error has been logged.");
                _logger.Error("An unknown error occurred while verifying database.", ex, false);
            }
        }
    }, window => this.FormIsValid);

    /// <summary>
    /// Connects to the master database to enumerate the server's databases. The old list is cleared
    /// first, so after a failure it stays empty, or null if it was never loaded. CanExecute
    /// requires SqlServerCredentialsValid.
    /// </summary>
    public ICommand ShowSqlServerDatabasesCommand => _showSqlServerDatabasesCommand ??= new RelayCommand(() =>
    {
        var repository = this.GetDatabaseRepository("master");

        this.SqlServerDatabaseList?.Clear();

        try
        {
            var dbList = repository.GetSqlServerDatabases();
            // Sorts with the default string comparer; assigning a new list raises PropertyChanged,
            // which a Clear on the old list doesn't.
            this.SqlServerDatabaseList = dbList.OrderBy(x => x).ToList();
        }
        catch (HeliumDbException ex)
        {
            switch (ex.ErrorType)
            {
                case DbErrorType.AccessDenied:
                    MessageBox.Show("Unable to log in using the provided credentials.");
                    break;

                case DbErrorType.InstanceNotFound:
                    MessageBox.Show("Unable to connect to database server at " +
                                    this.DatabaseSettings.SqlServerInstanceName + ".");
                    break;

                case DbErrorType.ServerNotFound:
                    MessageBox.Show("Cannot find database server at " + this.DatabaseSettings.SqlServerInstanceName +
                                    ".");
                    break;

                default:
                    MessageBox.Show("An unknown error occured while connecting to the database. This error has been logged.");
                    // Only this unrecognized case is logged; the known cases show a message alone.
                    this._logger.Error("Unable to list databases.", ex, false);
                    break;
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show("An unknown error occured while connecting to the database. This error has been logged.");
            this._logger.Error("An error occured while listing databases.", ex, false);
        }
    }, () => SqlServerCredentialsValid);

    /// <summary>
    /// Same flow as the SQL Server list, but an empty database name goes into the connection data.
    /// There is no ServerNotFound case here, and the default branch logs only a message, without
    /// the exception.
    /// </summary>
    public ICommand ShowMySqlDatabasesCommand => _showMySqlDatabasesCommand ??= new RelayCommand(() =>
    {
        var repository = this.GetDatabaseRepository("");

        this.MySqlDatabaseList?.Clear();

        try
        {
            var dbList = repository.GetMySqlDatabases();
            this.MySqlDatabaseList = dbList.OrderBy(x => x).ToList();
        }
        catch (HeliumDbException ex)
        {
            switch (ex.ErrorType)
            {
                case DbErrorType.AccessDenied:
                    MessageBox.Show("Unable to log in using the provided credentials.");
                    break;

                case DbErrorType.InstanceNotFound:
                    MessageBox.Show("Unable to connect to database server at " + this.DatabaseSettings.MySqlAddress +
                                    ".");
                    break;

                default:
                    MessageBox.Show("An unknown error occured while connecting to the database.");
                    this._logger.Error("Unable to connect to database.");
                    break;
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show("An unknown error occured while connecting to the database. This error has been logged.");
            this._logger.Error("Unable to connect to database.", ex, false);
        }
    }, () => MySqlCredentialsValid);

    /// <summary>
    /// PostgreSQL counterpart of the MySQL list command, with the same empty database name and
    /// error handling.
    /// </summary>
    public ICommand ShowPostgreDatabasesCommand => _showPostgreDatabasesCommand ??= new RelayCommand(() =>
    {
        var repository = this.GetDatabaseRepository("");

        this.PostgreDatabaseList?.Clear();

        try
        {
            var dbList = repository.GetPostgreDatabases();
            this.PostgreDatabaseList = dbList.OrderBy(x => x).ToList();
        }
        catch (HeliumDbException ex)
        {
            switch (ex.ErrorType)
            {
                case DbErrorType.AccessDenied:
                    MessageBox.Show("Unable to log in using the provided credentials.");
                    break;

                case DbErrorType.InstanceNotFound:
                    MessageBox.Show("Unable to connect to database server at " +
                                    this.DatabaseSettings.PostgreAddress + ".");
                    break;

                default:
                    MessageBox.Show("An unknown error occured while connecting to the database.");
                    this._logger.Error("Unable to connect to database.");
                    break;
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show("An unknown error occured while connecting to the database. This error has been logged.");
            this._logger.Error("Unable to connect to database.", ex, false);
        }
    }, () => PostgreCredentialsValid);

    /// <summary>
    /// Builds connection data for the selected engine and wraps a new DataAccessBase in a
    /// GeneralDataAccess on every call. SQLite uses only the file name and ignores databaseName.
    /// The server engines take address, credentials and databaseName, and MySQL and PostgreSQL also
    /// take a port. All three server engines set UserId to 1.
    /// </summary>
    private GeneralDataAccess GetDatabaseRepository(string databaseName)
    {
        var connectionData = new ConnectionData
        {
            DatabaseType = this.SelectedDatabaseType
        };

        switch (this.SelectedDatabaseType)
        {
            case DatabaseTypes.SQLite:
                connectionData.Filename = this.DatabaseSettings.SQLiteDatabaseFilename;
                break;

            case DatabaseTypes.SQLServer:
                connectionData.Server = this.DatabaseSettings.SqlServerInstanceName;
                connectionData.Database = databaseName;
                connectionData.Username = this.DatabaseSettings.SqlServerUserName;
                connectionData.Password = this.DatabaseSettings.SqlServerPassword;
                connectionData.UserId = 1;
                break;

            case DatabaseTypes.MySQL:
                connectionData.Server = this.DatabaseSettings.MySqlAddress;
                connectionData.Database = databaseName;
                connectionData.Username = this.DatabaseSettings.MySqlUserName;
                connectionData.Password = this.DatabaseSettings.MySqlPassword;
                connectionData.Port = this.DatabaseSettings.MySqlPort;
                connectionData.UserId = 1;
                break;

            case DatabaseTypes.PostgreSQL:
                connectionData.Server = this.DatabaseSettings.PostgreAddress;
                connectionData.Database = databaseName;
                connectionData.Username = this.DatabaseSettings.PostgreUserName;
                connectionData.Password = this.DatabaseSettings.PostgrePassword;
                connectionData.Port = this.DatabaseSettings.PostgrePort;
                connectionData.UserId = 1;
                break;
        }

        var dataAccess = new DataAccessBase(connectionData, _connectionProps);
        return new GeneralDataAccess(dataAccess);
    }

    #endregion Save

    /// <summary>
    /// Contains selected master database type, e.g. SQL Server, MySql, or Sqlite.
    /// </summary>
    public DatabaseTypes SelectedDatabaseType
    {
        get => _selectedDatabaseType;
        set
        {
            // The equality guard skips all notifications and re-evaluation when the same type is
            // set again.
            if (_selectedDatabaseType != value)
            {
                _selectedDatabaseType = value;

                OnPropertyChanged();

                // The four visibility properties are computed from the field, so their changes
                // must be announced by name here.
                OnPropertyChanged("IsSqlServerVisible");
                OnPropertyChanged("IsMySqlVisible");
                OnPropertyChanged("IsSQLiteVisible");
                OnPropertyChanged("IsPostgreVisible");

                // FormIsValid depends on the engine, so Save's enabled state must be refreshed.
                ReEvaluateCanSave();

                // Hidden keeps the button's layout space, unlike Collapsed, so the layout doesn't
                // shift when switching to SQLite.
                if (_selectedDatabaseType == DatabaseTypes.SQLite)
                    ShowDatabasesVisible = Visibility.Hidden;
                else
                    ShowDatabasesVisible = Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// Each assignment raises PropertyChanged, even when the same list is set again.
    /// </summary>
    public List<string> SqlServerDatabaseList
    {
        get => _sqlServerDatabaseList;
        set
        {
            _sqlServerDatabaseList = value;

            OnPropertyChanged();
        }
    }

    public List<string> MySqlDatabaseList
    {
        get => _mySqlDatabaseList;
        set
        {
            _mySqlDatabaseList = value;

            OnPropertyChanged();
        }
    }

    public List<string> PostgreDatabaseList
    {
        get => _postgreDatabaseList;
        set
        {
            _postgreDatabaseList = value;

            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Setting a database name re-evaluates Save, since FormIsValid requires one for the server
    /// engines.
    /// </summary>
    public string SelectedSqlServerDatabase
    {
        get => _selectedSqlServerDatabase;
        set
        {
            _selectedSqlServerDatabase = value;

            OnPropertyChanged();

            ReEvaluateCanSave();
        }
    }

    public string SelectedMySqlDatabase
    {
        get => _selectedMySqlDatabase;
        set
        {
            _selectedMySqlDatabase = value;
            OnPropertyChanged();
            ReEvaluateCanSave();
        }
    }

    public string SelectedPostgreDatabase
    {
        get => _selectedPostgreDatabase;
        set
        {
            _selectedPostgreDatabase = value;
            OnPropertyChanged();
            ReEvaluateCanSave();
        }
    }

    /// <summary>
    /// Plain auto-property, filled once by the constructor.
    /// </summary>
    public IEnumerable<DatabaseTypeComboBoxItem> DatabaseTypeList { get; set; }

    /// <summary>
    /// Collapsed removes the panel from layout, so only the selected engine's panel takes space;
    /// these values derive from the field and are announced by the SelectedDatabaseType setter.
    /// </summary>
    public Visibility IsSQLiteVisible => _selectedDatabaseType == DatabaseTypes.SQLite ? Visibility.Visible : Visibility.Collapsed;

    public Visibility IsSqlServerVisible => _selectedDatabaseType == DatabaseTypes.SQLServer ? Visibility.Visible : Visibility.Collapsed;

    public Visibility IsMySqlVisible => _selectedDatabaseType == DatabaseTypes.MySQL ? Visibility.Visible : Visibility.Collapsed;

    public Visibility IsPostgreVisible => _selectedDatabaseType == DatabaseTypes.PostgreSQL ? Visibility.Visible : Visibility.Collapsed;

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    /// <summary>
    /// Must not be set to null, because the setter reads value.SelectedType at once.
    /// </summary>
    public DatabaseSettings DatabaseSettings
    {
        get => _databaseSettings;
        set
        {
            // The field is stored before SelectedDatabaseType is set, because that setter
            // refreshes Save, whose CanExecute reads DatabaseSettings.
            _databaseSettings = value;

            SelectedDatabaseType = value.SelectedType;

            // Each assignment subscribes a handler to the assigned object, so any later change to
            // a connection field refreshes Save and the current list command.
            _databaseSettings.PropertyChanged += (sender, args) =>
            {
                ReEvaluateCanSave();
                ReEvalutateCanShowDatabases();
            };

            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Reading SaveCommand creates it on first use; the type check guards the cast before
    /// CanExecuteChanged is raised.
    /// </summary>
    private void ReEvaluateCanSave()
    {
        if (this.SaveCommand is RelayCommand<object> saveCommand)
            saveCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Refreshes only the current engine's list command; SQLite has none.
    /// </summary>
    private void ReEvalutateCanShowDatabases()
    {
        switch (this.SelectedDatabaseType)
        {
            case DatabaseTypes.SQLServer:
                if (this.ShowSqlServerDatabasesCommand is RelayCommand cmdSqlServer)
                    cmdSqlServer.RaiseCanExecuteChanged();
                break;

            case DatabaseTypes.MySQL:
                if (this.ShowMySqlDatabasesCommand is RelayCommand cmdMySql)
                    cmdMySql.RaiseCanExecuteChanged();
                break;

            case DatabaseTypes.PostgreSQL:
                if (this.ShowPostgreDatabasesCommand is RelayCommand cmdPostgre)
                    cmdPostgre.RaiseCanExecuteChanged();
                break;
        }
    }

    #endregion Properties
}
