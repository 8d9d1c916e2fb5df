namespace Helium.Splitter.Classes
{
    using System;
    using System.IO.Pipelines;
    using System.Threading.Tasks;
    using Helium.Abstractions.Models.Api.Hub.Models;
    using Helium.App.Classes;
    using Helium.App.Classes.BassHelpers;
    using Helium.App.Models;
    using Helium.App.Models.Types;
    using NeonScripting.Models;
    using Un4seen.Bass;

    /// <summary>
    /// Minimal <see cref="IBassPlayer" /> for the Splitter: single-file preview playback only.
    /// No mixer, no EQ, no reverb, no smart-play, no URL streaming.
    /// </summary>
    public class SplitterPlayer : IBassPlayer
    {
        /// <summary>
        /// Zero means no stream; every transport method checks it before calling BASS.
        /// </summary>
        private int    _stream;
        private string _playingFilename = string.Empty;

        /// <summary>
        /// Cached duration set once after stream creation — avoids a native BASS call per timer tick.
        /// </summary>
        private double _cachedDurationSeconds;

        #region Lifecycle

        public void InitBass(nint windowHandle)
        {
            // Registration is done before BASS_Init.
            BassNet.Registration("registration@audio-tools.example", "BASS_REGISTRATION_KEY");
            // Makes the default output device follow the system default when it changes.
            Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_DEV_DEFAULT, 1);
            // Uses the configured DirectSound device when one was set, otherwise -1 for the system
            // default, at 44100 Hz.
            Bass.BASS_Init(
                HeliumGlobal.Instance.DirectSoundDeviceSet ? HeliumGlobal.Instance.DirectSoundDevice : -1,
                44100,
                BASSInit.BASS_DEVICE_LATENCY,
                windowHandle
            );
            // Buffer length is applied after initialisation, so it affects streams created later.
            Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_BUFFER, HeliumGlobal.Instance.DirectSoundBuffer);
            // Plugins add decoders for these formats to BASS_StreamCreateFile; a missing DLL is
            // simply not loaded.
            Bass.BASS_PluginLoad("bass_fx.dll");
            Bass.BASS_PluginLoad("bassflac.dll");
            Bass.BASS_PluginLoad("bass_aac.dll");
            Bass.BASS_PluginLoad("bass_mpc.dll");
            Bass.BASS_PluginLoad("basswv.dll");
            Bass.BASS_PluginLoad("bassape.dll");
            Bass.BASS_PluginLoad("bassopus.dll");
            Bass.BASS_PluginLoad("bassdsd.dll");
        }

        public void FreeBass()
        {
            // The stream is freed before BASS itself, since a handle is invalid once BASS is
            // freed.
            FreeStream();
            Bass.BASS_Free();
        }

        private void FreeStream()
        {
            if (_stream == 0)
            {
                return;
            }
            Bass.BASS_ChannelStop(_stream);
            Bass.BASS_StreamFree(_stream);
            // Resetting to zero lets the other methods treat the player as having no stream.
            _stream = 0;
        }

        /// <summary>
        /// Returns the duration of the stream in seconds, or 0 when the stream handle is 0 or
        /// when BASS cannot determine the length (e.g. a raw stream with unknown length).
        /// </summary>
        private static double GetFileDurationSeconds(int stream)
        {
            if (stream == 0)
            {
                return 0;
            }
            var lengthBytes = Bass.BASS_ChannelGetLength(stream);
            // An unknown length yields a non-positive value, which disables the end-of-file check
            // in CheckIfStreamShouldBeStopped.
            return Bass.BASS_ChannelBytes2Seconds(stream, lengthBytes);
        }

        #endregion

        #region Single-file playback

        /// <inheritdoc />
        public void PlayFileByFilename(string filename, double offset, double newRate = 0)
        {
            // Only one preview plays at a time: any previous stream is released first.
            FreeStream();
            // The filename is recorded even when creation fails, so PlayingFilename may name a
            // file that is not playing.
            _playingFilename = filename;
            // Samples are decoded as 32-bit float; zero means the file could not be opened.
            _stream = Bass.BASS_StreamCreateFile(filename, 0, 0, BASSFlag.BASS_SAMPLE_FLOAT);
            if (_stream == 0)
            {
                return;
            }
            // Duration is read once here; the length properties return this cached value.
            _cachedDurationSeconds = GetFileDurationSeconds(_stream);
            // Offsets of zero or less start from the beginning without seeking.
            if (offset > 0)
            {
                long p = Bass.BASS_ChannelSeconds2Bytes(_stream, offset);
                Bass.BASS_ChannelSetPosition(_stream, p);
            }
            Bass.BASS_ChannelPlay(_stream, false);
        }

        #endregion

        /// <summary>
        /// Checks whether playback has reached the end of the file and, if so, stops and resets
        /// the stream to position 0.  Call this from the UI timer.
        /// </summary>
        public void CheckIfStreamShouldBeStopped()
        {
            // Streams with unknown or zero duration are never stopped here.
            if (!IsPlaying || _cachedDurationSeconds <= 0)
            {
                return;
            }
            // Stop 5 ms before the reported end — BASS may deliver one final audible buffer after
            // the natural boundary, making the last millisecond of the clip non-representative.
            if (PositionAsDouble >= _cachedDurationSeconds - 0.005)
            {
                // Stops and rewinds to 0, so the next play starts from the start.
                StopSole();
            }
        }

        #region Transport

        public void StopSole()
        {
            if (_stream == 0)
            {
                return;
            }
            Bass.BASS_ChannelStop(_stream);
            // Rewinding after stopping makes Stop behave as stop-and-reset, not pause.
            Bass.BASS_ChannelSetPosition(_stream, 0L);
        }

        public void PauseSole(bool execAction = false)
        {
            if (_stream == 0)
            {
                return;
            }
            // Toggles: a paused stream resumes, any other state is paused.
            if (Bass.BASS_ChannelIsActive(_stream) == BASSActive.BASS_ACTIVE_PAUSED)
            {
                Bass.BASS_ChannelPlay(_stream, false);
            }
            else
            {
                Bass.BASS_ChannelPause(_stream);
            }
        }

        private void AdjustPosition(double deltaSeconds)
        {
            if (_stream == 0)
            {
                return;
            }
            // Clamped at 0 so rewinding near the start lands on the beginning, e.g. 3 s minus 5
            // gives 0; forward moves are not clamped to the length.
            var newSeconds = Math.Max(0, PositionAsDouble + deltaSeconds);
            SetPositionAsDouble(newSeconds);
        }

        public void RewindSole() => AdjustPosition(-5);

        public void ForwardSole() => AdjustPosition(5);

        public void SetPositionSole(double pos) => SetPositionAsDouble(pos);

        public void ResumeFromPositionSole(double pos)
        {
            SetPositionAsDouble(pos);
            // Positioning is skipped silently without a stream, and so is playback.
            if (_stream != 0)
            {
                Bass.BASS_ChannelPlay(_stream, false);
            }
        }

        public void SetPositionAsDouble(double pos)
        {
            if (_stream == 0)
            {
                return;
            }
            var pos64 = Bass.BASS_ChannelSeconds2Bytes(_stream, pos);
            Bass.BASS_ChannelSetPosition(_stream, pos64);
        }

        #endregion

        #region Status / state

        public BassPlayerStates BassPlayerStateSole
        {
            get
            {
                if (IsPlaying)
                {
                    return BassPlayerStates.Playing;
                }
                return IsPaused ? BassPlayerStates.Paused : BassPlayerStates.Stopped;
            }
        }

        /// <summary>
        /// Converts the byte position to seconds; 0 without a stream.
        /// </summary>
        public double PositionAsDouble => _stream == 0 ? 0 : Bass.BASS_ChannelBytes2Seconds(_stream, Bass.BASS_ChannelGetPosition(_stream));

        // No mixer — the current stream IS the track, so both return PositionAsDouble.
        public double MixerPositionAsDouble => PositionAsDouble;
        public double MixerPositionSoleAsDouble => PositionAsDouble;

        public double SongLengthDouble => _cachedDurationSeconds;

        /// <summary>
        /// Truncates to whole seconds, e.g. 183.9 s gives 183.
        /// </summary>
        public long SongLength => (long)_cachedDurationSeconds;

        public double TotalLength => _cachedDurationSeconds;

        /// <summary>
        /// Fraction of the track played, from 0 to 1; e.g. 30 s of 120 s gives 0.25. Zero duration
        /// gives 0 instead of dividing by zero.
        /// </summary>
        public double GetCalculatedMixerPosition => _cachedDurationSeconds > 0 ? PositionAsDouble / _cachedDurationSeconds : 0;

        #endregion

        #region Public BASS API surface

        public double Position
        {
            get => PositionAsDouble;
            set => SetPositionAsDouble(value);
        }

        /// <summary>
        /// Having no stream counts as stopped, so IsStopped and IsPlaying are never both true.
        /// </summary>
        public bool IsStopped => _stream == 0 || Bass.BASS_ChannelIsActive(_stream) == BASSActive.BASS_ACTIVE_STOPPED;

        public bool IsPlaying => _stream != 0 && Bass.BASS_ChannelIsActive(_stream) == BASSActive.BASS_ACTIVE_PLAYING;

        public bool IsPaused => _stream != 0 && Bass.BASS_ChannelIsActive(_stream) == BASSActive.BASS_ACTIVE_PAUSED;


        // No streaming in the Splitter.
        public bool PlayingStream => false;
        public double StreamerTimer => 0;
        public string StreamPlayerInfoLine1 => string.Empty;
        public string StreamPlayerInfoLine2 => string.Empty;
        public string StreamPlayerInfoLine3 => string.Empty;

        public string PlayingFilename => _playingFilename;

        public long GetPositionInBytes(double pos) => _stream == 0 ? 0 : Bass.BASS_ChannelSeconds2Bytes(_stream, pos);

        #endregion

        #region IImBassPlayer button commands

        public void Pause() => PauseSole();
        public void Stop() => StopSole();
        public void Rewind() => RewindSole();
        public void Forward() => ForwardSole();

        // No mixer — pitch adjustment is a no-op.
        public void ApplyPitch(int value) { /* not used */ }

        /// <summary>
        /// Stored only; never applied to the BASS channel.
        /// </summary>
        public int Volume { get; set; }

        #endregion

        #region IBassPlayer member implementations

        public bool TrackSwitchInProgress { get; set; }

        public bool ShowElapsedTime { get; set; }

        /// <summary>
        /// No stream-switch animation the Splitter needs to wait on — always <see langword="false" />
        /// so <see cref="PlayFileByFilename" /> is never blocked by a pending switch.
        /// </summary>
        public bool TrackChangeInProgress => false;

        /// <summary>Not displayed in the waveform panel (no mixer position labels).</summary>
        public string VisualPositionDouble(double mixerPos) => string.Empty;

        /// <summary>No EQ in the Splitter — no-op.</summary>
        public void UpdateEq() { /* no EQ */ }

        /// <summary>No window title in the Splitter — always empty.</summary>
        public string WindowTitle => string.Empty;

        /// <summary>No periodic state maintenance needed in the Splitter — no-op.</summary>
        public void UpdatePlayerTicker() { /* nothing to do */ }

        /// <summary>No-op — playback is paused explicitly from the UI.</summary>
        public void PauseIfCurrentlyPlaying(string filename) { /* no-op — rely on explicit UI pause */ }

        /// <summary>No stream-switch animation — no-op.</summary>
        public void ResumeFileWithNewName() { /* nothing to do */ }

        /// <summary>No track label in the Splitter — no-op.</summary>
        public void UpdatePlayingTrack(HeliumTrack track) { /* nothing to do */ }

        /// <summary>No network reporting in the Splitter.</summary>
        public Task<NowPlayingInfo> GetNowPlayingInfo() => Task.FromResult<NowPlayingInfo>(null);

        /// <summary>No library, no current track.</summary>
        public HeliumTrack CurrentTrack => null;

        public int CurrentTrackId => -1;
        public int CurrentAlbumId => -1;
        public int ParentId => -1;
        public int SongStartOffset => 0;
        public int SongEndOffset => 0;
        public int ActiveMixerHandle => 0;
        public NeonScriptTrack ActiveTrackAsScriptTrack => null;
        /// <summary>
        /// State codes: 3 stopped, 2 paused, 1 otherwise. Stopped is tested first since a missing
        /// stream is neither paused nor playing.
        /// </summary>
        public PlayerInfo PlayerState => new PlayerInfo
        {
            Volume        = Volume,
            Position      = Position,
            ActiveSubtrack = -1,
            State         = IsStopped ? 3 : IsPaused ? 2 : 1,
        };

        /// <summary>No album/track playback — always throws.</summary>
        public void PlayTrack(HeliumTrack track, bool forceChangeFile = false, bool viaNextPrev = false) => throw new System.NotSupportedException("SplitterPlayer only supports single-file preview playback (see PlayFileByFilename).");

        /// <summary>No smart-play — always throws.</summary>
        public void ChangeSmartPlayState(string filename) => throw new System.NotSupportedException("SplitterPlayer does not support smart-play.");

        /// <summary>No URL streaming — always throws.</summary>
        public void PlayUrl(string url, string channelTitle) => throw new System.NotSupportedException("SplitterPlayer does not support URL streaming.");

        /// <summary>No networkcast — no-op.</summary>
        public void StartNetworkCast() { /* not used in Splitter */ }

        /// <summary>No networkcast — no-op.</summary>
        public void StopNetworkCast() { /* not used in Splitter */ }

        /// <summary>Always <see langword="false" /> — no networkcast leg.</summary>
        public bool IsNetworkCasting => false;

        /// <summary>No networkcast reader — always <see langword="null" />.</summary>
        public PipeReader NetworkCastAudioReader => null;

        // Action/delegate properties — never invoked since the Splitter has no mixer or playlist logic.
        public System.Action SubtrackEndedAction { get; set; }
        public System.Action StateChangedAction { get; set; }
        public System.Action SongEndedAction { get; set; }
        public System.Func<HeliumTrack> GetNextTrackFunc { get; set; }
        public System.Action<HeliumTrack, bool, bool> SongChangedAction { get; set; }
        public System.Action<bool, double> PerformDrawSpectogramCallback { get; set; }
        public System.Action ClearSpectogramCallback { get; set; }
        public System.Action<double> PositionSeekedAction { get; set; }
        public System.Action<bool> PlayStateChangedAction { get; set; }
        #endregion
    }
}
