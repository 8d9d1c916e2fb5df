/*
 * A gear button that opens its own context menu, placed against this control, and raises
 * MenuOpened with that menu so subscribers can fill it.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

public partial class CogSettingsButtonUserControl : UserControl
{
    public event EventHandler<RadContextMenu> MenuOpened;

    public CogSettingsButtonUserControl()
    {
        this.InitializeComponent();
    }

    private void OnClick(object sender, RoutedEventArgs e)
    {
        InternalContextMenu.PlacementTarget = this;
        InternalContextMenu.IsOpen = true;
    }

    private void OnMenuOpened(object? sender, RoutedEventArgs? e)
    {
        // MenuOpened is raised only when the sender is a RadContextMenu.
        if (sender is RadContextMenu menu)
        {
            MenuOpened?.Invoke(this, menu);
        }
    }
}
