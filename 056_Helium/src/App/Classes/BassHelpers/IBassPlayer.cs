/*
 * Declares the contract for the app's audio player: setup and teardown, track playback and
 * transport controls, position and length queries, a parallel set of "Sole" operations, URL
 * streaming and network casting. The player reports to its host through settable delegate
 * properties rather than events, so the host assigns these callbacks and the implementation
 * invokes them. Only the member signatures are fixed here.
 */
using System;
using System.IO.Pipelines;
using System.Threading.Tasks;
using Helium.Abstractions.Models.Api.Hub.Models;
using Helium.App.Models.Types;
using NeonScripting.Models;

namespace Helium.App.Classes.BassHelpers;

public interface IBassPlayer
{
    void InitBass(IntPtr windowHandle);
    void FreeBass();
    
    /// <summary>
    /// Both flags are optional and default to false.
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
    
    HeliumTrack CurrentTrack { get; }
    int CurrentTrackId { get; }
    int CurrentAlbumId { get; }
    
    string PlayingFilename { get; }
    
    NeonScriptTrack ActiveTrackAsScriptTrack { get; } 
    
    PlayerInfo PlayerState { get; }
    
    bool TrackSwitchInProgress { get; set; }
    bool ShowElapsedTime { get; set; }
    

    /// <summary>
    /// Each callback is a plain delegate property, so it holds whatever was assigned last;
    /// assigning a new handler replaces the old one instead of adding to it.
    /// </summary>
    Action SubtrackEndedAction { get; set; }
    Action StateChangedAction { get; set; }
    Action SongEndedAction { get; set; }
    
    /// <summary>
    /// The host supplies the next track on demand through this function. SongChangedAction takes a
    /// track and two flags, the same shape as PlayTrack's parameters.
    /// </summary>
    Func<HeliumTrack> GetNextTrackFunc { get; set; }
    Action<HeliumTrack, bool, bool> SongChangedAction { get; set; }
    
    long GetPositionInBytes(double pos);
    void SetPositionAsDouble(double pos);
    string VisualPositionDouble(double mixerPos);
    void UpdateEq();
    string WindowTitle { get; }
    
    bool TrackChangeInProgress { get; }
    
    Action<bool, double> PerformDrawSpectogramCallback { get; set; }
    Action ClearSpectogramCallback { get; set; }
    
    double GetCalculatedMixerPosition { get; }
    
    void UpdatePlayerTicker();
    
    /// <summary>
    /// These Sole members mirror Stop, Pause, Rewind and Forward, plus position setters, as a
    /// separate set. PauseSole's execAction flag defaults to false.
    /// </summary>
    void StopSole();
    void PauseSole(bool execAction = false);
    void RewindSole();
    void ForwardSole();
    double MixerPositionAsDouble { get; }
    void SetPositionSole(double pos);
    void ResumeFromPositionSole(double pos);
    /// <summary>
    /// newRate defaults to 0.0 when omitted.
    /// </summary>
    void PlayFileByFilename(string filename, double offset, double newRate = 0.0d);
    
    BassPlayerStates BassPlayerStateSole { get; }

    #region Functions revolving around stream playing

        bool PlayingStream { get; }
        double StreamerTimer { get; }
        string StreamPlayerInfoLine1 { get; }
        string StreamPlayerInfoLine2 { get; }
        string StreamPlayerInfoLine3 { get; }
        void PlayUrl(string url, string channelTitle);
        void StartNetworkCast();
        void StopNetworkCast();

        bool IsNetworkCasting { get; }

        /// <summary>
        /// Consumers read cast audio bytes from this System.IO.Pipelines reader with ReadAsync and
        /// must call AdvanceTo after each read.
        /// </summary>
        PipeReader NetworkCastAudioReader { get; }

    #endregion

    void CheckIfStreamShouldBeStopped();
    Task<NowPlayingInfo> GetNowPlayingInfo();
    void PauseIfCurrentlyPlaying(string filename);
    void ResumeFileWithNewName();
    void UpdatePlayingTrack(HeliumTrack track);
    Action<double> PositionSeekedAction { get; set; }
}
