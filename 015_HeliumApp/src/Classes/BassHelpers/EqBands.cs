namespace Helium.App.Models;

/// <summary>
/// The equaliser's band table: for each of the bands its centre frequency and bandwidth, set up by
/// BassEqualizerHandler.Initialize and read when the DX8 parametric EQ effects are applied.
/// </summary>
public struct EqBands
{
	public int Bands;
	public BandData[] BandPara;
}

public struct BandData
{
	public float CenterFreq;
	public float BandWidth;
}
