using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.Views;

/// <summary>
/// The folder tree of "my computer" (favourite and custom paths, drives and their folders, see FoldersViewModel):
/// selecting a folder raises PathChanged, "Include sub folders" raises RecurseFolder.
/// </summary>
public partial class FoldersUserControl : UserControl
{
    private readonly FoldersViewModel _vm = new FoldersViewModel();
    private bool _isPopulated;

    public event Action<string> PathChanged;

    public event Action<string> RecurseFolder;

    /// <summary>Called before a folder is read from disk; the token cancels the read.</summary>
    public Func<CancellationToken> BeginBusyOperation
    {
        get => _vm.BeginBusyOperation;
        set => _vm.BeginBusyOperation = value;
    }

    public Action EndBusyOperation
    {
        get => _vm.EndBusyOperation;
        set => _vm.EndBusyOperation = value;
    }

    public FoldersUserControl()
    {
        InitializeComponent();
        DataContext = _vm;
    }

    /// <summary>Keeps the tree (what is loaded and expanded) for the next start.</summary>
    public void SaveState()
    {
        _vm.SaveState();
    }

    private void FoldersUserControl_OnLoaded(object sender, RoutedEventArgs e)
    {
        // The tree is built (or restored from its state file) once; later loads show the same nodes.
        if (_isPopulated)
        {
            return;
        }
        _isPopulated = true;
        _vm.Populate();
    }

    private void FolderTree_OnLoadOnDemand(object sender, RadRoutedEventArgs e)
    {
        _vm.LoadOnDemandCommand.Execute(e);
    }

    private void FolderTree_OnItemPrepared(object sender, RadTreeViewItemPreparedEventArgs e)
    {
        _vm.ItemPreparedCommand.Execute(e);
    }

    private void FolderTree_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (FolderTree.SelectedItem is MusicExplorerNodeItem node && !string.IsNullOrEmpty(node.Path))
        {
            PathChanged?.Invoke(node.Path);
        }
    }

    private void RecurseMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        if (FolderTree.SelectedItem is MusicExplorerNodeItem node && !string.IsNullOrEmpty(node.Path))
        {
            RecurseFolder?.Invoke(node.Path);
        }
    }
}
