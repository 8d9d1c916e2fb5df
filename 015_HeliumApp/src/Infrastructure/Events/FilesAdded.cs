/*
 * Playlist and playlist-folder event types; most carry no data, while the playlist deletion,
 * rename and change events carry the playlist id, and the folder rename carries the folder id,
 * with renames also carrying the new name.
 */
using Helium.App.Models.Types;

namespace Helium.App.Infrastructure.Events
{
    public class PlaylistShuffledEvent : BaseEvent
    {
    }

    public class PlaylistDeletedEvent : BaseEvent
    {
        public int PlaylistId { get; set; }
    }

    public class ItemsAddedToPlaylistEvent : BaseEvent
    {
    }

    public class PlaylistCreatedEvent : BaseEvent
    {
    }

    public class SmartPlaylistCreatedEvent : BaseEvent
    {
    }

    public class PlaylistFolderCreatedEvent : BaseEvent
    {
    }

    public class PlaylistCreatedFromMeEvent : BaseEvent
    {
    }

    public class PlaylistRenamedEvent : BaseEvent
    {
        public int PlaylistId { get; set; }
        public string Name { get; set; }
    }

    public class PlaylistFolderRenamedEvent : BaseEvent
    {
        public int PlaylistFolderId { get; set; }
        public string Name { get; set; }
    }

    public class PlaylistFolderDeletedEvent : BaseEvent
    {
    }

    public class FilesAddedToDefaultPlaylistEvent : BaseEvent
    {
    }

    public class PlaylistChangedEvent : BaseEvent
    {
        public int PlaylistId { get; set; }
        /// <summary>
        /// A boolean flag sent with the playlist id, with no further meaning defined by this type.
        /// </summary>
        public bool Value { get; set; }
    }
}
