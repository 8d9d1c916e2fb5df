/*
 * Shows a modal dialog, owned by the main window, for choosing one of a playlist's keys and
 * toggling ramping. The static entry point loads the keys, blocks until the dialog closes, and
 * returns the outcome as a tuple.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

public partial class HarmonicMixSettingsDialog : ImBaseWindow
{
    public HarmonicMixSettingsDialog()
    {
        this.InitializeComponent();
        this.Owner = Application.Current.MainWindow;
    }

    public static async Task<(bool, string, bool)> InitWithDataAsync(HeliumPlaylist playlist)
    {
        var dialog = new HarmonicMixSettingsDialog();
        dialog.KeysComboBox.ItemsSource = await ServiceLocator.Instance.PlaylistBusiness.GetKeysForPlaylistAsync(
            playlist.PlaylistId);

        dialog.ShowDialog();

        if (dialog.DialogResult.GetValueOrDefault())
        {
            // The first element is false when the user confirms, so it flags cancellation rather
            // than success.
            return (false, dialog.KeysComboBox.Text, dialog.RampingCheckBox.IsChecked!.Value);
        }

        // Cancelling or closing the window leaves DialogResult false or null, and both return this
        // empty result.
        return (true, string.Empty, false);
    }

    private void CancelButtonBase_OnCLick(
        object sender,
        RoutedEventArgs e)
    {
        this.DialogResult = false;
        this.Close();
    }

    private void OkButtonBase_OnClick(
        object sender,
        RoutedEventArgs e)
    {
        this.DialogResult = true;
        this.Close();
    }

    private void KeysComboBox_OnSelectionChanged(
        object sender,
        System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // OK is enabled only while a key is selected.
        this.OkButton.IsEnabled = this.KeysComboBox.SelectedItem != null;
    }
}
