/*
 * Shows one playlist folder with its subfolders and playlists.
 */
using System.Collections.Generic;
using Helium.Api.Models.Entities;

namespace Helium.Api.Models.ViewModels
{
    public class PlaylistFolderViewModel
    {
        /// <summary>
        /// All three start non-null: an empty folder and two empty lists.
        /// </summary>
        public PlaylistFolderViewModel()
        {
            Current = new PlaylistFolder();
            SubFolders = new List<PlaylistFolder>();
            Playlists = new List<Playlist>();
        }
        public PlaylistFolder Current { get; set; }
        public IEnumerable<PlaylistFolder> SubFolders { get; set; }
        public IEnumerable<Playlist> Playlists { get; set; }
    }
}
