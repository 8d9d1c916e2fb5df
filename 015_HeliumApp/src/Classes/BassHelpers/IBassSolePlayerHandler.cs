/*
 * Declares a handler with a state, stream flag and timer, a position and file or URL playback
 * controls whose signatures mirror IBassPlayer's Sole members; OnPlaybackEnded is a settable
 * callback that assignment replaces, and the timer has separate increment and reset calls.
 */
namespace Helium.App.Classes.BassHelpers;

public interface IBassSolePlayerHandler
{
    BassPlayerStates State { get; }

    bool IsPlayingStream { get; }

    double StreamerTimer { get; }

    double PositionAsDouble { get; }

    StreamInfo StreamInfo { get; }

    Action? OnPlaybackEnded { get; set; }

    void PlayFile(string filename, double offset, double newRate = 0);

    void PlayUrl(string url, string channelTitle);

    void Pause(bool notifyStateChange = false);

    void Stop();

    void Forward();

    void Rewind();

    void SetPosition(double pos);

    void ResumeFromPosition(double pos);

    void UpdateStreamInfo();

    void IncrementStreamTimer(double amount);

    void ResetStreamTimer();
}
