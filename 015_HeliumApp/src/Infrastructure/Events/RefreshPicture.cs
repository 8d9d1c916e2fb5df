/*
 * Album and artist picture events; all but ArtistPictureChangedEvent carry the id of the album or
 * artist whose picture changed, was cleared or was pasted.
 */
namespace Helium.App.Infrastructure.Events
{
    public class ArtistPictureChangedEvent : BaseEvent
    {
    }

    public class AlbumPictureChangedEvent : BaseEvent
    {
        public int AlbumId { get; set; }
    }

    public class AlbumPictureClearedEvent : BaseEvent
    {
        public int AlbumId { get; set; }
    }

    public class AlbumImagePastedEvent : BaseEvent
    {
        public int AlbumId { get; set; }
    }

    public class ArtistImagePastedEvent : BaseEvent
    {
        public int ArtistId { get; set; }
    }
}
