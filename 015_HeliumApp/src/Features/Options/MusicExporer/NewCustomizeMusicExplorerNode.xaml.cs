/*
 * Dialog for choosing which nodes appear under a music explorer root item. All list edits go
 * through a view model that Populate creates. Double-clicking either list runs the view model's
 * add or remove command, and Cancel undoes the edits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Models.Classes;
using Helium.App.UserControls;
using Helium.App.ViewModels;

namespace Helium.App.Features.Options.MusicExporer;

/// <summary>
/// Interaction logic for NewCustomizeMusicExplorerNode.xaml
/// </summary>
public partial class NewCustomizeMusicExplorerNode : ImBaseWindow
{
    public bool IsDirty => _viewModel.IsDirty;

    /// <summary>
    /// Stays null until Populate runs, so Populate must be called before any handler below fires.
    /// </summary>
    private NewCustomizeMusicBrowserNodesViewModel _viewModel = null!;

    public NewCustomizeMusicExplorerNode()
    {
        InitializeComponent();
        this.DialogResult = true;
    }

    public void Populate(MusicExplorerRootItem node)
    {
        _viewModel = new NewCustomizeMusicBrowserNodesViewModel(node);

        Owner = Application.Current.MainWindow;
        DataContext = _viewModel;

        // Setting the index raises SelectionChanged, which copies it into the view model.
        SelectedNodes.SelectedIndex = 0;

    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        // Reverts the view model's edits before closing with a false result.
        _viewModel.RestoreOriginal();
        DialogResult = false;
        Close();
    }

    private void SelectedNodes_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        _viewModel.SelectedIndex = SelectedNodes.SelectedIndex;
    }

    private void AvailableNodes_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        _viewModel.AddCommand.Execute(AvailableNodes.SelectedItem);
    }

    private void SelectedNodes_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        _viewModel.RemoveCommand.Execute(SelectedNodes.SelectedItem);
    }
}
