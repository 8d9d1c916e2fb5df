/*
 * Event types for album, artist, label, genre, track rating and release type selections, favourite
 * toggles, and view or player notifications; those needing context carry an id, a path, a genre
 * name or a release type, and the rest carry nothing.
 */
using Helium.App.Models.Types;

namespace Helium.App.Infrastructure.Events
{
    public class AlbumSelectedEvent : BaseEvent
    {
        public int AlbumId { get; set; }
    }

    public class ArtistSelectedEvent : BaseEvent
    {
        public int ArtistId { get; set; }
    }

    public class LabelSelectedEvent : BaseEvent
    {
        public int LabelId { get; set; }
    }

    public class AlbumFavouriteChangedEvent : BaseEvent
    {
        public int AlbumId { get; set; }
        public bool IsFavourite { get; set; }
    }

    /// <summary>
    /// Same fields as AlbumFavouriteChangedEvent, but a distinct type, so it is published and
    /// subscribed to separately.
    /// </summary>
    public class AlbumFavouriteChangedSoftEvent : BaseEvent
    {
        public int AlbumId { get; set; }
        public bool IsFavourite { get; set; }
    }

    public class ToggleFullscreenEvent : BaseEvent
    {
    }

    public class AdvancedFilterToggledEvent : BaseEvent
    {
    }

    public class ContentFilterToggledEvent : BaseEvent
    {
    }

    public class PlayerStateChangedEvent : BaseEvent
    {
    }

    public class RefreshGenreViewEvent : BaseEvent
    {
    }

    public class TracksMovedEvent : BaseEvent
    {
    }

    public class SetFocusToListviewEvent : BaseEvent
    {
    }

    public class UpdateJoinerTotalLengthEvent : BaseEvent
    {
    }

    /// <summary>
    /// A plain string; nothing here checks that the path exists.
    /// </summary>
    public class OpenMusicExplorerPathEvent : BaseEvent
    {
        public string Path { get; set; }
    }

    public class ReleaseTypeSelectedEvent : BaseEvent
    {
        /// <summary>
        /// The release type is referenced by its full namespace, since it is not imported at the
        /// top of this file.
        /// </summary>
        public ZalreLia.Abstractions.Types.ReleaseTypes ReleaseType { get; set; }
    }

    public class ClearStatusEvent : BaseEvent
    {
    }

    /// <summary>
    /// The rating travels with the detail id it applies to; no range is enforced on it here.
    /// </summary>
    public class RatingChangedEvent : BaseEvent
    {
        public int DetailId { get; set; }
        public int Rating { get; set; }
    }

    public class GenreSelectedEvent : BaseEvent
    {
        public string Genre { get; set; }
    }

    public class ViewChangedEvent : BaseEvent
    {
    }

    public class BackgroundOptionsUpdatedEvent : BaseEvent
    {
    }
}
