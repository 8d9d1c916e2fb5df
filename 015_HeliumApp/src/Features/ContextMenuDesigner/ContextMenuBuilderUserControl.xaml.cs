/*
 * Hosts the dialog in which a user designs one kind of context menu as a tree, with a
 * MenuDesignerViewModel as its data context. The static entry point sets the menu kind before the
 * window opens. The Loaded handler then loads that kind's tree, selecting in the tree sets the
 * view model's selected node, and the action combo box fills in placeholder captions. The OK
 * handler saves, closes the dialog and publishes a change event chosen by the menu kind.
 */
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.UserControls;
using System;
using System.CodeDom;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ContextMenuDesigner
{
    public partial class ContextMenuBuilderUserControl : ImBaseWindow
    {
        public static void ShowContextMenuBuilderDialog(ContextMenuTypes contextType)
        {
            // The nested initializer sets ContextMenuType on the view model the field already
            // holds. It must happen before ShowDialog, because the Loaded handler runs the load
            // command, which picks the file and the default tree by that type.
            var dlg = new ContextMenuBuilderUserControl { _viewModel = { ContextMenuType = contextType } };
            dlg.ShowDialog();
        }

        private readonly MenuDesignerViewModel _viewModel = new MenuDesignerViewModel();

        public ContextMenuBuilderUserControl()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            // Every binding in the dialog resolves against this one view model, which the field
            // keeps for the window's lifetime.
            DataContext = _viewModel;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Saving writes the file synchronously, so the file holds the new tree by the time the
            // change event below is published.
            _viewModel.SaveCommand.Execute(null);

            DialogResult = true;
            Close();

            // Both album-details kinds publish the same event, and a kind without a case here
            // publishes nothing.
            switch (_viewModel.ContextMenuType)
            {
                case ContextMenuTypes.Tracklist:
                    ServiceLocator.Instance.EventAggregator.Publish(new TracklistContextMenuChangedEvent());
                    break;
                case ContextMenuTypes.Playqueue:
                    ServiceLocator.Instance.EventAggregator.Publish(new PlayQueueContextMenuChangedEvent());
                    break;
                case ContextMenuTypes.AlbumView:
                    ServiceLocator.Instance.EventAggregator.Publish(new AlbumViewContextMenuChangedEvent());
                    break;
                case ContextMenuTypes.AlbumDetailsAlbums:
                    ServiceLocator.Instance.EventAggregator.Publish(new AlbumDetailsViewContextMenuChangedEvent());
                    break;
                case ContextMenuTypes.AlbumDetailsTracks:
                    ServiceLocator.Instance.EventAggregator.Publish(new AlbumDetailsViewContextMenuChangedEvent());
                    break;
                case ContextMenuTypes.MyComputer:
                    ServiceLocator.Instance.EventAggregator.Publish(new MyComputerContextMenuChangedEvent());
                    break;
            }

        }

        private void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once the window is loaded, after ShowContextMenuBuilderDialog has already set
            // ContextMenuType, so the load reads that kind's file.
            _viewModel.LoadCommand.Execute(null);
        }

        /// <summary>
        /// The item picked in the tree becomes the one the caption box, action list and buttons work on.
        /// </summary>
        private void TreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            _viewModel.SelectedNode = e.NewValue as MenuItemViewModel;
        }



        private void RadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Does nothing unless the sender is the combo box, a node is selected and the picked
            // entry is an action.
            if (sender is not RadComboBox cb) return;

            if (_viewModel.SelectedNode == null)
                return;

            if (cb.SelectedItem is not CustomContextMenuItemAction cmdAction)
                return;

            // Only the four placeholder captions are replaced, and a caption the user typed is
            // kept. For example, a node added as "New Child" that gets EditTags picked takes the
            // translated text for the key "EditTags".
            var displayText = cmdAction.ToString().GetString();
            var item = _viewModel.SelectedNode;

            if (item == null) return;

            if (item != null && item.Caption != null)
            {
                if (item.Caption.Equals("None"))
                    item.Caption = displayText;

                if (item.Caption.Equals("New Item"))
                    item.Caption = displayText;

                if (item.Caption.Equals("New Root Item"))
                    item.Caption = displayText;

                if (item.Caption.Equals("New Child"))
                    item.Caption = displayText;
            }
        }
    }
}
