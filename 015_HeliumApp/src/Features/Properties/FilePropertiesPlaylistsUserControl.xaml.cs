/*
 * Mirrors the playlist list box selection into the view model that SetProps receives. Each
 * selection change builds a new ObservableCollection from all currently selected items and assigns
 * it to SelectedPlaylists, so SetProps must run before the user changes the selection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Helium.App.ViewModels;
using Helium.App.Models.Types;

namespace Helium.App.Features.Properties
{
    /// <summary>
    /// Interaction logic for FilePropertiesPlaylistsUserControl.xaml
    /// </summary>
    public partial class FilePropertiesPlaylistsUserControl
    {
        private FilePropertiesVm Vm { get; set; }

        public FilePropertiesPlaylistsUserControl()
        {
            InitializeComponent();            
        }

        public void SetProps(FilePropertiesVm vm)
        {
            Vm = vm;
        }

        private void PlaylistsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lpc = new List<PlaylistContainer>();
            // When SelectedItems is null, an empty collection is still assigned, clearing the view
            // model's previous selection.
            if (PlaylistsListBox.SelectedItems != null)
            {
                // The foreach casts each item to PlaylistContainer, so every item in the list box
                // must be of that type.
                foreach (PlaylistContainer plt in PlaylistsListBox.SelectedItems)
                {
                    lpc.Add(plt);
                }
            }

            // The collection is replaced rather than edited, so the view model receives a new
            // instance on every change.
            Vm.SelectedPlaylists = new ObservableCollection<PlaylistContainer>(lpc);
        }
    }
}
