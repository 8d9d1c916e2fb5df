/*
 * Code-behind for the action manager dialog. It creates the view model, hands it the list box and
 * wires its callbacks to the window's controls. Progress and text updates are marshalled to the UI
 * thread, closing publishes ActionExecutedEvent, and the list selection is copied into the view
 * model. Window state is restored on load and saved before closing.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Features.ActionManager.Holders;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ActionManager;

/// <summary>
/// Interaction logic for ActionManagerWindow.xaml
/// </summary>
public partial class ActionManagerWindow
{
    private readonly ActionManagerViewModel _vm = new();
    
    public ActionManagerWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;

        // Assigned before DataContext so the commands can read the list selection.
        _vm.ListBox = ItemsListbox;
        DataContext = _vm;

        // Swaps the content grid for the progress grid. While progress is shown, the ring spins
        // and any earlier message is cleared.
        _vm.ShowProgressAction += (show) =>
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                ContentGrid.Visibility = show ? Visibility.Hidden : Visibility.Visible;
                ProgressGrid.Visibility = show ? Visibility.Visible : Visibility.Hidden;
                if (show)
                {
                    ProgressRing.ActivateIndeterminate();
                    TotalMessageLabel.Text = string.Empty;
                }

            });
        };

        _vm.UpdateProgressTextAction += (text) =>
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                TotalMessageLabel.Text = text;
            });
        };
        
        // Closes the window first, then publishes ActionExecutedEvent so other parts of the app
        // can react to the executed actions.
        _vm.CloseAction += async () =>
        {
            Close();
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new ActionExecutedEvent());
        };

        _vm.RebindAction += () =>
        {
            // Setting ItemsSource to null first forces the list to bind to the collection that
            // LoadCommand put in place.
            ItemsListbox.ItemsSource = null;
            ItemsListbox.ItemsSource = _vm.Template.SelectedActions;

        };
    }

    public static void InvokeActionManager()
    {
        var window = new ActionManagerWindow();
        // Opens modally, owned by the main window, and returns once the dialog closes.
        window.ShowDialog();
    }

    private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void ActionManagerWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this);
    }

    private void ActionManagerWindow_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this);

    }

    private void ItemsListbox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Feeds the view model's SelectedItem, which enables Edit and Remove.
        _vm.SelectedItem = (IActionManagerHolder)ItemsListbox.SelectedItem;
    }
}
