/*
 * Shows one playlist folder with its subfolders and smart playlists.
 */
using System.Collections.Generic;
using Helium.Api.Models.Entities;

namespace Helium.Api.Models.ViewModels
{
    public class SmartPlaylistFolderViewModel
    {
        /// <summary>
        /// Starts with an empty folder and empty lists, so none of the three is null.
        /// </summary>
        public SmartPlaylistFolderViewModel()
        {
            Current = new PlaylistFolder();
            SubFolders = new List<PlaylistFolder>();
            Playlists = new List<SmartPlaylist>();
        }

        public PlaylistFolder Current { get; set; }
        public IEnumerable<PlaylistFolder> SubFolders { get; set; }
        public IEnumerable<SmartPlaylist> Playlists { get; set; }
    }
}
