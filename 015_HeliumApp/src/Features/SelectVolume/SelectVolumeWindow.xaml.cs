/*
 * Shows the collection volumes as a modal list. The view model's OK and Cancel actions set the
 * dialog result and close the window. SelectVolume returns the chosen Id, or -1.
 * ManageVolumesAsync opens the list without Cancel and, on OK, refreshes the volume collections
 * and then publishes ColVolUpdatedEvent.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.UserControls;

namespace Helium.App.Features.SelectVolume;

public partial class SelectVolumeWindow : ImBaseWindow
{
    private readonly SelectVolumeVm _vm = new(ServiceLocator.Instance.CollectionVolumeCache);

    private bool ManageMode { get; set; }

    public SelectVolumeWindow()
    {
        InitializeComponent();

        Owner = Application.Current.MainWindow;
        DataContext = _vm;
        // The list is filled in the constructor, so it is ready before ShowDialog.
        _vm.Populate();

        _vm.OkAction += () =>
        {
            DialogResult = true;
            Close();
        };

        _vm.CancelAction += () =>
        {
            DialogResult = false;
            Close();
        };
    }

    /// <summary>
    /// Reads SelectedItem directly. SelectVolume reads it only after a true dialog result.
    /// </summary>
    public int SelectedVolumeId => _vm.SelectedItem.Id;

    public static int SelectVolume()
    {
        var dlg = new SelectVolumeWindow();
        dlg.ShowDialog();
        return dlg.DialogResult == true ? dlg.SelectedVolumeId : -1;
    }

    private void SetManageMode()
    {
        ManageMode = true;
        CancelButton.Visibility = Visibility.Collapsed;
        _vm.ManageMode = ManageMode;
    }

    public static async Task ManageVolumesAsync()
    {
        var dlg = new SelectVolumeWindow();
        // Runs before ShowDialog, so ManageMode is already set when the Loaded handler picks the
        // header.
        dlg.SetManageMode();
        dlg.ShowDialog();

        if (dlg.DialogResult == true)
        {
            // The refresh is awaited before the event is published.
            await ServiceLocator.Instance.TrackViewBusiness.PopulateVolumeCollectionsAsync();
            if (dlg.ManageMode)
            {
                ServiceLocator.Instance.EventAggregator.Publish(new ColVolUpdatedEvent());
            }
        }

    }

    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        _vm.SelectedItem = (CollectionVolumeItem)lb.SelectedItem;
        if (_vm.SelectedItem != null)
        {
            // The path panel is shown only for Volume items, and is hidden when nothing is
            // selected.
            PathPanel.Visibility = _vm.SelectedItem.CollectionItemType == CollectionItemType.Volume ? Visibility.Visible : Visibility.Collapsed;
        }
        else
        {
            PathPanel.Visibility = Visibility.Collapsed;
        }
    }

    private void SelectVolumeWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        if (ManageMode)
        {
            Header = TranslationHelper.GetString("ManageCollections");
        }
    }
}
