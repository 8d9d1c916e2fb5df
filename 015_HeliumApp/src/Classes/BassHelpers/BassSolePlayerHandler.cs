/*
 * Plays one local file or internet radio URL through its own BASS mixer. Each play stops the
 * previous one, creates a source stream, can wrap it in a tempo stream to change the rate, adds it
 * to a mixer created on demand, then starts the mixer. Stop frees the mixer, so every play builds
 * a new one. An end sync on the source calls OnPlaybackEnded. For URLs, tags are formatted into
 * the three StreamInfo lines. BASS failures are logged, not thrown.
 */
using System.Text;
using Helium.Abstractions.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;
using Un4seen.Bass.AddOn.Mix;
using Un4seen.Bass.AddOn.Tags;

namespace Helium.App.Classes.BassHelpers;

public class BassSolePlayerHandler : IBassSolePlayerHandler
{
	/// <summary>
	/// Source channel handle; 0 means nothing is loaded. ApplyPitchShift may replace it with a
	/// tempo stream.
	/// </summary>
	private int _stream;
	/// <summary>
	/// Mixer handle; 0 means no mixer exists, so CreateMixerIfNeeded will build one.
	/// </summary>
	private int _mixer;

	/// <summary>
	/// Keeps the sync delegate referenced from a field so the garbage collector does not collect it
	/// while native BASS still holds the callback.
	/// </summary>
	private SYNCPROC? _endSync;
	/// <summary>
	/// Handle of the end sync; 0 means no sync is registered, which makes both removal helpers
	/// no-ops.
	/// </summary>
	private int _endSyncHandle;

	// Internet radio state
	private string? _playingUrl;
	private string? _playingTitle;

	/// <summary>
	/// While set, PositionAsDouble returns 0 instead of querying the channel.
	/// </summary>
	private bool _isFreeing;

	public StreamInfo StreamInfo { get; } = new();

	/// <summary>
	/// Resolved through the service locator on every access.
	/// </summary>
	private static IImLog Log => ServiceLocator.Instance.Log;

	#region IBassSolePlayerHandler implementation

	public BassPlayerStates State { get; private set; }
	public bool IsPlayingStream { get; private set; }

	public double StreamerTimer { get; private set; }

	/// <summary>
	/// Reads the byte position and converts it to seconds with the channel's format. Returns 0 with
	/// no stream or while freeing.
	/// </summary>
	public double PositionAsDouble => _isFreeing || _stream == 0
		? 0
		: Bass.BASS_ChannelBytes2Seconds(_stream, Bass.BASS_ChannelGetPosition(_stream));

	public Action? OnPlaybackEnded { get; set; }

	/// <summary>
	/// A newRate of 0 keeps the file's own rate. Stop must run before LoadFile so the old stream
	/// and mixer are released first.
	/// </summary>
	public void PlayFile(string filename, double offset, double newRate = 0.0d)
	{
		if (!File.Exists(filename))
		{
			MessageBoxWindow.ShowMessage($"File does not exist: {filename}", "");
			return;
		}

		CleanupEndSync();
		IsPlayingStream = false;

		Stop();
		LoadFile(filename);
		CreateMixerIfNeeded();

		// ApplyPitchShift replaces _stream, so it has to run before PlugIntoMixer; otherwise the
		// untouched source would be added to the mixer.
		if (newRate != 0.0d)
		{
			ApplyPitchShift(newRate);
		}

		PlugIntoMixer();

		ExecAndLog(BassMix.BASS_Mixer_ChannelPlay(_stream), nameof(BassMix.BASS_Mixer_ChannelPlay));

		// The seek happens after the channel is enabled in the mixer but before the mixer starts.
		// For example, an offset of 12.5 s is converted to bytes using the stream's own sample
		// format.
		if (offset > 0.0d)
		{
			var byteOffset = Bass.BASS_ChannelSeconds2Bytes(_stream, offset);
			Bass.BASS_ChannelSetPosition(_stream, byteOffset);
		}

		Log.Debug("ChannelPlay");

		// Passing false starts the mixer from its current position rather than restarting it.
		ExecAndLog(Bass.BASS_ChannelPlay(_mixer, false), "Play");
		State = BassPlayerStates.Playing;
	}

	public void PlayUrl(string url, string channelTitle)
	{
		CleanupEndSync();

		Stop();

		_playingUrl = url;
		_playingTitle = channelTitle;

		LoadUrl(url);

		CreateMixerIfNeeded();

		PlugIntoMixer();

		ExecAndLog(BassMix.BASS_Mixer_ChannelPlay(_stream), nameof(BassMix.BASS_Mixer_ChannelPlay));
		ExecAndLog(Bass.BASS_ChannelPlay(_mixer, true), nameof(Bass.BASS_ChannelPlay));

		State = BassPlayerStates.Playing;
		IsPlayingStream = true;

		UpdateStreamInfo();

		StreamerTimer = 0.0d;
	}

	/// <summary>
	/// Toggles between Paused and Playing. From Stopped the new state is Paused. Only the source
	/// channel inside the mixer is paused or resumed; the mixer keeps running.
	/// </summary>
	public void Pause(bool notifyStateChange = false)
	{
		State = State == BassPlayerStates.Paused ? BassPlayerStates.Playing : BassPlayerStates.Paused;

		if (State == BassPlayerStates.Paused)
		{
			ExecAndLog(BassMix.BASS_Mixer_ChannelPause(_stream), nameof(BassMix.BASS_Mixer_ChannelPause));
		}
		else
		{
			ExecAndLog(BassMix.BASS_Mixer_ChannelPlay(_stream), nameof(BassMix.BASS_Mixer_ChannelPlay));
		}
	}

	/// <summary>
	/// Rewinds and stops the source, then frees the mixer and zeroes it. The next play therefore
	/// gets a fresh mixer. With no source loaded, it only resets the flags.
	/// </summary>
	public void Stop()
	{
		State = BassPlayerStates.Stopped;

		if (_stream != 0)
		{
			ExecAndLog(Bass.BASS_ChannelSetPosition(_stream, 0L), nameof(Bass.BASS_ChannelSetPosition));
			ExecAndLog(Bass.BASS_ChannelStop(_stream), nameof(Bass.BASS_ChannelStop));

			_stream = 0;
			RemoveEndSync();
			ExecAndLog(Bass.BASS_StreamFree(_mixer), "FreeMixerSole");
			_mixer = 0;
		}

		IsPlayingStream = false;
	}

	/// <summary>
	/// Skips ahead 5 s through AdjustPosition; this is ignored while stopped.
	/// </summary>
	public void Forward()
	{
		if (State != BassPlayerStates.Stopped)
		{
			AdjustPosition(5.0);
		}
	}

	public void Rewind()
	{
		if (State != BassPlayerStates.Stopped)
		{
			AdjustPosition(-5.0);
		}
	}

	/// <summary>
	/// Only seeks; it leaves State and playback untouched, unlike ResumeFromPosition.
	/// </summary>
	public void SetPosition(double pos)
	{
		var bytePos = Bass.BASS_ChannelSeconds2Bytes(_stream, pos);
		Bass.BASS_ChannelSetPosition(_stream, bytePos);
	}

	/// <summary>
	/// Seeks and unpauses the sole player stream at a given position.
	/// </summary>
	public void ResumeFromPosition(double pos)
	{
		var bytePos = Bass.BASS_ChannelSeconds2Bytes(_stream, pos);
		Bass.BASS_ChannelSetPosition(_stream, bytePos);
		ExecAndLog(BassMix.BASS_Mixer_ChannelPlay(_stream), "BASS_Mixer_ChannelPlay(Sole)");
		State = BassPlayerStates.Playing;
	}

	/// <summary>
	/// When the tag read fails, all three lines keep their previous text. Example: artist "A",
	/// title "T" and year "1999" give "A - T (1999)". With no artist, the leading " - " is cut,
	/// leaving "T".
	/// </summary>
	public void UpdateStreamInfo()
	{
		var tags = new TAG_INFO(_playingUrl);
		if (BassTags.BASS_TAG_GetFromURL(_stream, tags))
		{
			var info = new StringBuilder();
			info.Append($"** {_playingTitle} ** ");

			var artist = tags.artist;
			var title = tags.title;
			var year = tags.year;
			if (!string.IsNullOrEmpty(artist) || !string.IsNullOrEmpty(title) ||
			    !string.IsNullOrEmpty(year))
			{
				var artiTitle = string.Empty;
				if (!string.IsNullOrEmpty(artist))
					artiTitle += artist;
				if (!string.IsNullOrEmpty(title))
					artiTitle += " - " + title;
				if (!string.IsNullOrEmpty(year))
					artiTitle += " (" + year + ")";
				if (artiTitle.StartsWith(" - "))
					artiTitle = artiTitle.Substring(3);
				info.Append(artiTitle);
			}

			StreamInfo.Line1 = info.ToString();

			// For example, 2 channels at 44100 Hz and 128 kbps with ctype BASS_CTYPE_STREAM_MP3
			// give "44100Hz, stereo, 128 kBps, MP3 stream".
			var mode = tags.channelinfo.chans >= 2 ? "stereo" : "mono";
			var ctype = tags.channelinfo.ctype.ToString().Replace("BASS_CTYPE_STREAM_", string.Empty);
			StreamInfo.Line2 = $"{tags.channelinfo.freq}Hz, {mode}, {tags.bitrate} kBps, {ctype} stream";

			info.Clear();
			var album = tags.album;
			var genre = tags.genre;
			// Album "X" with genre "G" gives "From X, G". With only a genre, the leading ", " is
			// cut, leaving "G". With neither, Line3 becomes empty.
			if (!string.IsNullOrEmpty(album) || !string.IsNullOrEmpty(genre))
			{
				var albmGenr = string.Empty;
				if (!string.IsNullOrEmpty(album))
					albmGenr = "From " + album;
				if (!string.IsNullOrEmpty(genre))
					albmGenr += ", " + genre;
				if (albmGenr.StartsWith(", "))
					albmGenr = albmGenr.Substring(2);
				info.Append(albmGenr);
			}

			StreamInfo.Line3 = info.ToString();
		}
	}

	/// <summary>
	/// Adds whatever amount the caller passes; this class never advances the timer itself.
	/// </summary>
	public void IncrementStreamTimer(double amount)
	{
		StreamerTimer += amount;
	}

	public void ResetStreamTimer()
	{
		StreamerTimer = 0.0;
	}

	public void SetFreeing(bool isFreeing)
	{
		_isFreeing = isFreeing;
	}

	#endregion

	#region private implementation

	private void LoadFile(string filename)
	{
		_stream = Bass.BASS_StreamCreateFile(filename, 0L, 0L, BassConstants.LoadStreamDsoundFlags);
		var errorCode = Bass.BASS_ErrorGetCode();
	}

	private void LoadUrl(string url)
	{
		_stream = Bass.BASS_StreamCreateURL(url, 0, BassConstants.LoadStreamDsoundFlags, null, IntPtr.Zero);
		var errorCode = Bass.BASS_ErrorGetCode();
	}

	private void CreateMixerIfNeeded()
	{
		if (_mixer == 0)
		{
			// The global buffer value is scaled by 1000 and set just before the mixer is created,
			// so the new mixer picks it up.
			var bufferLatency = HeliumGlobal.Instance.MixerBuffer * 1000;
			Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_MIXER_POSEX, bufferLatency);

			// A 44100 Hz stereo float mixer. MIXER_END lets it end when its sources end, and POSEX
			// enables the extended position tracking configured above.
			_mixer = BassMix.BASS_Mixer_StreamCreate(44100, 2,
				BASSFlag.BASS_MIXER_END | BASSFlag.BASS_MIXER_POSEX | BASSFlag.BASS_SAMPLE_FLOAT);
			var code = Bass.BASS_ErrorGetCode();
			Log.Debug($"CreateMixer(Sole): {code}");
		}
	}

	private void PlugIntoMixer()
	{
		// Any previous sync is dropped first so only one end sync exists per source.
		RemoveEndSync();

		// AUTOFREE makes BASS free the source when it ends or is removed from the mixer.
		ExecAndLog(BassMix.BASS_Mixer_StreamAddChannel(_mixer, _stream, BASSFlag.BASS_STREAM_AUTOFREE),
			nameof(BassMix.BASS_Mixer_StreamAddChannel) + "(Sole)");

		_endSync = new SYNCPROC(OnEndSync);
		// A mixtime END sync fires on the BASS mixing thread, so OnPlaybackEnded handlers must not
		// assume the UI thread.
		_endSyncHandle = BassMix.BASS_Mixer_ChannelSetSync(_stream,
			BASSSync.BASS_SYNC_MIXTIME | BASSSync.BASS_SYNC_END, 0, _endSync,
			IntPtr.Zero);
		var code = Bass.BASS_ErrorGetCode();
	}

	private void ApplyPitchShift(double newRate)
	{
		// Mixer sources must be decoding channels, hence the decode flag. FREESOURCE frees the
		// original stream together with the tempo stream.
		var tp = BassFx.BASS_FX_TempoCreate(_stream, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_FX_FREESOURCE);
		Bass.BASS_ChannelSetAttribute(tp, BASSAttribute.BASS_ATTRIB_TEMPO_FREQ, (float)newRate);
		_stream = tp;
	}

	/// <summary>
	/// Works in seconds: for example, at 30 s a delta of -5 gives 25 s, which is converted back to
	/// bytes for the seek.
	/// </summary>
	private void AdjustPosition(double deltaSeconds)
	{
		var position = Bass.BASS_ChannelGetPosition(_stream);
		var cur = Bass.BASS_ChannelBytes2Seconds(_stream, position);

		var posn = Bass.BASS_ChannelSeconds2Bytes(_stream, cur + deltaSeconds);
		Bass.BASS_ChannelSetPosition(_stream, posn);
	}

	private void RemoveEndSync()
	{
		if (_endSyncHandle != 0)
		{
			ExecAndLog(BassMix.BASS_Mixer_ChannelRemoveSync(_stream, _endSyncHandle),
				nameof(BassMix.BASS_Mixer_ChannelRemoveSync) + "(Sole)");
			_endSyncHandle = 0;
		}
	}

	/// <summary>
	/// Unlike RemoveEndSync, this passes the mixer handle and does not log the result. It still
	/// zeroes the sync handle.
	/// </summary>
	private void CleanupEndSync()
	{
		if (_endSyncHandle != 0)
		{
			BassMix.BASS_Mixer_ChannelRemoveSync(_mixer, _endSyncHandle);
			_endSyncHandle = 0;
		}
	}

	private void OnEndSync(int handle, int channel, int data, IntPtr user)
	{
		OnPlaybackEnded?.Invoke();
	}

	/// <summary>
	/// Always writes a debug line. On failure it also logs the BASS error code. It returns the
	/// status unchanged.
	/// </summary>
	private static bool ExecAndLog(bool status, string method)
	{
		Log.Debug($"Method: {method}:{status}");

		if (!status)
		{
			var code = Bass.BASS_ErrorGetCode();
			Log.Warning($"BASS error. ErrorCode: {code}. Method: {method}");
			return false;
		}

		return true;
	}

	#endregion
}
