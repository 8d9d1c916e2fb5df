/*
 * Declares the player contract: start-up and release around a native window handle, play, pause,
 * stop and seek controls, position and length queries in several forms, state flags, a parallel
 * group of members suffixed Sole, stream and network-cast members, and settable delegate
 * properties through which an implementation reports back to its callers. Positions are passed as
 * doubles, and GetPositionInBytes maps one such double to a long offset.
 */
using System.IO.Pipelines;
using Helium.Abstractions.Models.Api.Hub.Models;
using Helium.App.Models.Types;
using NeonScripting.Models;

namespace Helium.App.Classes.BassHelpers;

public interface IBassPlayer
{
    void InitBass(nint windowHandle);

    void FreeBass();

    int SongEndOffset { get; }

    int ParentId { get; }

    int SongStartOffset { get; }

    double SongLengthDouble { get; }

    long SongLength { get; }

    double TotalLength { get; }

    double PositionAsDouble { get; }

    double Position { get; set; }

    int ActiveMixerHandle { get; }

    double MixerPositionSoleAsDouble { get; }

    long GetPositionInBytes(double pos);

    void SetPositionAsDouble(double pos);

    /// <summary>
    /// Both flags are optional and default to false, so PlayTrack(track) passes neither;
    /// SongChangedAction below has the same track, bool, bool shape.
    /// </summary>
    void PlayTrack(HeliumTrack track, bool forceChangeFile = false, bool viaNextPrev = false);

    void Pause();

    void Stop();

    void Rewind();

    void Forward();

    void ChangeSmartPlayState(string filename);

    void ApplyPitch(int value);

    int Volume { get; set; }

    bool IsStopped { get; }

    bool IsPlaying { get; }

    bool IsPaused { get; }

    HeliumTrack? CurrentTrack { get; }

    int CurrentTrackId { get; }

    int CurrentAlbumId { get; }

    string PlayingFilename { get; }

    NeonScriptTrack? ActiveTrackAsScriptTrack { get; }

    PlayerInfo PlayerState { get; }

    bool TrackSwitchInProgress { get; set; }

    bool ShowElapsedTime { get; set; }

    bool PlayingStream { get; }

    double StreamerTimer { get; }

    public string StreamPlayerInfoLine1 { get; }

    public string StreamPlayerInfoLine2 { get; }

    public string StreamPlayerInfoLine3 { get; }

    string VisualPositionDouble(double mixerPos);

    void UpdateEq();

    string WindowTitle { get; }

    bool TrackChangeInProgress { get; }

    double GetCalculatedMixerPosition { get; }

    void UpdatePlayerTicker();

    double MixerPositionAsDouble { get; }

    void CheckIfStreamShouldBeStopped();

    Task<NowPlayingInfo> GetNowPlayingInfo();

    void PauseIfCurrentlyPlaying(string filename);

    void ResumeFileWithNewName();

    void UpdatePlayingTrack(HeliumTrack track);

    /// <summary>
    /// Each callback here is a settable nullable delegate property, not an event, so assigning one
    /// replaces any earlier handler instead of adding to it, and an implementation must null-check
    /// before invoking.
    /// </summary>
    Action? SubtrackEndedAction { get; set; }

    Action? StateChangedAction { get; set; }

    Action? SongEndedAction { get; set; }

    Func<HeliumTrack>? GetNextTrackFunc { get; set; }

    Action<HeliumTrack, bool, bool>? SongChangedAction { get; set; }

    Action<bool, double>? PerformDrawSpectogramCallback { get; set; }

    Action? ClearSpectogramCallback { get; set; }

    /// <summary>
    /// The members suffixed Sole form a separate control set with their own state in
    /// BassPlayerStateSole; PauseSole's execAction flag defaults to false.
    /// </summary>
    void StopSole();

    void PauseSole(bool execAction = false);

    void RewindSole();

    void ForwardSole();

    void SetPositionSole(double pos);

    void ResumeFromPositionSole(double pos);

    void PlayFileByFilename(string filename, double offset, double newRate = 0);

    BassPlayerStates BassPlayerStateSole { get; }

    public void PlayUrl(string url, string channelTitle);

    public void StartNetworkCast();

    public void StopNetworkCast();

    bool IsNetworkCasting { get; }

    /// <summary>
    /// A System.IO.Pipelines reader, read with ReadAsync and released with AdvanceTo; it is
    /// declared nullable, so callers must check it before reading.
    /// </summary>
    PipeReader? NetworkCastAudioReader { get; }

    Action<double>? PositionSeekedAction { get; set; }

    Action<bool>? PlayStateChangedAction { get; set; }
}
