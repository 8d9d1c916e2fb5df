/*
 * One selectable album row in the Discogs preview; ProcessFiles skips albums whose row is
 * deselected.
 */
using BrateRix.Abstractions.Entities;

namespace Helium.App.Features.TagDownloader
{
    public class DiscogsPreviewHolder : Telerik.Windows.Controls.ViewModelBase
    {
        private bool _isSelected = false;
        /// <summary>
        /// Raises a change notification so checkboxes follow the Select All and Select None
        /// commands.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }
        public int AlbumId { get; set; }
        public string AlbumPicture { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public int NumTracks { get; set; }
    }
}
