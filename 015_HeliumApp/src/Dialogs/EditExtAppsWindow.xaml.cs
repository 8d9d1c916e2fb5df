using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using MenuItem = Helium.App.Features.TagToFilename.Models.MenuItem;
using Helium.App.Helpers;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

/// <summary>
/// Edits one external application of the options (description, program, parameters); the parameters take the
/// track variables of <see cref="EditExtAppsViewModel"/> at the caret.
/// </summary>
public partial class EditExtAppsWindow : ImBaseWindow
{
    private readonly EditExtAppsViewModel _vm = new();

    public EditExtAppsWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        DataContext = _vm;
    }

    /// <summary>
    /// Opens the editor on a copy of the application (a new one when null); returns the edited copy and whether OK
    /// closed the window.
    /// </summary>
    public static (ExternalApplication selection, bool result) EditExternalApps(ExternalApplication? application)
    {
        var window = new EditExtAppsWindow();
        window.DescriptionTb.Text = application?.Description ?? string.Empty;
        window.TargetTb.Text = application?.Target ?? string.Empty;
        window._vm.Init(application?.Parameters ?? string.Empty, () => window.ParametersTb.CaretIndex,
            () => window.VariablesButton.IsOpen = false);

        var result = window.ShowDialog() == true;
        return (new ExternalApplication
        {
            Description = window.DescriptionTb.Text,
            Target = window.TargetTb.Text,
            Parameters = window._vm.Parameters
        }, result);
    }

    private void VariablesList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox { SelectedItem: MenuItem item } list)
        {
            _vm.AddVariableCommand.Execute(item.Value);
            list.SelectedItem = null;
        }
    }

    private void BrowseButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (GeneralToolHelpers.OpenFileDialogNew(out var file, string.Empty, string.Empty, "Programs|*.exe|All files|*.*"))
            TargetTb.Text = file;
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
