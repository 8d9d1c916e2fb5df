/*
 * Remembers where playback stood when the currently playing file has to be released, so it can be
 * resumed later. SuspendIfPlaying records the track id, the position and whether playback was
 * paused. It does this only when the given file is the one playing and playback is not stopped,
 * and then runs the caller's stop action. GetSuspendedState returns a snapshot of that record.
 * ClearSuspendedState resets it once the caller has used it.
 */
namespace Helium.App.Classes;

public class SuspendedPlaybackState
{
    public int TrackId { get; init; }
    public double Position { get; init; }
    public bool WasPaused { get; init; }
}

public class BassPlaybackSuspendHandler : IBassPlaybackSuspendHandler
{
    private bool _isSuspended;
    private double _suspendedPosition;
    private int _suspendedTrackId;
    private bool _suspendedWasPaused;
    
    public bool IsSuspended => _isSuspended;
    
    public bool SuspendIfPlaying(string filename, string playingFilename, bool isStopped, bool isPaused, 
        double currentPosition, int currentTrackId, Action stopAction)
    {
        if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(playingFilename))
        {
            return false;
        }

        // File names are compared case-insensitively, so C:\A.mp3 and c:\a.MP3 count as the same
        // file.
        if (!filename.Equals(playingFilename, StringComparison.InvariantCultureIgnoreCase))
        {
            return false;
        }

        if (isStopped)
        {
            return false;
        }

        // State is captured before stopAction runs, so it holds the values the caller passed in
        // from before the stop.
        _isSuspended = true;
        _suspendedPosition = currentPosition;
        _suspendedTrackId = currentTrackId;
        _suspendedWasPaused = isPaused;

        stopAction?.Invoke();

        return true;
    }
    
    public SuspendedPlaybackState GetSuspendedState()
    {
        if (!_isSuspended)
        {
            // A null result means nothing is suspended. Callers must check for it before reading
            // the state.
            return null;
        }

        return new SuspendedPlaybackState
        {
            TrackId = _suspendedTrackId,
            Position = _suspendedPosition,
            WasPaused = _suspendedWasPaused
        };
    }
    
    public void ClearSuspendedState()
    {
        _isSuspended = false;
        _suspendedPosition = 0;
        _suspendedTrackId = 0;
        _suspendedWasPaused = false;
    }
}
