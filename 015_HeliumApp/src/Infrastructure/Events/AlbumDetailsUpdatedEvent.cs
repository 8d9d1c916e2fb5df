namespace Helium.App.Infrastructure.Events
{
    /// <summary>
    /// Fired when the album details options (the info fields beside each album) are saved, so the
    /// album info panels build their rows again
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
