/*
 * Backs the database page. It loads a ConfigurationModel on construction and exposes labels and
 * visibility flags derived from the database type. Opening or creating a database runs a modal
 * dialog. If the user confirms, the chosen settings replace Configuration. SaveSettings then
 * writes them to config.json, restarts the Windows service if it is running, and makes the page
 * bind a fresh view model. After that, UpdateVisualState raises change notifications on this
 * instance. The password command sets a new password on the default user and is enabled only while
 * Password is non-empty.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.Api.Configuration;
using Helium.Api.Configuration.Params;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Utils.Helpers;
using Helium.Api.Utils.Helpers.WindowsService;
using Streamer.Launcher.Annotations;
using Streamer.Launcher.Commands.Base;
using Streamer.Launcher.Extensions;
using Streamer.Launcher.Helpers;
using Streamer.Launcher.Infrastructure.Helpers;
using Streamer.Launcher.Interfaces;
using Streamer.Launcher.Model;
using Streamer.Launcher.Services;
using Streamer.Launcher.Views.Windows;
using Streamer.Launcher.Wpf.Interfaces;

namespace Streamer.Launcher.Wpf.ViewModels;

public class DatabasePageViewModel : IViewModel, INotifyPropertyChanged
{
    /// <summary>
    /// Each command is created on the first read of its property and cached in these fields, so
    /// every binding receives the same instance.
    /// </summary>
    private ICommand _openDatabaseWindowCommand;
    private ICommand _createDatabaseWindowCommand;
    private RelayCommand _changePasswordCommand;

    /// <summary>
    /// Stays null until the user types a password. Null counts as empty, so the change-password
    /// command starts out disabled.
    /// </summary>
    private string _password;

    private readonly IImLog _logger;
    private readonly IUserDataAccess _userRepository;
    private readonly IWindowsService _windowsService;
    /// <summary>
    /// Read only in SaveSettings, to decide whether the service needs a restart.
    /// </summary>
    private readonly GlobalState _globalState;

    /// <summary>
    /// Initializes a new instance of the <see cref="DatabasePageViewModel"/> class.
    /// </summary>
    /// <param name="settingsHelper">The settings helper.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="userRepository">The user repository.</param>
    /// <param name="windowsService">The Windows service controller.</param>
    /// <param name="globalState">The global application state.</param>
    public DatabasePageViewModel(ISettingsHelper settingsHelper, IImLog logger, IUserDataAccess userRepository, IWindowsService windowsService, GlobalState globalState)
    {
        _logger = logger;
        _userRepository = userRepository;
        _windowsService = windowsService;
        _globalState = globalState;

        // The configuration is read once, here. Afterwards only the dialog commands replace it.
        this.Configuration = settingsHelper.GetConfiguration();
    }

    public IPage Page { get; set; }

    public ConfigurationModel Configuration { get; set; }

    public string Password
    {
        get
        {
            return this._password;
        }

        set
        {
            _password = value;
            OnPropertyChanged();
            // Without this call, the change-password button would keep the enabled state it had
            // before the edit.
            this.ChangePasswordCommand.RaiseCanExecuteChanged();
        }
    }

    public string MaskedDatabasePassword => PasswordHelper.MaskPassword(Configuration.DatabasePassword);

    /// <summary>
    /// This flag and IsServerDatabase are exact opposites. File-based types show the filename
    /// field; all other types show the server fields.
    /// </summary>
    public Visibility ShowDatabaseFilename => !DatabaseHelper.IsFileBasedDatabase(Configuration.DatabaseType) ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// Only MySQL and PostgreSQL show a port. SQL Server is server based but still hides the port
    /// field.
    /// </summary>
    public Visibility ShowDatabasePort => Configuration.DatabaseType == Helium.Abstractions.Types.DatabaseTypes.MySQL || Configuration.DatabaseType == Helium.Abstractions.Types.DatabaseTypes.PostgreSQL ? Visibility.Visible : Visibility.Collapsed;

    public Visibility IsServerDatabase => DatabaseHelper.IsFileBasedDatabase(Configuration.DatabaseType) ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// Any type not matched here falls through to "SQLite" as the label.
    /// </summary>
    public string DatabaseTypeDisplay => Configuration.DatabaseType switch
    {
        Helium.Abstractions.Types.DatabaseTypes.MySQL => "My SQL",
        Helium.Abstractions.Types.DatabaseTypes.SQLServer => "SQL Server",
        Helium.Abstractions.Types.DatabaseTypes.PostgreSQL => "PostgreSQL",
        _ => "SQLite",
    };

    public ICommand OpenDatabaseWindowCommand
    {
        get
        {
            // The command parameter obj is ignored; the dialog is seeded from the current
            // Configuration.
            return _openDatabaseWindowCommand ?? (_openDatabaseWindowCommand = new RelayCommand<object>(
                obj =>
                {
                    try
                    {
                        var openDatabaseWindow = new OpenDatabaseWindow(Configuration.ToDatabaseSettings());
                        var result = openDatabaseWindow.ShowDialog();

                        // ShowDialog returns a nullable bool. Only an explicit true applies the
                        // settings; cancelling or closing the dialog leaves Configuration
                        // unchanged.
                        if (result.HasValue && result.Value)
                        {
                            // Configuration must be replaced before SaveSettings runs, because
                            // SaveSettings writes whatever Configuration holds.
                            Configuration = Configuration.FromDatabaseSettings(openDatabaseWindow.ViewModel.DatabaseSettings);
                            SaveSettings();
                            UpdateVisualState();
                        }
                    }
                    catch (Exception exception)
                    {
                        // This catches failures from the dialog, from saving the file, and from
                        // the page reload. Service restart errors are handled inside SaveSettings
                        // and never reach this point.
                        MessageBox.Show("An unknown error ocurred when opening database.");
                        _logger.Error("An unknown error ocurred when opening database.", exception);
                    }
                }));
        }
    }

    public ICommand CreateDatabaseWindowCommand
    {
        get
        {
            return _createDatabaseWindowCommand ?? (_createDatabaseWindowCommand = new RelayCommand<object>(
                obj =>
                {
                    try
                    {
                        // Unlike the open dialog, the create dialog starts from blank settings
                        // with SQLite preselected, not from the current configuration.
                        var createDatabaseWindow = new CreateDatabaseWindow(new Streamer.Launcher.ViewModels.Partials.DatabaseSettings { SelectedType = Helium.Abstractions.Types.DatabaseTypes.SQLite });

                        var result = createDatabaseWindow.ShowDialog();

                        if (result.HasValue && result.Value)
                        {
                            Configuration = Configuration.FromDatabaseSettings(createDatabaseWindow.ViewModel.DatabaseSettings);
                            SaveSettings();
                            UpdateVisualState();
                        }
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show("An unknown error ocurred when creating database.");
                        _logger.Error("An unknown error ocurred when creating database.", exception);
                    }
                }));
        }
    }

    public RelayCommand ChangePasswordCommand
    {
        get
        {
            // The second delegate is the CanExecute predicate; the Password setter re-evaluates
            // it. The action looks up the first user flagged IsDefault. If such a user exists, it
            // sets that user's password to the current Password value; otherwise it reports
            // failure.
            return _changePasswordCommand ?? (_changePasswordCommand = new RelayCommand(
                () =>
                {
                    try
                    {
                        var user = _userRepository.GetAll().FirstOrDefault(u => u.IsDefault);

                        if (user != null)
                        {
                            _userRepository.SetPassword(Password, user.Id);
                            MessageBox.Show("The password has been changed.");
                        }
                        else
                            MessageBox.Show("The password could not be changed.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    catch (Exception exception)
                    {
                        // Repository errors are shown to the user with their message and logged.
                        // The entered password is kept, so the user can retry.
                        MessageBox.Show("An error occurred when changing password: " + exception.Message);
                        _logger.Error("An error occurred when changing password.", exception);

                    }
                }, () => !string.IsNullOrEmpty(this.Password)));
        }
    }

    private void SaveSettings()
    {
        // The configuration parameters are built from the in-memory model, but only their
        // DataSource part is written below.
        var configurationParams = Configuration.ToConfigurationParams(true);

        // The file is read afresh and only its data source is replaced, so a port or certificate
        // applied on the Settings page since this page was built is kept, and so is the secure
        // connection flag this page does not show.
        var apiConfiguration = new ApiConfiguration(Path.Combine(FileSystemHelper.GetAppDataFolder(), "config.json"));
        configurationParams.DataSource.SecureConnection = apiConfiguration.SecureConnection;
        apiConfiguration.SetDataSource(configurationParams.DataSource);
        apiConfiguration.SaveConfiguration();

        // the running service has to be restarted for the new database settings to take effect
        if (_globalState.IsServiceRunning)
        {
            try
            {
                // A stopped service is left stopped; it picks up the new settings the next time it
                // starts.
                _windowsService.Restart();
            }
            catch (WindowsServiceException windowsServiceException)
            {
                _logger.Error("Could not restart service after database change.", windowsServiceException);

                // The message depends on the failure type. For example, AccessDenied tells the
                // user to restart the service manually as an administrator. Either way, the
                // settings have already been saved.
                var message = windowsServiceException.ExceptionType switch
                {
                    WindowsServiceExceptionType.AccessDenied => "Access to the Helium Streamer service was denied. Please restart the service manually as an administrator.",
                    WindowsServiceExceptionType.ServiceNotFound => "The Helium Streamer service is not installed. Please reinstall the application.",
                    _ => "Could not restart the Helium Streamer service. Please restart it manually for the new database settings to take effect.",
                };
                MessageBox.Show(message);
            }
            catch (Exception exception)
            {
                _logger.Error("Could not restart service after database change.", exception);
                // Any other failure gets the generic message. Execution still continues to the
                // page reload.
                MessageBox.Show("Could not restart the Helium Streamer service. Please restart it manually for the new database settings to take effect.");
            }
        }

        // The page resolves and binds a new view model. Page must already be assigned at this
        // point; DatabasePage sets it before binding.
        Page.ReloadViewModel();
    }

    private void UpdateVisualState()
    {
        // These are computed properties with no setters, so their change notifications must be
        // raised explicitly by name. The strings must match the property names exactly.
        OnPropertyChanged("IsServerDatabase");
        OnPropertyChanged("ShowDatabasePort");
        OnPropertyChanged("ShowDatabaseFilename");
        OnPropertyChanged("DatabaseTypeDisplay");
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
