/*
 * Event types with no data, one for each view's context menu; a subscriber learns only which
 * view's menu changed, not what changed in it.
 */
namespace Helium.App.Infrastructure.Events
{
    public class TracklistContextMenuChangedEvent : BaseEvent
    {
    }

    public class PlayQueueContextMenuChangedEvent : BaseEvent
    {
    }
    public class AlbumViewContextMenuChangedEvent : BaseEvent
    {
    }
    public class AlbumDetailsViewContextMenuChangedEvent : BaseEvent
    {
    }
    public class AlbumDetailsTrackListViewContextMenuChangedEvent : BaseEvent
    {
    }
    public class MyComputerContextMenuChangedEvent : BaseEvent
    {
    }
}
