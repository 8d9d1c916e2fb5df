/*
 * Options page that shows the music explorer root nodes through a MusicBrowserOptionsViewModel.
 * Populate must run before IsDirty or SaveSettings, because the view model stays null until then.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.ViewModels;
using Helium.Models.Types;

namespace Helium.App.Views.Options
{
    public partial class OptionsMusicExplorerPage : Page
    {
        private MusicBrowserOptionsViewModel _viewModel = null;

        public OptionsMusicExplorerPage()
        {
            InitializeComponent();
        }

        public bool IsDirty
        {
            get { return _viewModel.IsDirty; }
        }

        public void Populate()
        {
            InitializeComponent();
            _viewModel = new MusicBrowserOptionsViewModel(new MusicExplorerViewModel(Infrastructure.Bootstrapper.ServiceLocator.Instance.MusicExplorerBusiness));

            foreach (MusicExplorerNode node in _viewModel.AvailableNodes)
            {
                // Checkboxes start from each node's current visibility.
                node.IsChecked = node.IsVisible;
            }

            DataContext = _viewModel;
        }

        public void SaveSettings()
        {
            // Keeps a dirty flag already set by toggling or customizing; otherwise it falls back
            // to comparing check states.
            if (!_viewModel.IsDirty)
                _viewModel.IsDirty = _viewModel.IsChanged;

            // Changes are applied and saved whether or not anything was dirty.
            _viewModel.ApplyChanges(null);
        }

        private void AllRootNodes_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passes the list's selection to the view model, where the up/down and customize
            // commands read it.
            _viewModel.SelectedItem = (MusicExplorerNode)AllRootNodes.SelectedItem;
        }
    }
}
