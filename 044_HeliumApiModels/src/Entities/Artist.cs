/*
 * Summarises an artist for listings: name, picture path, rating, favourite flag, country and an
 * item count.
 */
namespace Helium.Api.Models.Entities;

public class Artist
{
	public int Id { get; set; }
	public string Name { get; set; }
	public string ArtistPicturePath { get; set;  }
	public int Rating { get; set; }
	public bool IsFavourite { get; set; }
	public string Country { get; set; }
	public int TotalItems { get; set; }
}
