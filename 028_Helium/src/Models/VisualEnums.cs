/*
 * Spectrogram quality levels ordered from None to Extreme, plus available colour schemes.
 */
namespace Helium.Models
{

	public enum SpectogramQuality
	{
		None,
		Low,
		Medium,
		Good,
		Extreme
	}

	public enum SpectogramColorScheme
	{
		Purple,
		Fire,
		GreenBlue,
		Heat,
		BluePink,
		Rainbow,
		Polar,
		Hot,
		Ice
	}
	
}
