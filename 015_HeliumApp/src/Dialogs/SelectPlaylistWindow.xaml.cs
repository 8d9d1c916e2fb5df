/*
 * Shows a modal dialog listing the playlists sorted by name and returns the one the user picks.
 * The window creates its view model, fills it from the service locator's playlist business and
 * binds it as the data context. SelectPlaylist shows the window modally and reads the list box
 * selection only after OK has set DialogResult to true. Window state is restored when the window
 * loads and saved when it closes.
 */
using System.Linq;
using System.Windows;
using Helium.App.UserControls;
using Helium.Models.Types;
using Telerik.Windows.Controls;
using Helium.App.Models.Types;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.Dialogs
{
    public class SelectPlaylistViewModel : ViewModelBase
    {
        private System.Collections.ObjectModel.ObservableCollection<HeliumPlaylist> _playlists;
        public System.Collections.ObjectModel.ObservableCollection<HeliumPlaylist> Playlists
        {
            get { return _playlists; }
            set
            {
                _playlists = value;
                // Raising the change notification lets the bound list box see a collection that
                // Populate replaces wholesale.
                this.OnPropertyChanged(() => Playlists);
            }
        }

        public void Populate()
        {
            var t = ServiceLocator.Instance.PlaylistBusiness.GetPlaylists().OrderBy(x => x.Name);
            Playlists = new System.Collections.ObjectModel.ObservableCollection<HeliumPlaylist>(t);
        }
    }

    /// <summary>
    /// Interaction logic for SelectPlaylistWindow.xaml
    /// </summary>
    public partial class SelectPlaylistWindow : ImBaseWindow
    {
        private SelectPlaylistViewModel _vm = new SelectPlaylistViewModel();

        public SelectPlaylistWindow()
        {
            InitializeComponent();
            this.Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow;
      
             // Populating before setting DataContext means the first binding already sees the
             // loaded list.
             _vm.Populate();
             DataContext = this._vm;
        }

        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        public HeliumPlaylist SelectedPlaylist => (HeliumPlaylist)PlaylistListbox.SelectedItem;
        
        public static HeliumPlaylist SelectPlaylist()
        {
            var win = new SelectPlaylistWindow();
            win.ShowDialog();
            // Cancel, or a close without either button, leaves DialogResult not true, so the
            // caller gets null.
            if (win.DialogResult == true)
            {
                // OK with no selection still returns null.
                return win.SelectedPlaylist;
            }
            return null;
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void SelectPlaylistWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The full type name is the key, so each window class keeps its own saved state.
            Helpers.GeneralAppHelpers.RestoreWindowState(this, this.GetType().FullName);
            this.BringToFront();
        }

        private void SelectPlaylistWindow_OnClosed(object sender, WindowClosedEventArgs e)
        {
            Helpers.GeneralAppHelpers.SaveWindowState(this, this.GetType().FullName);
        }
    }
}
