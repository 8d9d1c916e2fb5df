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
    }
}
