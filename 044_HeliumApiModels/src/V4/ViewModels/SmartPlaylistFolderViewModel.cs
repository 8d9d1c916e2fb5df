/*
 * Contents of a smart playlist folder: the folder itself, its subfolders and its SmartPlaylist
 * entries.
 */
using System.Collections.Generic;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.ViewModels
{
    public class SmartPlaylistFolderViewModel
    {
        /// <summary>
        /// All three members start as new empty objects, so a fresh instance has no null members
        /// until one is assigned.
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
