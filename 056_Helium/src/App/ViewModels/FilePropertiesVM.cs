/*
 * View model for a file-properties window's playlist and volume state. HasPlaylists and
 * ContainedVolumes raise a change notification on every set; the other properties are plain, so
 * bindings see only those two change.
 */
using System;
using System.Collections.ObjectModel;
using Helium.App.Models.Types;
using System.Windows;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Commands;
 
namespace Helium.App.ViewModels
{
    public class FilePropertiesVm : ViewModelBase
    {
        private bool _hasPlaylists;
        private string _containedVolumes;

        public Action UpdateCallback { get; set; }

        public bool HasPlaylists
        {
            get { return _hasPlaylists; }
            set
            {
                _hasPlaylists = value;
                OnPropertyChanged(() => HasPlaylists);
            }
        }

        public int ActiveDetailId { get; set; }

        /// <summary>
        /// Plain auto-property: replacing the collection raises no notification, though changes
        /// inside the ObservableCollection itself still reach bound views.
        /// </summary>
        public ObservableCollection<PlaylistContainer> SelectedPlaylists { get; set; }

        public FilePropertiesVm()
        {
        }

        public void PopulateVolumes(int detailId)
        {
        }

        public string ContainedVolumes
        {
            get { return _containedVolumes; }
            set
            {
                _containedVolumes = value;
                OnPropertyChanged(() => ContainedVolumes);
            }
        }
    }
}
