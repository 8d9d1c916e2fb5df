/*
 * Ways to place a background picture: fill positions, centring, tiling, or None.
 */
namespace Helium.Models
{
	public enum BackgroundPictureModes
	{
		None,
		FillTop,
		FillAboveCenter,
		FillCenter,
		FillBelowCenter,
		FillBottom,
		Center,
		TileByXy,
		TileByX,
		TileHalf
	}
}
