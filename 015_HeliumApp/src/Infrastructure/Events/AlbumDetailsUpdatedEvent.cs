namespace Helium.App.Infrastructure.Events
{
    /// <summary>
    /// Fired when album details are loaded and groups should update their width
    /// This ensures groups receive correct coverImageSize after details are loaded
    /// </summary>
    public class AlbumDetailsUpdatedEvent : BaseEvent
    {
    }

    /// <summary>
    /// Fired when the PlayQueue view is docked (e.g. hosted in the Play tab).
    /// Allows computer-side features (RMS bar, tempo) to auto-disable while iOS is using the player.
    /// </summary>
    public class PlayQueueDockedEvent : BaseEvent { }
}
