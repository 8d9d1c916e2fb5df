/*
 * Code-behind for a dialog that customizes Music Explorer nodes. It builds a view model around the
 * node it is given and binds the window to it. UI events are forwarded to that view model: the
 * list selection index is copied into it, and double-clicks run its add and remove commands.
 * Callers read IsDirty after the dialog closes to see whether anything changed.
 */
using Helium.App.ViewModels;
using Helium.Models.Types;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for CustomizeMusicBrowserNodes.xaml
    /// </summary>
    public partial class CustomizeMusicBrowserNodes : RadWindow
    {
        private readonly CustomizeMusicBrowserNodesViewModel _viewModel;

        public bool IsDirty
        {
            get { return _viewModel.IsDirty; }
        }

        /// <summary>
        /// Passes a null node on to the main constructor.
        /// </summary>
        public CustomizeMusicBrowserNodes() : this(null)
        {
        }

        public CustomizeMusicBrowserNodes(MusicExplorerNode node)
        {
            InitializeComponent();

            _viewModel = new CustomizeMusicBrowserNodesViewModel(node);
            this.Owner = Application.Current.MainWindow;

            this.DataContext = _viewModel;
            // Selecting the first entry raises SelectionChanged, so the view model's SelectedIndex
            // starts in step with the list.
            this.SelectedNodes.SelectedIndex = 0;
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void SelectedNodes_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.SelectedIndex = SelectedNodes.SelectedIndex;
        }

        /// <summary>
        /// Runs the add command with whatever item is selected in the available list at the time of
        /// the double-click.
        /// </summary>
        private void AvailableNodes_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel.AddCommand.Execute(AvailableNodes.SelectedItem);
        }

        /// <summary>
        /// Runs the remove command with the item selected in the chosen list.
        /// </summary>
        private void SelectedNodes_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel.RemoveCommand.Execute(SelectedNodes.SelectedItem);
        }
    }
}
