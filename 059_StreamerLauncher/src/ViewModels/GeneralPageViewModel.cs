/*
 * Shows whether the Windows service runs and starts or stops it through IWindowsService. The
 * running flag, host port and SSL flag live in the shared GlobalState. The constructor copies port
 * and SSL from the saved configuration into it and reads the service state once. Any GlobalState
 * change raises PropertyChanged with a null name, so the status text, style and addresses are all
 * re-read together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.Api.Utils.Helpers;
using Streamer.Launcher.Annotations;
using Streamer.Launcher.Commands.Base;
using Streamer.Launcher.Infrastructure.Helpers;
using Streamer.Launcher.Interfaces;
using Streamer.Launcher.Services;
using Streamer.Utils.Helpers;

namespace Streamer.Launcher.ViewModels;

/// <summary>
/// The general page: whether the Helium Streamer service runs, starting and stopping it, and the
/// addresses a browser on the local network opens it at.
/// </summary>
public class GeneralPageViewModel : IViewModel, INotifyPropertyChanged
{
    private readonly IWindowsService _windowsService;
    private readonly IImLog _logger;
    private readonly GlobalState _globalState;

    private ICommand _startServiceCommand;
    private ICommand _stopServiceCommand;

    public GeneralPageViewModel(ISettingsHelper settingsHelper, IWindowsService windowsService, IImLog logger, GlobalState globalState)
    {
        _windowsService = windowsService;
        _logger = logger;
        _globalState = globalState;

        var configuration = settingsHelper.GetConfiguration();
        // These assignments happen before the handler below is attached, so this view model raises
        // no PropertyChanged for them.
        _globalState.HostPort = configuration.HostPort;
        _globalState.HostUseSsl = configuration.HostUseSsl;
        // A null property name tells WPF bindings that every property changed. GlobalState keeps a
        // reference to this view model through this handler, which is never removed.
        _globalState.PropertyChanged += (sender, args) => OnPropertyChanged(null);

        RefreshServiceState();
    }

    public bool IsServiceRunning => _globalState.IsServiceRunning;

    public string ServiceStatus => IsServiceRunning ? "Running" : "Not running";

    /// <summary>
    /// FindResource throws if the chosen style key is not found in the application resources.
    /// </summary>
    public Style ServiceStyle => (Style)Application.Current.FindResource(IsServiceRunning ? "GreatSuccessStyle" : "BigFailureStyle");

    public List<string> WebBrowserLanAddresses => new()
    {
        $"{(_globalState.HostUseSsl ? "https" : "http")}://{NetworkUtils.GetLocalIpAddress()}:{_globalState.HostPort}"
    };

    public ICommand StartServiceCommand => _startServiceCommand ??= new RelayCommand(() =>
    {
        try
        {
            _windowsService.Start();
        }
        catch (Exception exception)
        {
            _logger.Error("Could not start the service.", exception, false);
            MessageBox.Show("Could not start the Helium Streamer service.", "Service start failed", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        // Runs after both success and failure, so the displayed state shows what the service
        // reports rather than what was requested.
        RefreshServiceState();
    });

    public ICommand StopServiceCommand => _stopServiceCommand ??= new RelayCommand(() =>
    {
        try
        {
            _windowsService.Stop();
        }
        catch (Exception exception)
        {
            _logger.Error("Could not stop the service.", exception, false);
            MessageBox.Show("Could not stop the Helium Streamer service.", "Service stop failed", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        RefreshServiceState();
    });

    /// <summary>
    /// A service that is not installed (or cannot be asked) counts as not running.
    /// </summary>
    private void RefreshServiceState()
    {
        try
        {
            // The state is read through WindowsServiceHelper with
            // KeyMaster.Application.ServiceName, separately from the IWindowsService that starts
            // and stops the service.
            _globalState.IsServiceRunning = WindowsServiceHelper.IsServiceRunning(KeyMaster.Application.ServiceName);
        }
        catch (Exception exception)
        {
            _logger.Error("Could not read the service state.", exception, false);
            _globalState.IsServiceRunning = false;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }
}
