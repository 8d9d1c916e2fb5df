/*
 * Backs a license unlock dialog where the user enters a name, an email and a key. These are
 * validated and registered through the license manager, and the Windows service is then restarted.
 * Cancel closes the dialog with DialogResult false.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Streamer.Launcher.Annotations;
using Streamer.Launcher.Commands.Base;
using Streamer.Launcher.Interfaces;
using Streamer.Launcher.Services;
using Telerik.Windows.Controls;

namespace Streamer.Launcher.ViewModels;

public class UnlockWindowViewModel : IViewModel, INotifyPropertyChanged
{
    #region Fields

    /// <summary>
    /// Checks and stores license data; validation must succeed before registration is attempted.
    /// </summary>
    private readonly IImLicenseManager _licenseManager;
    /// <summary>
    /// Stopped and then started again after a successful registration.
    /// </summary>
    private readonly IWindowsService _windowsService;

    private ICommand _unlockCommand;
    private ICommand _cancelCommand;

    private string _username;
    private string _email;
    private string _licenseKey;

    #endregion Fields

    #region Constructor

    public UnlockWindowViewModel(IImLicenseManager licenseManager, IWindowsService windowsService)
    {
        _licenseManager = licenseManager;
        _windowsService = windowsService;
    }

    #endregion Constructor

    #region Properties

    /// <summary>
    /// Username, Email and LicenseKey are passed unchanged to validation and registration.
    /// </summary>
    public string Username
    {
        get => _username;
        set
        {
            _username = value;
            OnPropertyChanged();
        }
    }

    public string Email
    {
        get => _email;
        set
        {
            _email = value;
            OnPropertyChanged();
        }
    }

    public string LicenseKey
    {
        get => _licenseKey;
        set
        {
            _licenseKey = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Invalid details show an error and leave the dialog open. Valid details are registered before
    /// any restart, so a failed restart still leaves the application registered. The restart and
    /// closing happen only when the parameter is a RadWindow.
    /// </summary>
    public ICommand UnlockCommand => _unlockCommand ??= new RelayCommand<object>(window =>
    {
        var validCredentials = _licenseManager.ValidateData(Username, Email, LicenseKey);

        if (!validCredentials)
        {
            MessageBox.Show("The license details entered weren't correct.", "Incorrect licence details",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        _licenseManager.RegisterApplication(Username, Email, LicenseKey);

        if (window is RadWindow radWindow)
        {
            // Stop and Start share one catch, so a failure in either gives the same warning; Start
            // isn't attempted if Stop throws.
            try
            {
                _windowsService.Stop();
                _windowsService.Start();
                MessageBox.Show("Helium Streamer Premium was successfully unlocked!",
                    "Helium Streamer Premium unlocked", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch
            {
                var builder = new StringBuilder();
                builder.Append(
                    "Helium Streamer Premium was successfully unlocked but the Helium Streamer service could not be restarted.");
                builder.Append(
                    "This means that the Premium features won't be accessible until the service has been restarted.");

                MessageBox.Show(builder.ToString(), "Helium Streamer Premium unlocked", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            // Reached after success or a failed restart alike; registration has already happened,
            // so the dialog reports success.
            radWindow.DialogResult = true;

            radWindow.Close();
        }
    });

    /// <summary>
    /// Closes with DialogResult false without touching the license data; a parameter that isn't a
    /// RadWindow does nothing.
    /// </summary>
    public ICommand CancelCommand => _cancelCommand ??= new RelayCommand<object>(window =>
    {
        if (window is RadWindow radWindow)
        {
            radWindow.DialogResult = false;

            radWindow.Close();
        }
    });

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    #endregion Properties
}
