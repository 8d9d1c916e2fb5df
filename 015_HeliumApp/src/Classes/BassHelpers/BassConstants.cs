namespace Helium.App.Classes.BassHelpers;

/// <summary>
/// The 10-band equaliser's bands: centre frequencies in Hz (the usual octave bands) and bandwidths in
/// semitones (one octave each), as the DX8 parametric EQ effect takes them.
/// </summary>
public static class BassConstants
{
	public static readonly float[] EqFreq = { 31f, 62f, 125f, 250f, 500f, 1000f, 2000f, 4000f, 8000f, 16000f };

	public static readonly float[] EqBandWidth = { 12f, 12f, 12f, 12f, 12f, 12f, 12f, 12f, 12f, 12f };
}
