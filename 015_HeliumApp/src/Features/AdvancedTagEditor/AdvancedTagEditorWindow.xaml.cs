using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;

namespace Helium.App.Features.AdvancedTagEditor;

/// <summary>
/// The advanced tag editor: one file at a time, its fields in lock controls on tabs (see the XAML); AteVm loads
/// each file into them, keeps the edits per file and, after the last file (Finish or Apply to all), writes the tags
/// and updates the library. The BPM and key calculations report back through IAdvancedTagEditor from their worker
/// threads.
/// </summary>
public partial class AdvancedTagEditorWindow : ImBaseWindow, IAdvancedTagEditor
{
    private readonly AteVm _vm;

    /// <summary>
    /// Opens the editor on the files; an empty selection opens nothing.
    /// </summary>
    public static void StartAdvancedTagEditor(IMFileList fileList)
    {
        if (fileList == null || fileList.FileList.Count == 0)
            return;
        new AdvancedTagEditorWindow(fileList).Show();
    }

    /// <summary>
    /// The editor on the files, waited for; true when the changes were saved (the view model closes the window then).
    /// </summary>
    public static bool? StartAdvancedTagEditorModal(IMFileList fileList)
    {
        if (fileList == null || fileList.FileList.Count == 0)
            return false;
        var window = new AdvancedTagEditorWindow(fileList);
        var saved = false;
        window._vm.CloseEventHandler = (_, _) =>
        {
            saved = true;
            window.Close();
        };
        window.ShowDialog();
        return saved;
    }

    public AdvancedTagEditorWindow(IMFileList fileList)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        ArrangeFieldRows();
        _vm = new AteVm(this, ServiceLocator.Instance.TagToString)
        {
            TabControl = TabControl,
            FileList = fileList,
            CloseEventHandler = (_, _) => Close()
        };
        PreviousButton.Visibility = _vm.HasMoreThanOneFile ? Visibility.Visible : Visibility.Collapsed;
        ApplyToAllButton.Visibility = _vm.HasMoreThanOneFile ? Visibility.Visible : Visibility.Collapsed;
        DataContext = _vm;
    }

    /// <summary>
    /// Each tab's grid shows its fields one under the other, in the order the XAML lists them.
    /// </summary>
    private void ArrangeFieldRows()
    {
        foreach (RadTabItem tabItem in TabControl.Items)
        {
            var grid = (Grid)((ScrollViewer)tabItem.Content).Content;
            for (var i = 0; i < grid.Children.Count; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(grid.Children[i], i);
            }
        }
    }

    private void AdvancedTagEditorWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        _vm.BuildCache();
        _vm.LoadFile();
    }

    private void AdvancedTagEditorWindow_OnClosed(object sender, WindowClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    public void UpdateBpm(float bpm)
    {
        Dispatcher.Invoke(() => _vm.UpdateBpm((int)bpm));
    }

    public void UpdateInitialKey(string? key)
    {
        Dispatcher.Invoke(() => _vm.UpdateInititalKey(key));
    }
}
