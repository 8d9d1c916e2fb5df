using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Un4seen.Bass;

namespace Helium.App.Classes;

/// <summary>
/// One decoder stream of the player (the stream manager keeps two): the track it holds and its BASS handle.
/// The mixer plays it; the handle is 0 when nothing is loaded.
/// </summary>
public class BassStream
{
	private static IImLog Log => ServiceLocator.Instance.Log;

	public int Stream { get; private set; }

	public HeliumTrack? Track { get; private set; }

	public bool IsLoaded { get; set; }

	/// <summary>The length of the file in seconds.</summary>
	public double SongLength => Stream == 0 ? 0 : Bass.BASS_ChannelBytes2Seconds(Stream, Bass.BASS_ChannelGetLength(Stream));

	public double PositionAsDouble => Stream == 0 ? 0 : Bass.BASS_ChannelBytes2Seconds(Stream, Bass.BASS_ChannelGetPosition(Stream));

	/// <summary>
	/// Opens the track's file as a float decoder stream (the mixer pulls it). The preamp is not set here: the EQ
	/// sets it on the mixer as a dB gain while the EQ is on (BassEqualizerHandler.ApplyPreamp).
	/// A subtrack is positioned at its offset in the parent file.
	/// </summary>
	public bool Load(HeliumTrack track, float preamp)
	{
		Free();

		Stream = Bass.BASS_StreamCreateFile(track.FullFilename, 0, 0,
			BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_STREAM_PRESCAN);
		if (Stream == 0)
		{
			Log.Warning($"BASS_StreamCreateFile failed: {Bass.BASS_ErrorGetCode()}, {track.FullFilename}");
			return false;
		}

		Track = track;

		if (track.ParentDetailId > 0 && track.SongOffset > 0)
			Bass.BASS_ChannelSetPosition(Stream, Bass.BASS_ChannelSeconds2Bytes(Stream, track.SongOffset));

		return true;
	}

	public void Free()
	{
		if (Stream != 0)
			Bass.BASS_StreamFree(Stream);

		Stream = 0;
		Track = null;
		IsLoaded = false;
	}
}
