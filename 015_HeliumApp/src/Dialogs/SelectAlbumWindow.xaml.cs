/*
 * Shows a modal list of albums, filled by SelectAlbumVm.Populate with the given album ids left
 * out, and reports the album the user confirms. SelectAlbum returns true with that album's id only
 * when OK closed the dialog. Cancel or closing the window returns false and leaves albumId at -1.
 * Window state is restored on load and saved on closing, keyed by the class name.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Startup;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Core.Utils;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs
{
    public partial class SelectAlbumWindow
    {
        SelectAlbumVm _vm = new SelectAlbumVm();
        public SelectAlbumWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            DataContext = _vm;
        }

        /// <summary>
        /// Casts the selected item to HeliumAlbumLight, so every item in the list must be of that
        /// type.
        /// </summary>
        public int SelectedAlbumid => ((HeliumAlbumLight)AlbumsListBox.SelectedItem).AlbumId;

        public static bool SelectAlbum(IEnumerable<int> excludeAlbums, out int albumId)
        {
            albumId = -1;
            
            var w = new SelectAlbumWindow();
            // Filled before ShowDialog because ShowDialog blocks until the window closes.
            w._vm.Populate(excludeAlbums);

            w.ShowDialog();

            if (w.DialogResult.GetValueOrDefault())
            {
                albumId = w.SelectedAlbumid;
                return true;
            }
            else return false;
        }

        private void SelectAlbumWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        }

        private void AlbumsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeping OK disabled without a selection stops SelectedAlbumid from reading a null
            // item after OK.
            OKButton.IsEnabled = AlbumsListBox.SelectedItem != null;
        }

        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // This handler acts as the cancel path, returning false from SelectAlbum.
            DialogResult = false;
            Close();
        }

        private void SelectAlbumWindow_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
        }
    }
}
