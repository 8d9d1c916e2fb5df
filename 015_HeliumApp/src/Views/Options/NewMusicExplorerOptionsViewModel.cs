using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Classes;
using Telerik.Windows.Controls;

namespace Helium.App.Views.Options
{
    /// <summary>
    /// The music explorer's options page: the order of the explorer's roots (NewMusicExplorerSettings), moved up and
    /// down and kept when the options are saved.
    /// </summary>
    public class NewMusicExplorerOptionsViewModel : ViewModelBase
    {
        private MusicExplorerRootItem _selectedItem;

        public ObservableCollection<MusicExplorerRootItem> RootNodes { get; } = new ObservableCollection<MusicExplorerRootItem>();

        /// <summary>Set once the order was changed; stays set after ApplyChanges, so the window can tell the explorer.</summary>
        public bool IsDirty { get; private set; }

        public RelayCommand UpCommand { get; }

        public RelayCommand DownCommand { get; }

        public MusicExplorerRootItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged(() => SelectedItem);
            }
        }

        public NewMusicExplorerOptionsViewModel()
        {
            UpCommand = new RelayCommand(_ => Move(-1), () => SelectedItem != null && RootNodes.IndexOf(SelectedItem) > 0);
            DownCommand = new RelayCommand(_ => Move(1), () => SelectedItem != null && RootNodes.IndexOf(SelectedItem) < RootNodes.Count - 1);
        }

        public void Populate()
        {
            RootNodes.Clear();
            foreach (var root in NewMusicExplorerSettings.Instance.RootNodes)
            {
                RootNodes.Add(root);
            }
            IsDirty = false;
        }

        private void Move(int step)
        {
            var item = SelectedItem;
            var index = RootNodes.IndexOf(item);
            RootNodes.Move(index, index + step);
            SelectedItem = item;
            IsDirty = true;
        }

        /// <summary>Keeps the roots in the shown order.</summary>
        public void ApplyChanges()
        {
            NewMusicExplorerSettings.Instance.RootNodes = RootNodes.ToList();
            NewMusicExplorerSettings.SaveSettings();
        }
    }
}
