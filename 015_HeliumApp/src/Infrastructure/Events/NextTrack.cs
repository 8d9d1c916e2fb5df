
namespace Helium.App.Infrastructure.Events
{
    /// <summary>
    /// These signals carry no data; handlers query the current player state themselves.
    /// </summary>
    public class ScrollToActivePlayQueueTrackEvent : BaseEvent
    {
    }

    public class RefreshPlayqueueEvent : BaseEvent
    {
    }

    public class PlayerEvents : BaseEvent
    {
    }

    public class PlayPauseMainPlayerEvent : BaseEvent
    {
    }

    /// <summary>
    /// stops music playing, custom handling, in this case flazbackground
    /// </summary>
    public class StopMusicEvent : BaseEvent
    {
    }

    /// <summary>
    /// stop music not caring about flaz background so it will reset the background
    /// </summary>
    public class StopMusicSoleEvent : BaseEvent
    {
    }

    /// <summary>
    /// No track is carried; subscribers read the current track from the player.
    /// </summary>
    public class SongChangedEvent : BaseEvent
    {
    }

    public class RefreshPictureFromPlayerEvent : BaseEvent
    {
    }

    /// <summary>
    /// Requests a waveform calculation for the current track, with no parameters.
    /// </summary>
    public class CalculateWaveformEvent : BaseEvent
    {
    }
}
