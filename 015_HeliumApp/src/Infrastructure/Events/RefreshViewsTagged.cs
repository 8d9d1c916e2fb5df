/*
 * Events for tagged or renamed files, album collection changes, artist or album name changes, and
 * track removal or selection; FilesTaggedEvent lists affected album ids, and most others carry one
 * id.
 */
using System.Collections.Generic;

namespace Helium.App.Infrastructure.Events
{
    public class FilesTaggedEvent : BaseEvent
    {
        public List<int> AffectedAlbums { get; set; }
    }

    public class AlbumCollectionChangedEvent : BaseEvent
    {
        public int AlbumId { get; set; }
    }

    public class AlbumCollectionChangedUpdatedIdOnlyEvent : BaseEvent
    {
        public int AlbumId { get; set; }
    }

    /// <summary>
    /// Despite its plural name, this carries a single AlbumId, like the two events above.
    /// </summary>
    public class AlbumCollectionsChangedEvent : BaseEvent
    {
        public int AlbumId { get; set; }
    }

    public class FilesRenamedEvent : BaseEvent
    {
    }

    public class ArtistNameChangedEvent : BaseEvent
    {
        public int ArtistId { get; set; }
    }

    public class AlbumNameChangedEvent : BaseEvent
    {
        public int AlbumId { get; set; }
    }

    public class TracksRemovedEvent : BaseEvent
    {
    }

    public class TrackSelectedEvent : BaseEvent
    {
        public int DetailId { get; set; }
    }
}
