/*
 * Thumbnail aspect ratios; each member name encodes width to height, as 16_9.
 */
namespace Helium.Models
{
	public enum ThumbnailRatios
	{
		Ratio1_1,
		Ratio4_3,
		Ratio16_9,
		Ratio16_10
	}
}
