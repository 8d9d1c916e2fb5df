/*
 * Filters items by having pictures or not; None applies no picture filter.
 */
namespace Helium.Models
{
	public enum PictureFilters
	{
		None,
		Pictures,
		NoPictures
	}
}
