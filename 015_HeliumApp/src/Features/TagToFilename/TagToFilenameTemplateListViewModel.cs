using System.Collections.ObjectModel;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Commands;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagToFilename
{
    /// <summary>
    /// Backs the dialog that edits rename templates.
    /// </summary>
    public class TagToFilenameTemplateListViewModel : HeliumViewModelBase, IViewModelEventAware
    {
        private ObservableCollection<string> _items;

        public ObservableCollection<string> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged(() => Items); }
        }

        private int _selectedIndex;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; OnPropertyChanged(() => SelectedIndex); }
        }

        private ICommand _deleteCommand;

        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(param =>
                {
                    // The bounds check covers the -1 that list controls use for "no selection",
                    // and an index left stale after earlier removals.
                    if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
                        Items.RemoveAt(SelectedIndex);
                }));
            }
        }

        private ICommand _saveCommand;

        public ICommand SaveCommand
        {
            get
            {
                // The window arrives as the command parameter; setting DialogResult true before
                // closing tells the caller to keep the edits. A parameter that is not a RadWindow
                // does nothing.
                return _saveCommand ?? (_saveCommand = new RelayCommand(window =>
                {
                    var w = window as RadWindow;
                    if (w != null)
                    {
                        w.DialogResult = true;
                        w.Close();
                    }
                }));
            }
        }

        public void OnLoaded()
        {
        }
    }
}
