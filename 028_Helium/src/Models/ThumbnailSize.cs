/*
 * Thumbnail sizes from largest to smallest, so Large is the zero default.
 */
namespace Helium.Models
{
	public enum ThumbnailSize
	{
		Large,
		Medium,
		Small
	}
}
