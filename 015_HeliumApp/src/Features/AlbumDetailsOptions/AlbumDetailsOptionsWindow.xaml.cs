/*
 * Edits fourteen field selections and two display flags held on HeliumGlobal.Instance through a
 * modal dialog. ShowOptions builds the window, copies the current global values into its controls
 * with Populate, then shows it modally. When ShowDialog returns true, as OK_Click makes it, Save
 * writes the controls back and an AlbumDetailsUpdatedEvent is published. Save runs before Publish
 * so that subscribers read the new values.
 */
using System.Windows;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;

namespace Helium.App.Features.AlbumDetailsOptions;

public partial class AlbumDetailsOptionsWindow
{
    public static void ShowOptions()
    {
        var o = new AlbumDetailsOptionsWindow();

        o.Populate();

        // ShowDialog returns a nullable bool, so both false and null fail this test and any edits
        // are dropped.
        if (o.ShowDialog() == true)
        {
            o.Save();

            ServiceLocator.Instance.EventAggregator.Publish(new AlbumDetailsUpdatedEvent());
        }
    }

    private readonly AlbumDetailsOptionsViewModel _viewModel = new();

    public AlbumDetailsOptionsWindow()
    {
        InitializeComponent();

        // Making the main window the owner keeps this dialog above it.
        Owner = Application.Current.MainWindow;

        DataContext = _viewModel;
    }

    public void Populate()
    {
        // Each stored setting is used directly as a list position. Save copies SelectedIndex back
        // unchanged, so a value of 2 selects and stores the third item, and -1 round-trips as no
        // selection.
        Field1Combobox.SelectedIndex = HeliumGlobal.Instance.AdField1;
        Field2Combobox.SelectedIndex = HeliumGlobal.Instance.AdField2;
        Field3Combobox.SelectedIndex = HeliumGlobal.Instance.AdField3;
        Field4Combobox.SelectedIndex = HeliumGlobal.Instance.AdField4;
        Field5Combobox.SelectedIndex = HeliumGlobal.Instance.AdField5;
        Field6Combobox.SelectedIndex = HeliumGlobal.Instance.AdField6;
        Field7Combobox.SelectedIndex = HeliumGlobal.Instance.AdField7;
        Field8Combobox.SelectedIndex = HeliumGlobal.Instance.AdField8;
        Field9Combobox.SelectedIndex = HeliumGlobal.Instance.AdField9;
        Field10Combobox.SelectedIndex = HeliumGlobal.Instance.AdField10;
        Field11Combobox.SelectedIndex = HeliumGlobal.Instance.AdField11;
        Field12Combobox.SelectedIndex = HeliumGlobal.Instance.AdField12;
        Field13Combobox.SelectedIndex = HeliumGlobal.Instance.AdField13;
        Field14Combobox.SelectedIndex = HeliumGlobal.Instance.AdField14;
        ShowLabelsCheckBox.IsChecked = HeliumGlobal.Instance.AdShowLabels;
        HideEmptyCheckBox.IsChecked = HeliumGlobal.Instance.AdHideEmpty;
    }

    public void Save()
    {
        // IsChecked is nullable, and == true stores an indeterminate (null) box as false.
        HeliumGlobal.Instance.AdShowLabels = ShowLabelsCheckBox.IsChecked == true;
        HeliumGlobal.Instance.AdField1 = Field1Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField2 = Field2Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField3 = Field3Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField4 = Field4Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField5 = Field5Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField6 = Field6Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField7 = Field7Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField8 = Field8Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField9 = Field9Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField10 = Field10Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField11 = Field11Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField12 = Field12Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField13 = Field13Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdField14 = Field14Combobox.SelectedIndex;
        HeliumGlobal.Instance.AdHideEmpty = HideEmptyCheckBox.IsChecked == true;
    }

    private void OK_Click(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult to true is what makes ShowDialog in ShowOptions return true and
        // trigger Save.
        DialogResult = true;

        Close();
    }
}
