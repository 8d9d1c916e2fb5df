/*
 * Fills a Telerik menu with cast targets taken from CastToViewModel and keeps it in step with the
 * device list and casting state, while non-premium installs instead get a single item that opens
 * the upgrade dialog. Bind subscribes to the view model's collection and property events, builds
 * the menu once and then calls Start. Every rebuild clears the menu and recreates all of its items
 * through InvokeOnUiThread.
 */
using System;
using System.Windows.Controls;
using Helium.App.Features.PremiumVersionWindow;
using Helium.App.Helpers;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;

namespace Helium.App.Helpers;

public static class CastToMenuBinder
{
    public static void Bind(ItemsControl root, CastToViewModel viewModel)
    {
        // Non-premium returns before any subscription or Start call, so the upsell menu is never
        // rebuilt.
        if (!GeneralAppHelpers.IsPremiumVersion)
        {
            PopulateUpsell(root);
            return;
        }

        void Refresh()
        {
            GeneralAppHelpers.InvokeOnUiThread(() => Populate(root, viewModel));
        }

        viewModel.Devices.CollectionChanged += (_, _) => Refresh();
        // Only these three properties trigger a rebuild; a change to CastTargetName alone does
        // not.
        viewModel.PropertyChanged += (_, e) =>
        {
            switch (e.PropertyName)
            {
                case nameof(CastToViewModel.IsCasting):
                case nameof(CastToViewModel.IsDiscovering):
                case nameof(CastToViewModel.HasNoDevices):
                    Refresh();
                    break;
            }
        };

        // The first build runs before Start, so the refresh item and a placeholder show before
        // discovery reports anything.
        Populate(root, viewModel);
        viewModel.Start();
    }

    private static void Populate(ItemsControl root, CastToViewModel viewModel)
    {
        root.Items.Clear();

        var refreshItem = new RadMenuItem { Header = TranslationHelper.GetString("CastToRefreshDevices") };
        refreshItem.Command = viewModel.RefreshDevicesCommand;
        // Refresh stays disabled while discovery runs.
        refreshItem.IsEnabled = !viewModel.IsDiscovering;
        root.Items.Add(refreshItem);
        root.Items.Add(new RadMenuSeparatorItem());

        // With no devices, the placeholder reads "discovering" during discovery and "no devices
        // found" otherwise; with any device, neither shows.
        if (viewModel.IsDiscovering && viewModel.Devices.Count == 0)
        {
            root.Items.Add(
                new RadMenuItem
                {
                    Header = TranslationHelper.GetString("CastToDiscovering"),
                    IsEnabled = false
                });
        }
        else if (viewModel.Devices.Count == 0)
        {
            root.Items.Add(
                new RadMenuItem
                {
                    Header = TranslationHelper.GetString("CastToNoDevicesFound"),
                    IsEnabled = false
                });
        }

        foreach (var device in viewModel.Devices)
        {
            // The checkmark matches by friendly name, so while casting, every device sharing the
            // target's name is checked.
            var item = new RadMenuItem
            {
                Header = device.FriendlyName,
                Command = viewModel.CastToDeviceCommand,
                CommandParameter = device,
                IsChecked = viewModel.IsCasting && IsCurrentTarget(viewModel, device)
            };
            root.Items.Add(item);
        }

        if (viewModel.IsCasting)
        {
            root.Items.Add(new RadMenuSeparatorItem());
            root.Items.Add(
                new RadMenuItem
                {
                    Header = string.Format(
                        TranslationHelper.GetString("CastToStopCastingTo"),
                        viewModel.CastTargetName),
                    Command = viewModel.StopCastingCommand
                });
        }
    }

    private static void PopulateUpsell(ItemsControl root)
    {
        root.Items.Clear();
        var item = new RadMenuItem { Header = TranslationHelper.GetString("OnlyInPremium") };
        item.Click += (_, _) => UpgradeVersionWindow.ShowUpgradeVersionDialog();
        root.Items.Add(item);
    }

    private static bool IsCurrentTarget(CastToViewModel viewModel, Abstractions.Interfaces.Upnp.UpnpDeviceDescriptor device)
    {
        // Ordinal comparison, so names differing only in case do not match.
        return string.Equals(viewModel.CastTargetName, device.FriendlyName, StringComparison.Ordinal);
    }
}
