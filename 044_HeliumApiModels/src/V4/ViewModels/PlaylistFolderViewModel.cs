/*
 * Contents of a playlist folder: the folder itself, its subfolders and its playlists.
 */
using System.Collections.Generic;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.ViewModels
{
    public class PlaylistFolderViewModel
    {
        /// <summary>
        /// All three members start as new empty objects, so a fresh instance has no null members
        /// until a caller assigns one.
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
