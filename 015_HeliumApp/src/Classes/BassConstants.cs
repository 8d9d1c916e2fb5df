using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Un4seen.Bass;

namespace Helium.App.Classes;

/// <summary>
/// Values the player's handlers share: the 10-band equaliser's bands (centre frequencies in Hz, the usual octave
/// bands, and bandwidths in semitones, one octave each, as the DX8 parametric EQ effect takes them), the flags of
/// the sole player's streams (decoded as float and pulled by its mixer), and whether Last.fm and ListenBrainz are in use.
/// </summary>
public static class BassConstants
{
	public static readonly float[] EqFreq = { 31f, 62f, 125f, 250f, 500f, 1000f, 2000f, 4000f, 8000f, 16000f };

	public static readonly float[] EqBandWidth = { 12f, 12f, 12f, 12f, 12f, 12f, 12f, 12f, 12f, 12f };

	public const BASSFlag LoadStreamDsoundFlags = BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT;

	public static bool LastFmInUse => ServiceLocator.Instance.Resolve<IServiceSettings>().UseLastFm;

	public static bool ListenBrainzInUse => ServiceLocator.Instance.Resolve<IServiceSettings>().UseListenBrainz;
}
