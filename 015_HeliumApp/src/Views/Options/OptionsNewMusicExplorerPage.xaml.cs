/*
 * Hosts the music explorer options in a WPF page: Populate loads a view model and binds it,
 * SaveSettings applies its changes only when dirty, and list selection is forwarded to it.
 */
using System.Windows.Controls;
using Helium.App.Features.Options;
using Helium.App.ViewModels;

namespace Helium.App.Views.Options
{
    public partial class OptionsNewMusicExplorerPage : Page, IOptionsPage
    {
        private readonly NewMusicExplorerOptionsViewModel _viewModel = new NewMusicExplorerOptionsViewModel();

        public string SearchContents { get; set; }

        public OptionsNewMusicExplorerPage()
        {
            InitializeComponent();
        }

        public bool IsDirty => _viewModel.IsDirty;

        public void Populate()
        {
            InitializeComponent();

            _viewModel.Populate();

            // Bound after Populate so the bindings read the loaded values.
            DataContext = _viewModel;
        }

        public void SaveSettings()
        {
            if (_viewModel.IsDirty)
            {
                _viewModel.ApplyChanges();
            }
        }

        private void AllRootNodes_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection passes through as null.
            _viewModel.SelectedItem = (Models.Classes.MusicExplorerRootItem)AllRootNodes.SelectedItem;
        }
    }
}
