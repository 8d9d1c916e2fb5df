/*
 * Plays library tracks through two decoder streams plugged into one mixer, and hands single files
 * and radio URLs to a separate sole player, which is stopped whenever library playback starts.
 * PlayTrack picks one of three paths: seek inside the playing file for another subtrack, crossfade
 * onto the inactive stream, or tear everything down and load the active stream afresh with an end
 * sync on the mixer. The end sync and the crossfade-end callback can arrive off the UI thread and
 * are run on the dispatcher through RunOnUi, where they call back into PlayTrack or Stop.
 * UpdatePlayerTicker, called once a second, finishes crossfades, reports plays, follows subtrack
 * boundaries by position and preloads the next track near the end. InitBass must run before any
 * playback and FreeBass last. _state, CurrentTrack, TrackSwitchInProgress and _endSyncHandle are
 * the shared state these paths read and reset.
 */
using System.IO.Pipelines;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models.Api.Hub.Models;
using Helium.App.Dal.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Models;
using NeonScripting.Models;
using Un4seen.Bass;

namespace Helium.App.Classes.BassHelpers;

/// <summary>
/// The desktop player (IBassPlayer). Library tracks play through two decoder streams (the stream manager) plugged
/// into one mixer, with crossfade, the 10-band EQ, smart-play, suspend and the play ticker that hands a play to
/// history and scrobbling; single files ("Sole" members) and internet radio play through the sole player.
/// </summary>
public class BassAudioPlayer : IBassPlayer, Helium.App.Models.Interfaces.ICurrentlyPlayingFile
{
	/// <summary>
	/// Holds the active and inactive decoder streams; SwitchStreams swaps which one is active, so
	/// ActiveStream must be read again after a crossfade has been set up.
	/// </summary>
	private readonly IBassStreamManager _streams;
	private readonly IBassMixerHandler _mixer;
	private readonly IBassCrossfadeHandler _crossfade;
	private readonly IBassEqualizerHandler _equalizer;
	private readonly IBassSolePlayerHandler _sole;
	private readonly IBassSmartPlayHandler _smartPlay;
	private readonly IBassPlaybackSuspendHandler _suspend;
	private readonly IBassPlayTickerHandler _ticker;
	private readonly IBassSubtrackHandler _subtracks;
	private readonly IBassNetworkEncodeHandler _networkEncode;
	private readonly IHeliumAlbumCache _albumCache;

	/// <summary>
	/// Kept in a field so the delegate handed to native BASS as a sync callback stays alive as long
	/// as the player does.
	/// </summary>
	private readonly SYNCPROC _endSync;
	/// <summary>
	/// Handle of the end sync on the active stream; 0 means none is set, and RemoveEndSync always
	/// returns it to 0.
	/// </summary>
	private int _endSyncHandle;
	/// <summary>
	/// Describes the library player only; the sole player keeps its own state, read through
	/// BassPlayerStateSole.
	/// </summary>
	private BassPlayerStates _state = BassPlayerStates.Stopped;
	/// <summary>
	/// On a 0 to 255 scale; 100 is used until a saved volume exists.
	/// </summary>
	private int _volume = 100;

	/// <summary>
	/// Resolved through the service locator on every use.
	/// </summary>
	private static IImLog Log => ServiceLocator.Instance.Log;

	/// <summary>
	/// Wires the crossfade end to OnCrossfadeEnded and the sole player's end to StateChangedAction,
	/// so both kinds of playback report through the same callbacks.
	/// </summary>
	public BassAudioPlayer(IBassStreamManager streams, IBassMixerHandler mixer, IBassCrossfadeHandler crossfade,
		IBassEqualizerHandler equalizer, IBassSolePlayerHandler sole, IBassSmartPlayHandler smartPlay,
		IBassPlaybackSuspendHandler suspend, IBassPlayTickerHandler ticker, IBassSubtrackHandler subtracks,
		IBassNetworkEncodeHandler networkEncode, IHeliumAlbumCache albumCache)
	{
		_streams = streams;
		_mixer = mixer;
		_crossfade = crossfade;
		_equalizer = equalizer;
		_sole = sole;
		_smartPlay = smartPlay;
		_suspend = suspend;
		_ticker = ticker;
		_subtracks = subtracks;
		_networkEncode = networkEncode;
		_albumCache = albumCache;

		_endSync = OnEndSync;
		_crossfade.OnCrossfadeEndSync = OnCrossfadeEnded;
		_sole.OnPlaybackEnded = () => StateChangedAction?.Invoke();
	}

	#region Init

	/// <summary>
	/// Order matters: the device is initialised before the buffer config, plugins, equaliser and
	/// global volume are set.
	/// </summary>
	public void InitBass(nint windowHandle)
	{
		BassNet.Registration("registration@audio-tools.example", "BASS_REGISTRATION_KEY");
		Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_DEV_DEFAULT, 1);
		// Uses the chosen DirectSound device when one is set, else -1 for the default device, at
		// 44100 Hz; a failed init is only logged and the rest of the setup still runs.
		if (!Bass.BASS_Init(HeliumGlobal.Instance.DirectSoundDeviceSet ? HeliumGlobal.Instance.DirectSoundDevice : -1, 44100,
				BASSInit.BASS_DEVICE_LATENCY, windowHandle))
			Log.Warning($"BASS_Init: {Bass.BASS_ErrorGetCode()}");

		Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_BUFFER, HeliumGlobal.Instance.DirectSoundBuffer);
		// Each plugin that fails to load is logged at debug level and skipped.
		foreach (string plugin in new[] { "bass_fx.dll", "bassflac.dll", "bass_aac.dll", "bass_mpc.dll", "basswv.dll", "bassape.dll", "bassopus.dll", "bassdsd.dll" })
		{
			if (Bass.BASS_PluginLoad(plugin) == 0)
				Log.Debug($"BASS_PluginLoad {plugin}: {Bass.BASS_ErrorGetCode()}");
		}

		_equalizer.Initialize();
		_equalizer.LoadSettings();

		if (HeliumGlobal.Instance.VolumeHasBeenSet)
			_volume = HeliumGlobal.Instance.LastVolume;
		// Maps the 0 to 255 volume onto BASS's 0 to 10000 global stream volume with integer
		// division, e.g. 128 gives 1280000 / 255 = 5019.
		Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_GVOL_STREAM, _volume * 10000 / 255);
	}

	/// <summary>
	/// Stop runs first so the end sync is removed and the streams are unplugged and freed before
	/// the mixer and BASS itself are released.
	/// </summary>
	public void FreeBass()
	{
		Stop();
		StopNetworkCast();
		_mixer.Release();
		Bass.BASS_Free();
	}

	#endregion

	#region State

	public HeliumTrack? CurrentTrack { get; private set; }

	/// <summary>
	/// 0 when nothing has been played yet; Stop does not clear CurrentTrack, so these keep naming
	/// the last track after a stop.
	/// </summary>
	public int CurrentTrackId => CurrentTrack?.DetailId ?? 0;

	public int CurrentAlbumId => CurrentTrack?.AlbumId ?? 0;

	public string PlayingFilename => CurrentTrack?.FullFilename ?? string.Empty;

	/// <summary>
	/// The pending job queue reads the playing file here; the player's current track decides it, so nothing is set from outside.
	/// </summary>
	string Helium.App.Models.Interfaces.ICurrentlyPlayingFile.NowPlayingFilename
	{
		// The getter follows CurrentTrack and the setter ignores any value.
		get => PlayingFilename;
		set { }
	}

	public NeonScriptTrack? ActiveTrackAsScriptTrack => CurrentTrack?.ToScriptTrack();

	public int ParentId => CurrentTrack?.ParentDetailId ?? 0;

	/// <summary>
	/// Only a subtrack (ParentDetailId above 0) has a start offset in its file, in seconds; e.g. a
	/// subtrack starting at 300 with the stream at 312.5 shows Position 12.5.
	/// </summary>
	public int SongStartOffset => CurrentTrack != null && CurrentTrack.ParentDetailId > 0 ? CurrentTrack.SongOffset : 0;

	/// <summary>
	/// The subtrack's end offset comes from its sync data in the subtrack handler; whole files give
	/// 0.
	/// </summary>
	public int SongEndOffset => CurrentTrack != null && CurrentTrack.ParentDetailId > 0
		? _subtracks.GetSyncDataForTrack(CurrentTrack).EndOffset
		: 0;

	public bool IsStopped => _state == BassPlayerStates.Stopped;

	public bool IsPlaying => _state == BassPlayerStates.Playing;

	public bool IsPaused => _state == BassPlayerStates.Paused;

	/// <summary>
	/// True from StartCrossfade until the crossfade completes; while it is set, PlayTrack queues
	/// the request instead of playing it.
	/// </summary>
	public bool TrackSwitchInProgress { get; set; }

	/// <summary>
	/// True only while the body of PlayTrack runs, and reset in its finally block.
	/// </summary>
	public bool TrackChangeInProgress { get; private set; }

	public bool ShowElapsedTime { get; set; } = true;

	public bool PlayingStream => _sole.IsPlayingStream;

	public double StreamerTimer => _sole.StreamerTimer;

	public string StreamPlayerInfoLine1 => _sole.StreamInfo.Line1 ?? string.Empty;

	public string StreamPlayerInfoLine2 => _sole.StreamInfo.Line2 ?? string.Empty;

	public string StreamPlayerInfoLine3 => _sole.StreamInfo.Line3 ?? string.Empty;

	public string WindowTitle => CurrentTrack == null ? "Helium" : $"{CurrentTrack.Artist} - {CurrentTrack.Title}";

	/// <summary>
	/// Builds a new snapshot on each read, with State as the numeric value of _state.
	/// </summary>
	public PlayerInfo PlayerState => new()
	{
		Position = Position,
		Volume = Volume,
		State = (int)_state,
		ActiveSubtrack = _subtracks.OldSubtrackNumber
	};

	public int ActiveMixerHandle => _mixer.MixerHandle;

	public int Volume
	{
		get => _volume;
		set
		{
			// Out-of-range values are clamped, e.g. 300 becomes 255, which maps to 10000; the
			// value is also stored as the last volume so InitBass restores it.
			_volume = Math.Clamp(value, 0, 255);
			HeliumGlobal.Instance.LastVolume = _volume;
			HeliumGlobal.Instance.VolumeHasBeenSet = true;
			Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_GVOL_STREAM, _volume * 10000 / 255);
		}
	}

	#endregion

	#region Length and position

	/// <summary>The played track's length in seconds: a subtrack's own length, else the file's.</summary>
	public double SongLengthDouble
	{
		// A subtrack takes its length from the track record, because its stream spans the whole
		// file; the record is also used when no stream is loaded.
		get
		{
			if (CurrentTrack == null)
				return 0;
			if (CurrentTrack.ParentDetailId > 0 || _streams.ActiveStream.Stream == 0)
				return CurrentTrack.Songlength;
			return _streams.ActiveStream.SongLength;
		}
	}

	public long SongLength => (long)SongLengthDouble;

	/// <summary>
	/// The whole file's length when a stream is loaded, so for a subtrack it is longer than
	/// SongLengthDouble.
	/// </summary>
	public double TotalLength => _streams.ActiveStream.Stream != 0 ? _streams.ActiveStream.SongLength : SongLengthDouble;

	/// <summary>Seconds into the played track (a subtrack's offset in its file taken off).</summary>
	public double PositionAsDouble => _streams.ActiveStream.PositionAsDouble - SongStartOffset;

	public double Position
	{
		// A stream position before the subtrack's start reads as 0 rather than negative.
		get => Math.Max(0, PositionAsDouble);
		set => SetPositionAsDouble(value);
	}

	/// <summary>
	/// Identical to PositionAsDouble; the mixer position is not read separately.
	/// </summary>
	public double MixerPositionAsDouble => PositionAsDouble;

	public double MixerPositionSoleAsDouble => _sole.PositionAsDouble;

	/// <summary>How far the track has played, 0 to 1, as the waveform and spectrogram draw it.</summary>
	public double GetCalculatedMixerPosition => SongLengthDouble > 0 ? Position / SongLengthDouble : 0;

	/// <summary>
	/// Adds the subtrack's start offset back before converting, e.g. pos 10 in a subtrack starting
	/// at 300 gives the byte offset of 310 seconds.
	/// </summary>
	public long GetPositionInBytes(double pos) => Bass.BASS_ChannelSeconds2Bytes(_streams.ActiveStream.Stream, pos + SongStartOffset);

	/// <summary>
	/// pos is in seconds from the track's start; nothing happens when no stream is loaded, and
	/// PositionSeekedAction receives the track-relative value.
	/// </summary>
	public void SetPositionAsDouble(double pos)
	{
		BassStream stream = _streams.ActiveStream;
		if (stream.Stream == 0)
			return;

		// The mixer buffers ahead: the source is moved and the mixer's buffer is dropped with it.
		Bass.BASS_ChannelSetPosition(stream.Stream, GetPositionInBytes(pos));
		_mixer.ResetPosition();
		PositionSeekedAction?.Invoke(pos);
	}

	public string VisualPositionDouble(double mixerPos)
	{
		// Remaining time is length minus position, e.g. length 245 and position 60 give 185
		// seconds, shown as "-3:05"; an hour or more switches to h:mm:ss.
		double seconds = ShowElapsedTime ? mixerPos : SongLengthDouble - mixerPos;
		TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, seconds));
		return (ShowElapsedTime ? "" : "-") + (time.TotalHours >= 1 ? time.ToString(@"h\:mm\:ss") : time.ToString(@"m\:ss"));
	}

	#endregion

	#region Playback

	/// <summary>
	/// A null track is ignored. forceChangeFile skips subtrack evaluation and crossfade so the file
	/// is always reloaded; viaNextPrev marks a next or previous change, which is the only kind that
	/// may crossfade.
	/// </summary>
	public void PlayTrack(HeliumTrack track, bool forceChangeFile = false, bool viaNextPrev = false)
	{
		if (track == null)
			return;

		if (TrackSwitchInProgress || _crossfade.IsCrossfading)
		{
			// A change asked for while streams are being switched is made when the switch is done.
			_subtracks.QueueSubtrackChange(track, true);
			return;
		}

		// Every early return below still runs the finally block, so the flag cannot stay set.
		TrackChangeInProgress = true;
		try
		{
			// Stops the sole player and drops any suspended-playback state, so a radio stream or
			// single file never plays over the library track.
			_sole.Stop();
			_suspend.ClearSuspendedState();

			bool isSubtrack = CurrentTrack != null && CurrentTrack.ParentDetailId > 0;
			SubtrackChangeResult change = forceChangeFile
				? SubtrackChangeResult.LoadNewFile
				: _subtracks.EvaluateSubtrackChange(track, CurrentTrack, isSubtrack, _streams.ActiveStream.Stream != 0, viaNextPrev);

			if (change == SubtrackChangeResult.SeekWithinFile)
			{
				// Another subtrack of the playing file: the stream seeks to its start and plays on.
				bool wasPaused = IsPaused;
				SetTrack(track, forceChangeFile, viaNextPrev);
				SetPositionAsDouble(0);
				if (wasPaused)
					_mixer.Play();
				return;
			}

			// Crossfade needs a next or previous change during playback with the setting on; when
			// StartCrossfade fails, the code falls through to a hard load.
			bool crossfade = viaNextPrev && IsPlaying && HeliumGlobal.Instance.UseCrossfade && !forceChangeFile;
			if (crossfade && StartCrossfade(track))
			{
				SetTrack(track, forceChangeFile, viaNextPrev);
				return;
			}

			// When loading fails the player stops and CurrentTrack keeps its previous value.
			if (!LoadAndPlay(track))
			{
				Stop();
				return;
			}

			SetTrack(track, forceChangeFile, viaNextPrev);
		}
		finally
		{
			TrackChangeInProgress = false;
		}
	}

	/// <summary>
	/// Removes the end sync before unplugging and freeing the streams, so no sync stays attached to
	/// a stream that is about to be freed; the crossfade and preload state are cleared as well.
	/// </summary>
	private bool LoadAndPlay(HeliumTrack track)
	{
		RemoveEndSync();
		_crossfade.Reset();
		_mixer.UnplugChannel(_streams.ActiveStream);
		_streams.FreeAllStreams();
		_streams.ResetPreloadState();

		// The equaliser's preamp is applied to the new stream as it loads.
		if (!_streams.ActiveStream.Load(track, (float)_equalizer.GetPreamp()))
		{
			Log.Warning($"Cannot play {track.FullFilename}: {Bass.BASS_ErrorGetCode()}");
			return false;
		}

		// Read before Initialize, because Initialize may create the mixer; a running network cast
		// is then attached to the new mixer handle.
		bool newMixer = _mixer.MixerHandle == 0;
		_mixer.Initialize();
		if (newMixer && _networkEncode.IsActive)
			_networkEncode.OnMixerRecreated(_mixer.MixerHandle);

		// The returned handle is kept so RemoveEndSync can take the sync off again.
		_endSyncHandle = _mixer.PlugChannel(_streams.ActiveStream, _endSync);
		_equalizer.Update(_mixer.MixerHandle);
		_mixer.Play(true);
		return true;
	}

	/// <summary>Fades the active stream out and the next one in on the mixer; false when no fade is possible.</summary>
	private bool StartCrossfade(HeliumTrack track)
	{
		// A stream already preloaded with the same DetailId is reused; otherwise the inactive
		// stream is freed and loaded with this track.
		BassStream inactive = _streams.InactiveStream;
		if (!(inactive.IsLoaded && inactive.Track?.DetailId == track.DetailId))
		{
			_streams.FreeInactiveStream();
			if (!inactive.Load(track, (float)_equalizer.GetPreamp()))
				return false;
			inactive.IsLoaded = true;
		}

		// Set before setup so requests that arrive meanwhile are queued, and cleared again if the
		// setup fails.
		TrackSwitchInProgress = true;
		// RemoveEndSync is passed in so the crossfade handler can take the old stream's end sync
		// off.
		if (!_crossfade.SetupCrossfade(_streams.ActiveStream, inactive, _mixer.MixerHandle, RemoveEndSync))
		{
			TrackSwitchInProgress = false;
			return false;
		}

		// After the switch the new track's stream is active and gets its own end sync.
		_streams.SwitchStreams();
		_endSyncHandle = _mixer.SetEndSync(_streams.ActiveStream, _endSync);
		return true;
	}

	/// <summary>
	/// Reached from the crossfade handler's callback or from the ticker; on the UI thread it
	/// finishes the fade on the old, now inactive stream, clears the switch flag, then plays any
	/// change queued during the fade.
	/// </summary>
	private void OnCrossfadeEnded()
	{
		RunOnUi(() =>
		{
			_crossfade.CompleteCrossfade(_streams.InactiveStream);
			_streams.ResetPreloadState();
			TrackSwitchInProgress = false;
			PlayQueuedChange();
		});
	}

	private void SetTrack(HeliumTrack track, bool forceChangeFile, bool viaNextPrev)
	{
		// Computed before CurrentTrack is replaced; smart-play is reset only when the file
		// changes, so moving between subtracks of one file keeps it.
		bool fileChanged = CurrentTrack == null || CurrentTrack.FullFilename != track.FullFilename;
		CurrentTrack = track;
		_state = BassPlayerStates.Playing;
		_subtracks.UpdateSubtrackNumber(track.CurrentTrack);
		if (fileChanged)
			_smartPlay.Reset();

		_ticker.Reset();
		_ticker.PrepareAndUpdateNowPlaying(track);
		// Started without waiting; its exceptions are caught and logged inside LoadSubtracksAsync.
		_ = LoadSubtracksAsync(track);

		// Listeners hear the song change first, then the state change, then false for "not
		// stopped".
		SongChangedAction?.Invoke(track, forceChangeFile, viaNextPrev);
		StateChangedAction?.Invoke();
		PlayStateChangedAction?.Invoke(false);
	}

	/// <summary>
	/// A track that is not a subtrack clears the subtrack list; a subtrack loads its siblings when
	/// they are needed.
	/// </summary>
	private async Task LoadSubtracksAsync(HeliumTrack track)
	{
		try
		{
			if (track.ParentDetailId <= 0)
				_subtracks.Reset();
			else
				await _subtracks.LoadSubtracksIfNeededAsync(track);
		}
		catch (Exception ex)
		{
			Log.Warning("LoadSubtracks: " + ex.Message);
		}
	}

	/// <summary>
	/// The queue is cleared before replaying so the request is not queued again, and it is forced
	/// as a new file, which skips crossfade.
	/// </summary>
	private void PlayQueuedChange()
	{
		if (!_subtracks.HasQueuedChange)
			return;

		HeliumTrack queued = _subtracks.QueuedTrack;
		_subtracks.ClearQueuedChange();
		PlayTrack(queued, true);
	}

	/// <summary>The mixer's end sync for the active stream (mixing thread): the track has played to its end.</summary>
	private void OnEndSync(int handle, int channel, int data, IntPtr user)
	{
		// Runs on the UI thread; the next track is played as a next change, so PlayTrack's
		// crossfade rules apply, and when there is no next track the player stops.
		RunOnUi(() =>
		{
			SongEndedAction?.Invoke();

			HeliumTrack next = GetNextTrackFunc?.Invoke();
			if (next != null)
				PlayTrack(next, false, true);
			else
				Stop();
		});
	}

	/// <summary>
	/// The handle is zeroed even when it was already 0, so a second call does nothing.
	/// </summary>
	private void RemoveEndSync()
	{
		if (_endSyncHandle != 0)
			_mixer.RemoveEndSync(_streams.ActiveStream, _endSyncHandle);
		_endSyncHandle = 0;
	}

	/// <summary>
	/// Toggles between Playing and Paused and does nothing when stopped; PlayStateChangedAction
	/// receives the new paused flag.
	/// </summary>
	public void Pause()
	{
		if (IsStopped)
			return;

		if (IsPlaying)
		{
			_mixer.Pause();
			_state = BassPlayerStates.Paused;
		}
		else
		{
			_mixer.Play();
			_state = BassPlayerStates.Playing;
		}

		StateChangedAction?.Invoke();
		PlayStateChangedAction?.Invoke(IsPaused);
	}

	/// <summary>
	/// The end sync is removed before the streams are freed and the switch flag is cleared, so a
	/// crossfade cut short cannot block later PlayTrack calls; CurrentTrack is kept, which
	/// ResumeFileWithNewName relies on.
	/// </summary>
	public void Stop()
	{
		CheckIfStreamShouldBeStopped();
		RemoveEndSync();
		_crossfade.Reset();
		TrackSwitchInProgress = false;
		_mixer.Stop();
		_mixer.UnplugChannel(_streams.ActiveStream);
		_streams.FreeAllStreams();
		_streams.ResetPreloadState();
		_ticker.Reset();
		_state = BassPlayerStates.Stopped;
		ClearSpectogramCallback?.Invoke();
		StateChangedAction?.Invoke();
		PlayStateChangedAction?.Invoke(true);
	}

	/// <summary>
	/// Jumps 10 seconds and clamps to the track's bounds, e.g. position 4 rewinds to 0.
	/// </summary>
	public void Rewind() => SetPositionAsDouble(Math.Max(0, Position - 10));

	public void Forward() => SetPositionAsDouble(Math.Min(SongLengthDouble, Position + 10));

	/// <summary>
	/// Another file is first loaded and force-played; the smart-play handler then cycles its state
	/// and gives the seek target from the whole-second length.
	/// </summary>
	public void ChangeSmartPlayState(string filename)
	{
		if (CurrentTrack == null || CurrentTrack.FullFilename != filename)
		{
			HeliumTrack track = _smartPlay.LoadTrackFromFile(filename);
			if (track == null)
				return;
			PlayTrack(track, true);
		}

		SetPositionAsDouble(_smartPlay.CycleStateAndGetPosition((int)SongLengthDouble));
	}

	public void ApplyPitch(int value)
	{
		// The pitch control gives percent: the stream is played at its own rate changed by that much (speed and
		// pitch together); the mixer resamples it.
		BassStream stream = _streams.ActiveStream;
		// Nothing happens when no stream is loaded or BASS returns no info.
		BASS_CHANNELINFO info = stream.Stream == 0 ? null : Bass.BASS_ChannelGetInfo(stream.Stream);
		if (info == null)
			return;

		// value is a percentage of the stream's rate, e.g. 44100 Hz at +5 becomes 44100 × 1.05 =
		// 46305 Hz.
		Bass.BASS_ChannelSetAttribute(stream.Stream, BASSAttribute.BASS_ATTRIB_FREQ, info.freq * (1 + value / 100f));
	}

	public void UpdateEq()
	{
		// Settings are reloaded first, then applied to the mixer or cleared from it according to
		// EqActive.
		_equalizer.LoadSettings();
		if (HeliumGlobal.Instance.EqActive)
			_equalizer.Update(_mixer.MixerHandle);
		else
			_equalizer.Clear(_mixer.MixerHandle);
	}

	/// <summary>Called every second by the main window's player timer.</summary>
	public void UpdatePlayerTicker()
	{
		// While a radio stream plays, only its timer advances, and not while paused; none of the
		// library logic below runs.
		if (_sole.IsPlayingStream)
		{
			if (_sole.State != BassPlayerStates.Paused)
				_sole.IncrementStreamTimer(1);
			return;
		}

		if (!IsPlaying || CurrentTrack == null)
			return;

		// A crossfade ends when the faded-out stream's envelope is silent (a manual change fades before its end).
		if (_crossfade.CheckCrossfadeComplete(_streams.InactiveStream))
			OnCrossfadeEnded();

		// Counts the second toward the play being reported to history and scrobbling.
		_ticker.Tick(CurrentTrack);

		// Subtracks of one file follow each other in the same stream: the change is seen from the position.
		if (CurrentTrack.ParentDetailId > 0 && _subtracks.Subtracks.Count > 0)
		{
			// Uses the raw stream position in file seconds, not the subtrack-relative Position,
			// because subtrack offsets are file offsets.
			int index = _subtracks.GetSubtrackIndexAtOffset((int)_streams.ActiveStream.PositionAsDouble);
			if (index >= 0 && _subtracks.Subtracks[index].DetailId != CurrentTrack.DetailId)
			{
				// Treated as a next change, so listeners and the ticker see a normal song change
				// with no reload.
				SetTrack(_subtracks.Subtracks[index], false, true);
				SubtrackEndedAction?.Invoke();
			}
		}

		// The next track is opened ahead, so a crossfade or a gapless change finds it ready.
		if (HeliumGlobal.Instance.UseCrossfade && GetNextTrackFunc != null &&
			SongLengthDouble - Position <= HeliumGlobal.Instance.StartCrossfadeWhenXSecondsRemains)
		{
			// Runs only with crossfade on, once the remaining time is within the set window, e.g.
			// length 240, position 232 and a 10 second window; a successful preload is played at
			// once unless a switch is already running.
			PreloadResult preload = _streams.TryPreloadNextTrack(GetNextTrackFunc, CurrentTrack.ParentDetailId > 0,
				CurrentTrack.ParentDetailId, (float)_equalizer.GetPreamp());
			if (preload?.Success == true && !TrackSwitchInProgress)
				PlayTrack(preload.LoadedTrack, false, true);
		}
	}

	/// <summary>
	/// Affects only the sole player; library playback is untouched.
	/// </summary>
	public void CheckIfStreamShouldBeStopped()
	{
		if (PlayingStream)
			_sole.Stop();
	}

	public Task<NowPlayingInfo> GetNowPlayingInfo()
	{
		// Null when nothing is playing or the album is not in the cache; the work is synchronous
		// and wrapped in a finished Task.
		HeliumAlbum album = CurrentTrack == null ? null : _albumCache.GetById(CurrentAlbumId);
		if (album == null)
			return Task.FromResult<NowPlayingInfo>(null);

		return Task.FromResult(BassGeneralHelpers.GetNowPlayingInfo(CurrentTrack, album, CurrentTrackId, CurrentAlbumId));
	}

	/// <summary>Frees the playing file when another job must write it (tags, rename): the position is kept.</summary>
	public void PauseIfCurrentlyPlaying(string filename)
	{
		// The suspend handler is given Stop and decides from the passed state whether the file is
		// the playing one and has to be released.
		_suspend.SuspendIfPlaying(filename, PlayingFilename, IsStopped, IsPaused, Position, CurrentTrackId, Stop);
	}

	public void ResumeFileWithNewName()
	{
		// Does nothing without a suspended state or a current track.
		SuspendedPlaybackState state = _suspend.GetSuspendedState();
		if (state == null || CurrentTrack == null)
			return;

		_suspend.ClearSuspendedState();
		// Replays CurrentTrack as a new file, then restores the saved position; Pause toggles the
		// Playing state that PlayTrack set, so a track that was paused ends paused again.
		PlayTrack(CurrentTrack, true);
		SetPositionAsDouble(state.Position);
		if (state.WasPaused)
			Pause();
	}

	public void UpdatePlayingTrack(HeliumTrack track)
	{
		// Only a record with the playing track's DetailId replaces CurrentTrack; nothing is
		// reloaded.
		if (track != null && track.DetailId == CurrentTrackId)
			CurrentTrack = track;
	}

	#endregion

	#region Sole player (single files and radio streams)

	public BassPlayerStates BassPlayerStateSole => _sole.State;

	/// <summary>
	/// Library playback is stopped first so the two players never sound together.
	/// </summary>
	public void PlayFileByFilename(string filename, double offset, double newRate = 0)
	{
		if (!IsStopped)
			Stop();
		_sole.PlayFile(filename, offset, newRate);
		StateChangedAction?.Invoke();
	}

	public void PlayUrl(string url, string channelTitle)
	{
		if (!IsStopped)
			Stop();
		_sole.PlayUrl(url, channelTitle);
		StateChangedAction?.Invoke();
	}

	public void StopSole() => _sole.Stop();

	/// <summary>
	/// StateChangedAction fires only when execAction is set.
	/// </summary>
	public void PauseSole(bool execAction = false)
	{
		_sole.Pause(execAction);
		if (execAction)
			StateChangedAction?.Invoke();
	}

	public void RewindSole() => _sole.Rewind();

	public void ForwardSole() => _sole.Forward();

	public void SetPositionSole(double pos) => _sole.SetPosition(pos);

	public void ResumeFromPositionSole(double pos) => _sole.ResumeFromPosition(pos);

	#endregion

	#region Network cast

	/// <summary>
	/// Initialize makes sure a mixer exists before the encoder attaches to it; LoadAndPlay hands a
	/// recreated mixer to a running cast.
	/// </summary>
	public void StartNetworkCast()
	{
		_mixer.Initialize();
		_networkEncode.Start(_mixer.MixerHandle);
	}

	public void StopNetworkCast() => _networkEncode.Stop();

	public bool IsNetworkCasting => _networkEncode.IsActive;

	public PipeReader? NetworkCastAudioReader => _networkEncode.OutputReader;

	#endregion

	#region Callbacks

	/// <summary>
	/// Every callback is optional and only invoked when set.
	/// </summary>
	public Action? SubtrackEndedAction { get; set; }

	public Action? StateChangedAction { get; set; }

	public Action? SongEndedAction { get; set; }

	/// <summary>
	/// Asked for the next track at a track's end and when preloading; null or a null result means
	/// playback stops at the end.
	/// </summary>
	public Func<HeliumTrack>? GetNextTrackFunc { get; set; }

	public Action<HeliumTrack, bool, bool>? SongChangedAction { get; set; }

	public Action<bool, double>? PerformDrawSpectogramCallback { get; set; }

	public Action? ClearSpectogramCallback { get; set; }

	public Action<double>? PositionSeekedAction { get; set; }

	public Action<bool>? PlayStateChangedAction { get; set; }

	#endregion

	private static void RunOnUi(Action action)
	{
		// Off the UI thread the action is queued with BeginInvoke and runs later; on the UI
		// thread, or with no Application, it runs at once on the caller's thread.
		if (Application.Current?.Dispatcher is { } dispatcher && !dispatcher.CheckAccess())
			dispatcher.BeginInvoke(action);
		else
			action();
	}
}
