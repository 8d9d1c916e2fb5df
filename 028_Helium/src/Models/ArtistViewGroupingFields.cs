/*
 * Fields the artist view can group by, with None as zero default.
 */
namespace Helium.Models
{
	public enum ArtistViewGroupingFields {
		None,
		ArtistFirstLetter,
		Country,
		Label,
		FormedBornYear ,
		DisabandedDiedYear,
		Genre,
		ReleaseYear,
	}
}
