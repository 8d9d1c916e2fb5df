/*
 * Artist fields available for display, with None as the zero default.
 */
namespace Helium.Models
{
	public enum ArtistVisualFields {
		None,
		Artist,
		Country,
		FormedBornYear,
		DisabandedDiedYear,
		ArtistUrl,
		BornName,
		IsArtist,
		TotalTracks,
		SortOrder
	}
}
