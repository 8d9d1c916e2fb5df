using System;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// A playlist of the current user, or one shared by another user (tblPlaylists), with its number of entries.
    /// </summary>
    public class HeliumPlaylist
    {
        public int PlaylistId { get; set; }
        public string Name { get; set; }
        public int FolderId { get; set; }
        public int UserId { get; set; }
        public int Count { get; set; }
        public bool IsLocked { get; set; }
        public bool Shared { get; set; }
        public DateTime? Created { get; set; }

        private bool _isSelected;

        /// <summary>
        /// Ticked in a playlist picker (select and export dialogs); each change is reported to CheckedChangedAction.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                CheckedChangedAction?.Invoke();
            }
        }

        /// <summary>Set by the picker that lists the playlist, to recheck its selection when a box is ticked.</summary>
        public Action CheckedChangedAction { get; set; }

        public override string ToString() => Name;
    }
}
