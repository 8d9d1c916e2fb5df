/*
 * Backs a settings page that edits the host port, the HTTPS switch and the certificate source, and
 * applies them by saving the configuration and restarting the Windows service. The constructor
 * snapshots the persisted values so IsDirty can compare them with the live ConfigurationModel,
 * whose PropertyChanged events become notifications for the derived view properties.
 * ApplyPortCommand saves only after a free port, a usable certificate and a user confirmation.
 * SaveSettings then writes the file, updates GlobalState, may open the port, restarts the service
 * and reloads the page. The self-signed certificate file can be added to the machine's trusted
 * root store.
 */
using Helium.Api.Configuration;
using Helium.Api.Configuration.Params;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Utils;
using Helium.Api.Utils.Helpers;
using Helium.Api.Utils.Helpers.WindowsService;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Types;
using Streamer.Launcher.Annotations;
using Streamer.Launcher.Commands.Base;
using Streamer.Launcher.Extensions;
using Streamer.Launcher.Infrastructure.Helpers;
using Streamer.Launcher.Interfaces;
using Streamer.Launcher.Model;
using Streamer.Launcher.Services;
using Streamer.Launcher.Views.Windows;
using Streamer.Launcher.Wpf.Interfaces;
using Streamer.Utils;
using Streamer.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Input;

namespace Streamer.Launcher.Wpf.ViewModels;

public class SettingsPageViewModel : IViewModel, INotifyPropertyChanged
{
    /// <summary>
    /// GetCertificatePath joins this name to the app data folder, so the check, trust and install
    /// steps all read the same file.
    /// </summary>
    private const string CertificateFileName = "streamer-tls.pfx";
    /// <summary>
    /// File.Exists in OpenPort resolves this relative path against the current working directory.
    /// </summary>
    private const string CONFIGURATOR_EXE_PATH = @"..\Configurator\Streamer.Configurator.Console.exe";

    /// <summary>
    /// Each command field stays null until its property is first read, then keeps that same
    /// instance.
    /// </summary>
    private ICommand _applyPortCommand;
    private ICommand _trustCertificateCommand;
    private ICommand _browseCertificateFileCommand;
    private readonly IImLog _logger;
    private readonly GlobalState _globalState;
    private readonly IWindowsService _windowsService;

    // Saved (persisted) values, used to detect unsaved changes
    private readonly int _savedHostPort;
    private readonly bool _savedHostUseSsl;
    private readonly CertificateSourceType _savedCertificateSource;
    private readonly string _savedCertificatePfxPath;
    private readonly string _savedCertificateThumbprint;

    /// <summary>
    /// The snapshot is taken before subscribing to PropertyChanged, so IsDirty starts false. Only
    /// later edits to the five tracked values can make it true.
    /// </summary>
    public SettingsPageViewModel(ISettingsHelper settingsHelper,
        IImLog logger,
        GlobalState globalState,
        IWindowsService windowsService)
    {
        _logger = logger;
        _globalState = globalState;
        _windowsService = windowsService;

        Configuration = settingsHelper.GetConfiguration();

        _savedHostPort = Configuration.HostPort;
        _savedHostUseSsl = Configuration.HostUseSsl;
        _savedCertificateSource = Configuration.CertificateSource;
        _savedCertificatePfxPath = Configuration.CertificatePfxPath;
        _savedCertificateThumbprint = Configuration.CertificateThumbprint;

        // This list is read only once. ValidateCertificateSelection checks the chosen thumbprint
        // against this snapshot, so certificates added to the store afterwards are not accepted by
        // this instance.
        AvailableStoreCertificates = GetStoreCertificates();

        Configuration.PropertyChanged += Configuration_PropertyChanged;
    }

    public ConfigurationModel Configuration { get; set; }

    public List<CertificateStoreItem> AvailableStoreCertificates { get; }

    /// <summary>
    /// The snapshot fields are readonly, so a save does not reset this value. SaveSettings ends by
    /// calling Page.ReloadViewModel instead.
    /// </summary>
    public bool IsDirty
    {
        get
        {
            return Configuration.HostPort != _savedHostPort
                || Configuration.HostUseSsl != _savedHostUseSsl
                || Configuration.CertificateSource != _savedCertificateSource
                || Configuration.CertificatePfxPath != _savedCertificatePfxPath
                || Configuration.CertificateThumbprint != _savedCertificateThumbprint;
        }
    }

    /// <summary>
    /// Each read calls IsCertificateTrusted, which loads the certificate file and opens the machine
    /// store.
    /// </summary>
    public bool ShowCertificateTrusted
    {
        get { return Configuration.HostUseSsl && IsSelfSignedCertificate && IsCertificateTrusted(); }
    }

    /// <summary>
    /// These three flags act like radio buttons over CertificateSource. Setting one to true selects
    /// its source, and setting false is ignored, so clearing an option never leaves the source
    /// unset.
    /// </summary>
    public bool IsSelfSignedCertificate
    {
        get { return Configuration.CertificateSource == CertificateSourceType.SelfSigned; }
        set { if (value) Configuration.CertificateSource = CertificateSourceType.SelfSigned; }
    }

    public bool IsPfxFileCertificate
    {
        get { return Configuration.CertificateSource == CertificateSourceType.PfxFile; }
        set { if (value) Configuration.CertificateSource = CertificateSourceType.PfxFile; }
    }

    public bool IsCertificateStoreCertificate
    {
        get { return Configuration.CertificateSource == CertificateSourceType.CertificateStore; }
        set { if (value) Configuration.CertificateSource = CertificateSourceType.CertificateStore; }
    }

    /// <summary>
    /// Bindings to the derived properties only refresh through these notifications. A
    /// CertificateSource change raises all five: IsDirty, ShowCertificateTrusted and the three
    /// source flags.
    /// </summary>
    private void Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ConfigurationModel.HostPort)
            || e.PropertyName == nameof(ConfigurationModel.HostUseSsl)
            || e.PropertyName == nameof(ConfigurationModel.CertificateSource)
            || e.PropertyName == nameof(ConfigurationModel.CertificatePfxPath)
            || e.PropertyName == nameof(ConfigurationModel.CertificateThumbprint))
        {
            OnPropertyChanged(nameof(IsDirty));
        }

        if (e.PropertyName == nameof(ConfigurationModel.HostUseSsl)
            || e.PropertyName == nameof(ConfigurationModel.CertificateSource))
        {
            OnPropertyChanged(nameof(ShowCertificateTrusted));
        }

        if (e.PropertyName == nameof(ConfigurationModel.CertificateSource))
        {
            OnPropertyChanged(nameof(IsSelfSignedCertificate));
            OnPropertyChanged(nameof(IsPfxFileCertificate));
            OnPropertyChanged(nameof(IsCertificateStoreCertificate));
        }
    }

    /// <summary>
    /// Must be assigned before ApplyPortCommand runs, because SaveSettings calls ReloadViewModel on
    /// it.
    /// </summary>
    public IPage Page { get; set; }

    public ICommand ApplyPortCommand
    {
        get { return _applyPortCommand ??= new RelayCommand(() =>
        {
            try
            {
                if (!IsDirty)
                    return;

                // Only a changed port is tested; an unchanged port is the saved one and is not
                // checked again.
                if (Configuration.HostPort != _savedHostPort &&
                    !NetworkUtilities.IsPortFree((ushort)Configuration.HostPort))
                {
                    MessageBox.Show($"Port {Configuration.HostPort} is in use. Please choose a different one.", "Port is in use", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (Configuration.HostUseSsl && !ValidateCertificateSelection())
                    return;

                // Only the dialog wording depends on the service state. RestartService later stops
                // the service if it is running and starts it in either case.
                var confirmationMessage = WindowsServiceHelper.IsServiceRunning(KeyMaster.Application.ServiceName)
                    ? new ConfirmationDialog("Restart service to apply changes", "Applying network changes requires restarting the Helium Streamer service. Do you want to restart it now?", "Restart service", "Cancel")
                    : new ConfirmationDialog("Start service to apply changes", "Applying network changes requires starting the Helium Streamer service. Do you want to start it now?", "Start service", "Cancel");

                // A dialog that is closed or cancelled yields null or false, and GetValueOrDefault
                // treats both as a refusal.
                if (!confirmationMessage.ShowDialog().GetValueOrDefault())
                    return;

                // Saving and restarting come before the trust offer, yet the certificate file may
                // still be absent, which the branch below handles.
                SaveSettings();

                // Offer to trust the self-signed certificate on first use over HTTPS.
                if (Configuration.HostUseSsl && IsSelfSignedCertificate && !IsCertificateTrusted())
                {
                    var trustCertificate = new ConfirmationDialog("Trust the security certificate?",
                        "Windows needs your permission to add the Helium Streamer self-signed certificate to the trusted store so browsers connect without warnings.",
                        "Yes",
                        "No");

                    if (trustCertificate.ShowDialog().GetValueOrDefault())
                    {
                        // The service generates the certificate. If it has not created
                        // one yet, tell the user instead of failing with a file error.
                        if (!File.Exists(GetCertificatePath()))
                        {
                            MessageBox.Show(
                                "No certificate was found yet. The Streamer service may still be starting up. Wait a moment, then use \"Trust Certificate\" to try again.",
                                "Certificate not found",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                        }
                        else
                        {
                            InstallCertificate();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // No step that already finished is rolled back, so a configuration file that was
                // written stays written.
                _logger.Error("Unable to save settings.", exception, false);
                MessageBox.Show("There was a problem saving the settings. Please close the application and restart it.", "An error occurred", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        });}
    }

    public ICommand TrustCertificateCommand
    {
        // Lets the user trust the certificate later, for example once the service has created the
        // file that ApplyPortCommand could not find.
        get { return _trustCertificateCommand ??= new RelayCommand(TrustCertificate); }
    }

    public ICommand BrowseCertificateFileCommand
    {
        get
        {
            return _browseCertificateFileCommand ??= new RelayCommand(() =>
            {
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Certificate files (*.pfx)|*.pfx|All files (*.*)|*.*",
                    CheckFileExists = true
                };

                // Cancelling leaves the path unchanged. A new path is only stored here and is
                // loaded later by ValidateCertificateSelection.
                if (dialog.ShowDialog().GetValueOrDefault())
                    Configuration.CertificatePfxPath = dialog.FileName;
            });
        }
    }

    /// <summary>
    /// Validates the chosen certificate source, showing a message if the
    /// certificate is unavailable.
    /// </summary>
    private bool ValidateCertificateSelection()
    {
        // On failure this shows its own message and returns false, so callers just stop. Any
        // source other than PfxFile or CertificateStore returns true without checks.
        switch (Configuration.CertificateSource)
        {
            case CertificateSourceType.PfxFile:
                if (string.IsNullOrWhiteSpace(Configuration.CertificatePfxPath) ||
                    !File.Exists(Configuration.CertificatePfxPath))
                {
                    MessageBox.Show("Please select a valid certificate (.pfx) file.", "Certificate file not found", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                try
                {
                    // This trial load with the stored password proves the file parses and the
                    // password fits. The loaded certificate is not kept.
                    X509CertificateLoader.LoadPkcs12FromFile(
                        Configuration.CertificatePfxPath,
                        Configuration.CertificatePassword,
                        X509KeyStorageFlags.Exportable);
                }
                catch (Exception exception)
                {
                    _logger.Error("Unable to load the selected certificate file.", exception, false);
                    MessageBox.Show("The certificate file could not be loaded. Please check the file and password.", "Invalid certificate", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                return true;

            case CertificateSourceType.CertificateStore:
                // A thumbprint whose certificate has been removed, has expired or lacks a private
                // key is absent from the snapshot and is rejected.
                if (string.IsNullOrEmpty(Configuration.CertificateThumbprint) ||
                    AvailableStoreCertificates.All(c => c.Thumbprint != Configuration.CertificateThumbprint))
                {
                    MessageBox.Show("Please select a certificate from the Windows certificate store.", "No certificate selected", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                return true;

            default:
                return true;
        }
    }

    /// <summary>
    /// Gets the local computer certificates that can be used for SSL and whose
    /// private key is available.
    /// </summary>
    private static List<CertificateStoreItem> GetStoreCertificates()
    {
        // FindByTimeValid with DateTime.Now keeps certificates valid right now, and the false
        // argument skips chain validation. The display text is the simple name plus the expiry in
        // short date format.
        using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
        {
            store.Open(OpenFlags.ReadOnly);
            return store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false)
                .Cast<X509Certificate2>()
                .Where(certificate => certificate.HasPrivateKey)
                .Select(certificate => new CertificateStoreItem
                {
                    Thumbprint = certificate.Thumbprint,
                    DisplayName = $"{certificate.GetNameInfo(X509NameType.SimpleName, false)} (expires {certificate.NotAfter:d})"
                })
                .ToList();
        }
    }

    private void SaveSettings()
    {
        var configurationParams = Configuration.ToConfigurationParams(true);

        // The file is read afresh and only its host is replaced, so a database saved on the
        // Database page since this page was built is kept, and so are the two host flags this page
        // does not show.
        var apiConfiguration = new ApiConfiguration(Path.Combine(FileSystemHelper.GetAppDataFolder(), "config.json"));
        configurationParams.Host.DebugMode = apiConfiguration.DebugMode;
        configurationParams.Host.ExtendedLogging = apiConfiguration.ExtendedLogging;

        // The portChanged value set by SetHost decides whether OpenPort runs after the save.
        apiConfiguration.SetHost(configurationParams.Host, out var portChanged);

        apiConfiguration.SaveConfiguration();

        _globalState.HostPort = configurationParams.Host.Port;
        _globalState.HostUseSsl = configurationParams.Host.UseSsl;

        if (portChanged)
            OpenPort(configurationParams.Host.Port);

        // The restart comes after the file is written. WindowsServiceException is reported inside
        // RestartService rather than thrown here.
        RestartService();

        Page.ReloadViewModel();
    }

    /// <summary>
    /// This path ignores Configuration, so it installs any existing certificate file, even when
    /// HTTPS is off or another source is chosen.
    /// </summary>
    private void TrustCertificate()
    {
        try
        {
            if (!File.Exists(GetCertificatePath()))
            {
                MessageBox.Show(
                    "No certificate was found. Enable \"Use HTTPS\", click Apply, and make sure the Streamer service has started at least once before trusting the certificate.",
                    "Certificate not found",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // Writing to the machine-wide Root store can fail for lack of rights. Such a failure
            // goes to the catch below and skips the success message.
            InstallCertificate();

            MessageBox.Show("Certificate installed. Fully restart your browser, then reload the page.", "Certificate installed", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception exception)
        {
            _logger.Error("Unable to trust the Streamer certificate.", exception, false);
            MessageBox.Show("There was a problem trusting the certificate.", "An error occurred", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private static string GetCertificatePath()
    {
        return Path.Combine(FileSystemHelper.GetAppDataFolder(), CertificateFileName);
    }

    /// <summary>
    /// Returns false without opening the store when the file is missing. Trust is a thumbprint
    /// match in LocalMachine Root, so a regenerated certificate reads as untrusted even if an older
    /// one was installed.
    /// </summary>
    private static bool IsCertificateTrusted()
    {
        var path = GetCertificatePath();
        if (!File.Exists(path))
            return false;

        var certificate = X509CertificateLoader.LoadPkcs12FromFile(path, null, X509KeyStorageFlags.Exportable);
        using var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadOnly);
        return store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count > 0;
    }

    /// <summary>
    /// The caller must first confirm the file exists, because loading a missing file throws.
    /// </summary>
    private static void InstallCertificate()
    {
        var certificate = X509CertificateLoader.LoadPkcs12FromFile(GetCertificatePath(), null, X509KeyStorageFlags.Exportable);
        using var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadWrite);

        // No need to re-add the certificate if it's already trusted
        if (store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count == 0)
            store.Add(certificate);

        store.Close();
    }

    /// <summary>
    /// Runs the tool hidden and blocks until it exits. For example, port 8443 gives the arguments
    /// "openport 8443".
    /// </summary>
    private void OpenPort(int port)
    {
        const string ARGUMENTS = "openport {0}"; //parameters

        var startInfo = new ProcessStartInfo
        {
            FileName = CONFIGURATOR_EXE_PATH, 
            Arguments = string.Format(ARGUMENTS, port),
            WindowStyle = ProcessWindowStyle.Hidden 
        };
                
        // If the tool is missing, this returns silently and leaves PortForwardingConfirmed
        // unchanged.
        if (!File.Exists(startInfo.FileName))
            return;

        var process = Process.Start(startInfo);
        process?.WaitForExit();

        // Exit code 0 confirms forwarding; any other code clears the flag and warns the user. If
        // Process.Start returned null, the flag is left as it was.
        if (process != null && process.ExitCode != 0)
        {
            _globalState.PortForwardingConfirmed = false;
            MessageBox.Show($"Could not automatically configure port forwarding for internet access. You may need to forward port {port} to this computer manually on your router.", "Port forwarding failed", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        else if (process != null)
            _globalState.PortForwardingConfirmed = true;
    }

    /// <summary>
    /// IsServiceRunning is set only when Start returns without throwing.
    /// </summary>
    private void RestartService()
    {
        try
        {
            if (WindowsServiceHelper.IsServiceRunning(KeyMaster.Application.ServiceName))
                _windowsService.Stop();

            _windowsService.Start();
            _globalState.IsServiceRunning = true;
        }
        catch (WindowsServiceException exception)
        {
            // Only WindowsServiceException is handled here; any other exception rises to the
            // caller's catch.
            var message = exception.ExceptionType == WindowsServiceExceptionType.AccessDenied
                ? "Access to the Helium Streamer service was denied. Please run this application as an administrator."
                : "Could not restart the Helium Streamer service.";

            MessageBox.Show(message, "Service restart failed", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises the property changed event.
    /// </summary>
    /// <param name="propertyName">
    /// Name of the property.
    /// </param>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Thumbprint is matched against Configuration.CertificateThumbprint, and DisplayName holds the
    /// text built in GetStoreCertificates.
    /// </summary>
    public class CertificateStoreItem
    {
        public string Thumbprint { get; set; }
        public string DisplayName { get; set; }
    }
}
