/*
 * Shows and stores the cast-to options, but only for premium users. Populate copies the stored
 * port, the mute setting and the discovery setting into the controls and then shows a status.
 * SaveSettings writes them back, and it starts or stops the main window's cast-to model only when
 * the discovery setting has changed. The setup button runs the cast-to setup on the chosen port
 * and reports any failure. Each status update probes the port against the resolved local media
 * server and shows the translated result.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.Abstractions.Interfaces.Upnp;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.ViewModels;
using Helium.Upnp.Server;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.CastTo;

public partial class OptionsCastToPage : Page, IOptionsPage
{
	public OptionsCastToPage()
	{
		InitializeComponent();
	}

	public string SearchContents { get; set; }

	public void Populate()
	{
		var registered = GeneralAppHelpers.IsPremiumVersion;
		UnregisteredText.Visibility = registered ? Visibility.Collapsed : Visibility.Visible;
		CastToGrid.Visibility = registered ? Visibility.Visible : Visibility.Collapsed;
		// Unregistered users see only the notice, and the controls are left unfilled.
		if (!registered) return;

		PortUpDown.Value = HeliumGlobal.Instance.UpnpCastPort;
		MuteLocalCheckBox.IsChecked = HeliumGlobal.Instance.MuteLocalWhileCasting;
		DeviceDiscoveryCheckBox.IsChecked = HeliumGlobal.Instance.UpnpDeviceDiscovery;
		// The status is probed on the stored port that was just put into the box.
		RefreshStatus((int)PortUpDown.Value!.Value);
	}

	public void SaveSettings()
	{
		if (!GeneralAppHelpers.IsPremiumVersion) return;

		// If the port box is empty, the previously stored port is kept.
		if (PortUpDown.Value.HasValue)
			HeliumGlobal.Instance.UpnpCastPort = (int)PortUpDown.Value.Value;

		HeliumGlobal.Instance.MuteLocalWhileCasting = MuteLocalCheckBox.IsChecked ?? false;

		var discoveryOn = DeviceDiscoveryCheckBox.IsChecked ?? false;
		// Port and mute are already written at this point. The early return only skips Start or
		// Stop when discovery is unchanged, so saving with discovery still on does not restart it.
		if (discoveryOn == HeliumGlobal.Instance.UpnpDeviceDiscovery)
			return;

		HeliumGlobal.Instance.UpnpDeviceDiscovery = discoveryOn;
		// If there is no main window, the new flag is still stored, but nothing is started or
		// stopped.
		var castTo = GeneralAppHelpers.GetMainWindow?.ViewModel.CastTo;
		if (discoveryOn)
			castTo?.Start();
		else
			castTo?.Stop();
	}

	private void SetupButton_OnClick(object sender, RoutedEventArgs e)
	{
		// If the port box is empty, no setup is attempted and the status is not refreshed.
		if (PortUpDown.Value is not { } value) return;
		var port = (int)value;

		var (failed, error) = GeneralAppHelpers.SetupUpnpCastTo(port);
		if (failed)
			MessageBoxWindow.ShowMessage($"{TranslationHelper.GetString("CastToSetupFailed")}\n\n{error}", "");

		// The status is refreshed after a failure too, so the text shows the port's real state.
		RefreshStatus(port);
	}

	private void RefreshStatus(int port)
	{
		var server = ServiceLocator.Instance.Resolve<ILocalMediaServer>();

		var state = CastToSetupChecker.Probe(port, server);
		string statusId;
		switch (state)
		{
			case CastToSetupState.Ready:
				statusId = "CastToStatusReady";
				break;
			case CastToSetupState.ReadyCastingInProgress:
				statusId = "CastToStatusCasting";
				break;
			case CastToSetupState.PortInUse:
				statusId = "CastToStatusPortInUse";
				break;
			// Any other probe result shows as not configured.
			default:
				statusId = "CastToStatusNotConfigured";
				break;
		}

		StatusText.Text = TranslationHelper.GetString(statusId);
	}
}
