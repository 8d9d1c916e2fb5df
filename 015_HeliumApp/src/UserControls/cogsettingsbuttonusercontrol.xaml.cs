/*
 * Gear button that opens its context menu on itself when clicked, then raises MenuOpened with that
 * menu so the owner can fill in its items.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

public partial class CogSettingsButtonUserControl
{
    public event EventHandler<RadContextMenu> MenuOpened;

    public CogSettingsButtonUserControl()
    {
        InitializeComponent();
    }

    private void OnClick(object sender, RoutedEventArgs e)
    {
        InternalContextMenu.PlacementTarget = this;
        InternalContextMenu.IsOpen = true;
    }

    private void OnMenuOpened(object sender, RoutedEventArgs e)
    {
        if (sender is RadContextMenu menu)
        {
            MenuOpened?.Invoke(this, menu);
        }
    }
}
