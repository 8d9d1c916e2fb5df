/*
 * Keeps an observable list of UPnP renderers, starts casting to one the user picks, and mirrors
 * the coordinator's casting state for binding. The list is filled by a timed discovery pass and
 * kept current by the locator's found and lost events, and every change to it is made on the UI
 * thread. Start must be called to begin background listening and the first refresh, and it does
 * nothing when UPnP discovery is turned off globally. Commands start async methods without
 * awaiting them, so those methods log or show their own failures.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Upnp;
using Helium.App.Dialogs;
using Helium.App.Features.PremiumVersionWindow;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.Upnp.Server;

namespace Helium.App.ViewModels;

public sealed class CastToViewModel : HeliumViewModelBase
{
    /// <summary>
    /// Passed to DiscoverAsync on every refresh.
    /// </summary>
    private static readonly TimeSpan DiscoveryTimeout = TimeSpan.FromSeconds(4);

    private readonly ICastToCoordinator _coordinator;
    private readonly IUpnpDeviceLocator _locator;
    private readonly IImLog _log;
    /// <summary>
    /// Set only through IsDiscovering, which raises change notification and also stops overlapping
    /// refreshes.
    /// </summary>
    private bool _isDiscovering;

    public ObservableCollection<UpnpDeviceDescriptor> Devices { get; } = new();

    public CastToViewModel(ICastToCoordinator coordinator, IUpnpDeviceLocator locator, IImLog log)
    {
        _coordinator = coordinator;
        _locator = locator;
        _log = log;

        // The returned tasks are discarded, so exceptions must be caught inside the target
        // methods.
        RefreshDevicesCommand = new RelayCommand(_ => _ = RefreshDevicesAsync());
        StopCastingCommand = new RelayCommand(_ => _ = StopCastingAsync());
        CastToDeviceCommand = new RelayCommand(p => _ = CastToDeviceAsync(p as UpnpDeviceDescriptor));

        // Locator and coordinator events may arrive off the UI thread, so each handler marshals
        // its work there.
        _coordinator.CastingStateChanged += OnCastingStateChanged;
        _locator.DeviceFound += OnDeviceFound;
        _locator.DeviceLost += OnDeviceLost;
    }

    public ICommand RefreshDevicesCommand { get; }
    public ICommand StopCastingCommand { get; }
    public ICommand CastToDeviceCommand { get; }

    public bool IsCasting => _coordinator.IsCasting;

    public string CastTargetName => _coordinator.CurrentTarget?.FriendlyName ?? string.Empty;

    /// <summary>"Casting to" text naming the target device while casting; empty otherwise.</summary>
    public string CastingToText => IsCasting
        ? string.Format(TranslationHelper.GetString("CastingTo"), CastTargetName)
        : string.Empty;

    public bool IsDiscovering
    {
        get => _isDiscovering;
        private set
        {
            if (_isDiscovering == value) return;
            _isDiscovering = value;
            OnPropertyChanged(nameof(IsDiscovering));
        }
    }

    /// <summary>
    /// Computed, so code that changes IsDiscovering or Devices raises this name itself. An empty
    /// list reads false while a search runs, so the empty state only appears once discovery has
    /// finished.
    /// </summary>
    public bool HasNoDevices => !IsDiscovering && Devices.Count == 0;

    /// <summary>
    /// Starts background SSDP listening and kicks off an initial discovery so the device
    /// list is populated.
    /// </summary>
    public void Start()
    {
        if (!HeliumGlobal.Instance.UpnpDeviceDiscovery) return;
        _locator.StartBackgroundListening();
        _ = RefreshDevicesAsync();
    }

    public void Stop()
    {
        _locator.StopBackgroundListening();
    }

    public async Task RefreshDevicesAsync()
    {
        // A refresh requested while another is running returns at once.
        if (IsDiscovering) return;

        IsDiscovering = true;
        OnPropertyChanged(nameof(HasNoDevices));

        try
        {
            // ConfigureAwait(false) lets the code after this line run off the UI thread, which is
            // why the collection update is marshaled.
            var devices = await _locator.DiscoverAsync(DiscoveryTimeout).ConfigureAwait(false);
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                // The discovery result replaces the list, so devices added by events but missing
                // from the result are dropped.
                Devices.Clear();
                foreach (var device in devices) Devices.Add(device);
            });
        }
        catch (Exception ex)
        {
            _log.Warning($"CastToViewModel: UPnP discovery failed: {ex.GetType().Name}: {ex.Message}");
        }
        finally
        {
            // Runs on failure too, so the flag always clears and later refreshes are not blocked.
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                IsDiscovering = false;
                OnPropertyChanged(nameof(HasNoDevices));
            });
        }
    }

    private async Task CastToDeviceAsync(UpnpDeviceDescriptor? device)
    {
        if (device is null) return;

        // Without the premium version, the upgrade dialog is shown and no cast is attempted.
        if (!GeneralAppHelpers.IsPremiumVersion)
        {
            GeneralAppHelpers.InvokeOnUiThread(UpgradeVersionWindow.ShowUpgradeVersionDialog);
            return;
        }

        try
        {
            await _coordinator.CastToAsync(device);
        }
        catch (CastToNotConfiguredException ex)
        {
            // A configuration problem is shown to the user as a plain message, while any other
            // failure is logged as an error with an error dialog.
            _log.Warning($"CastToViewModel: could not start casting to {device.FriendlyName}: {ex.Message}");
            MessageBoxWindow.ShowMessage(ex.Message);
        }
        catch (Exception ex)
        {
            _log.Error($"CastToViewModel: could not start casting to {device.FriendlyName}", ex);
            GeneralAppHelpers.InvokeOnUiThread(() => MessageBoxWindow.ShowErrorMessage("CastToViewModel", ex));
        }
    }

    private async Task StopCastingAsync()
    {
        try
        {
            await _coordinator.StopCastingAsync();
        }
        catch (Exception ex)
        {
            // A failure to stop is only logged and no dialog is shown.
            _log.Error("CastToViewModel: could not stop casting", ex);
        }
    }

    private void OnCastingStateChanged(object? sender, EventArgs e)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            // CastTargetName and CastingToText are derived from the coordinator's state, so all
            // three are raised together.
            OnPropertyChanged(nameof(IsCasting));
            OnPropertyChanged(nameof(CastTargetName));
            OnPropertyChanged(nameof(CastingToText));
        });
    }

    private void OnDeviceFound(object? sender, UpnpDeviceDescriptor device)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            // Entries are matched by Udn, so a re-announced device replaces its old entry and
            // moves to the end.
            var existing = Devices.FirstOrDefault(d => d.Udn == device.Udn);
            if (existing is not null) Devices.Remove(existing);
            Devices.Add(device);
            OnPropertyChanged(nameof(HasNoDevices));
        });
    }

    private void OnDeviceLost(object? sender, string udn)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            var existing = Devices.FirstOrDefault(d => d.Udn == udn);
            if (existing is null) return;
            // Keep the renderer being actively cast to in the list even if it
            // stops answering SSDP probes.
            if (IsCasting && _coordinator.CurrentTarget?.Udn == udn) return;
            // A lost UDN that is not in the list was already ignored above.
            Devices.Remove(existing);
            OnPropertyChanged(nameof(HasNoDevices));
        });
    }
}
