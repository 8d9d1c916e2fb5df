/*
 * Columns the artist view can sort by, with None as zero default.
 */
namespace Helium.Models
{
	public enum ArtistViewSortFields 
	{
		None,
		ArtistName,
		FormedBornYear,
		DisabandedDiedYear,
		Rating,
		TotalTracks
	}
}
