/*
 * Holds the PostgreSQL server, credentials, SSL choices and target database for the connection
 * dialog, and checks them against the server. The password comes from the PasswordBox passed in as
 * the command parameter, not from a binding. ShowDatabasesCommand lists databases by connecting to
 * the standard postgres database, then pushes them to the view through UpdateListAction.
 * CloseCommand first checks the server connection. In Create mode it then checks that the new name
 * is free; in Open mode it test-connects to the chosen database. It raises CloseEvent only on
 * success. GetConnectionData then builds the final connection from the stored fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Helium.App.Dal.Exceptions;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using PasswordBox = System.Windows.Controls.PasswordBox;
using ViewModelBase = Telerik.Windows.Controls.ViewModelBase;

namespace Helium.App.Features.DatabaseManagement.PostgreSQL;

public class PostgreSqlViewModel : ViewModelBase
{
    public RelayCommand ShowDatabasesCommand { get; }

    public PostgreSqlModes Mode { get; set; }

    /// <summary>
    /// Set by the window; called after PostgreSqlDatabaseList is replaced so the view can rebind
    /// its list. It may be null, hence the null-conditional call.
    /// </summary>
    public Action UpdateListAction { get; set; }

    public RelayCommand CloseCommand { get; }
    public RelayCommand BrowseRootCertificateCommand { get; }

    /// <summary>
    /// Raised only from ExecuteCloseCommand after a successful check, and called directly, so a
    /// handler must be attached before CloseCommand runs.
    /// </summary>
    public EventHandler CloseEvent { get; set; }

    /// <summary>
    /// Reset to false at the start of every close attempt, so a failed attempt never keeps a true
    /// value from an earlier one.
    /// </summary>
    public bool OkResult { get; private set; }

    private List<string> _postgreSqlDatabaseList;
    private string _selectedPostgreSqlDatabase;
    private string _instanceName;
    private int _port;
    private string _user;
    /// <summary>
    /// Written only by ExecuteCloseCommand from the PasswordBox; GetConnectionData reads this
    /// field, not the Password property.
    /// </summary>
    private string _password;
    private string _database;
    private bool _secureConnection;
    private bool _verifyServerCertificate;
    private string _sslRootCertificate;
    private bool _invalidDatabaseName;

    public List<string> PostgreSqlDatabaseList
    {
        get => _postgreSqlDatabaseList;
        set
        {
            _postgreSqlDatabaseList = value;
            OnPropertyChanged(() => PostgreSqlDatabaseList);
        }
    }

    public string SelectedPostgreSqlDatabase
    {
        get => _selectedPostgreSqlDatabase;
        set
        {
            _selectedPostgreSqlDatabase = value;
            OnPropertyChanged(() => SelectedPostgreSqlDatabase);
        }
    }

    public string InstanceName
    {
        get => _instanceName;
        set
        {
            _instanceName = value;
            OnPropertyChanged(() => InstanceName);
        }
    }

    public int Port
    {
        get => _port;
        set
        {
            _port = value;
            OnPropertyChanged(() => Port);
        }
    }

    public string User
    {
        get => _user;
        set
        {
            _user = value;
            OnPropertyChanged(() => User);
        }
    }

    public string Password
    {
        get => _password;
        set
        {
            _password = value;
            OnPropertyChanged(() => Password);
        }
    }

    /// <summary>
    /// Validation runs on every change, including a change to null, and only updates
    /// InvalidDatabaseName; IsValid does not read that flag.
    /// </summary>
    public string Database
    {
        get => _database;
        set
        {
            _database = value;
            OnPropertyChanged(() => Database);
            ValidateDatabaseName();
        }
    }

    public bool SecureConnection
    {
        get => _secureConnection;
        set
        {
            _secureConnection = value;
            OnPropertyChanged(() => SecureConnection);
        }
    }

    public bool VerifyServerCertificate
    {
        get => _verifyServerCertificate;
        set
        {
            _verifyServerCertificate = value;
            OnPropertyChanged(() => VerifyServerCertificate);
        }
    }

    public string SslRootCertificate
    {
        get => _sslRootCertificate;
        set
        {
            _sslRootCertificate = value;
            OnPropertyChanged(() => SslRootCertificate);
        }
    }

    public bool InvalidDatabaseName
    {
        get => _invalidDatabaseName;
        set
        {
            _invalidDatabaseName = value;
            OnPropertyChanged(() => InvalidDatabaseName);
        }
    }

    public PostgreSqlViewModel()
    {
        // Defaults point at a local server on the standard PostgreSQL port with the default
        // superuser name. _instanceName is set through the field, so no change notification is
        // raised for it here.
        Port = 5432;
        _instanceName = "localhost";
        User = "postgres";
        // Listing databases needs only a server name; closing needs IsValid, which depends on
        // Mode.
        ShowDatabasesCommand = new RelayCommand(ExecuteGetDatabasesCommand, () => !string.IsNullOrEmpty(InstanceName));
        CloseCommand = new RelayCommand(ExecuteCloseCommand, () => IsValid);
        BrowseRootCertificateCommand = new RelayCommand(ExecuteBrowseRootCertificateCommand);
    }

    private void ExecuteBrowseRootCertificateCommand(object param)
    {
        if (GeneralToolHelpers.OpenFileDialogNew(out var fn, string.Empty, string.Empty, "Certificates|*.crt;*.pem;*.cer|All files|*.*", ".crt"))
        {
            SslRootCertificate = fn;
        }
    }

    /// <summary>
    /// Every ConnectionData built in this class gets the same three SSL values, so listing, the
    /// close check and the final connection all use identical settings.
    /// </summary>
    private void ApplySslSettings(ConnectionData cd)
    {
        cd.SecureConnection = SecureConnection;
        cd.VerifyServerCertificate = VerifyServerCertificate;
        cd.SslRootCertificate = SslRootCertificate;
    }

    private void ValidateDatabaseName()
    {
        InvalidDatabaseName = !DatabaseNameValidator.DatabaseNameValid(Database, DatabaseTypes.PostgreSQL);
    }

    /// <summary>
    /// Example: in Create mode with Database "music" on a server that already has that database,
    /// the user sees Error_DatabaseAlreadyExists and the dialog stays open. If the name is free,
    /// OkResult becomes true and CloseEvent fires. The awaited existence check sits inside the try,
    /// so its exceptions are caught below.
    /// </summary>
    private async void ExecuteCloseCommand(object param)
    {
        var business = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
        // Database starts empty and is filled in only for Open mode, so the Create path checks the
        // server without naming the new database.
        var connectionData = new ConnectionData
        {
            Database = string.Empty,
            Server = InstanceName,
            DatabaseType = DatabaseTypes.PostgreSQL,
        };

        // Any parameter other than a PasswordBox gives an empty password, which the check below
        // rejects.
        if (param is PasswordBox passwordBox)
        {
            _password = passwordBox.Password;
        }
        else
        {
            _password = string.Empty;
        }

        connectionData.Password = _password;
        connectionData.Username = User;
        connectionData.Port = Port;
        ApplySslSettings(connectionData);
        OkResult = false;

        // The password is stored before this check, so even a rejected empty entry overwrites an
        // earlier one.
        if (string.IsNullOrEmpty(_password))
        {
            MessageBoxWindow.ShowMessage("No password entered");
            return;
        }

        var db = Mode == PostgreSqlModes.Create ? Database : SelectedPostgreSqlDatabase;
        try
        {
            business.TryConnect(connectionData);
            if (Mode == PostgreSqlModes.Create)
            {
                if (await business.CheckIfDatabaseExistsAsync(connectionData, db))
                {
                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Error_DatabaseAlreadyExists"));
                }
                else
                {
                    OkResult = true;
                }
            }
            else if (Mode == PostgreSqlModes.Open)
            {
                connectionData.Database = db;
                if (business.ConnectTestToDatabase(connectionData))
                {
                    OkResult = true;
                }
                else
                {
                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_CannotConnect"));
                }
            }
        }
        catch (HeliumDbException ex)
        {
            // The numeric error type and the error code are shown for diagnosis. Both catch
            // branches only log a warning and leave OkResult false.
            MessageBoxWindow.ShowMessage($"{TranslationHelper.GetString("Error_CannotConnectToServer")}\r\n\r\nERROR TYPE: {(int)ex.ErrorType}\r\nERROR CODE: {ex.ErrorCode}");
            ServiceLocator.Instance.Log.Warning("Unable to connect to database. " + ex.Message);
        }
        catch (Exception ex)
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Error_CannotConnectToServer"));
            ServiceLocator.Instance.Log.Warning("Unable to connect to database. " + ex.Message);
        }

        if (OkResult)
        {
            CloseEvent(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Open mode needs only a selected database; Create mode needs a server, a database name and a
    /// user. The password is not checked here but in ExecuteCloseCommand.
    /// </summary>
    public bool IsValid => Mode == PostgreSqlModes.Open ? !string.IsNullOrEmpty(SelectedPostgreSqlDatabase) : !string.IsNullOrEmpty(InstanceName) && !string.IsNullOrEmpty(Database) && !string.IsNullOrEmpty(User);

    public IConnectionData GetConnectionData
    {
        get
        {
            // Database follows Mode the same way as in ExecuteCloseCommand; Password is whatever
            // the last close attempt read.
            var cd = new ConnectionData
            {
                Database = Mode == PostgreSqlModes.Create ? Database : SelectedPostgreSqlDatabase,
                DatabaseType = DatabaseTypes.PostgreSQL,
                Username = User,
                Password = _password,
                Port = Port,
                Server = InstanceName,
            };
            ApplySslSettings(cd);
            return cd;
        }
    }

    /// <summary>
    /// Targets the postgres database, which exists on a standard server, so databases can be listed
    /// before one is chosen. Port is not set here; the caller adds it.
    /// </summary>
    private ConnectionData Get(string password)
    {
        var cd = new ConnectionData { Database = "postgres", Server = InstanceName, DatabaseType = DatabaseTypes.PostgreSQL, Password = password, Username = User };
        ApplySslSettings(cd);
        return cd;
    }

    private void ExecuteGetDatabasesCommand(object param)
    {
        try
        {
            var business = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
            // Without a PasswordBox parameter the command does nothing and shows no message.
            if (param is not PasswordBox passwordBox)
            {
                return;
            }

            var password = passwordBox.Password;
            var cd = Get(password);
            cd.Port = Port;

            if (string.IsNullOrEmpty(password))
            {
                MessageBoxWindow.ShowMessage("No password entered");
                return;
            }

            // The list is replaced as a whole; SelectedPostgreSqlDatabase is not cleared, so it
            // may still name a database from an earlier server.
            PostgreSqlDatabaseList = business.GetPostgreSqlDatabases(cd).ToList();
            UpdateListAction?.Invoke();
        }
        catch (HeliumDbException ex)
        {
            // Three known error types get specific messages and are not logged; every other type
            // is logged with its stack trace before a generic message is shown.
            switch (ex.ErrorType)
            {
                case DbErrorType.AccessDenied:
                    MessageBox.Show("Unable to log in using the provided credentials.");
                    break;
                case DbErrorType.InstanceNotFound:
                    MessageBox.Show("Unable to connect to database server at " + InstanceName + ".");
                    break;
                case DbErrorType.ServerNotFound:
                    MessageBox.Show("Cannot find database server at " + InstanceName + ".");
                    break;
                default:
                    ServiceLocator.Instance.Log.Error("PostgreSqlConnectError: " + ex.Message + "\n" + ex.StackTrace);
                    MessageBox.Show("An unknown error occured while connecting to the database. This error has been logged.");
                    break;
            }
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Error("PostgreSqlConnectError(2): " + ex.Message + "\n" + ex.StackTrace);
            MessageBox.Show("An unknown error occured while connecting to the database. This error has been logged.");
        }
    }
}
