/*
 * Updates an artist's country, artist flag, formed and disbanded years, biography and born name;
 * nullable fields may be omitted.
 */
namespace Helium.Api.Models.Entities.Request;

public class ArtistUpdateRequest
{
	public string? Country { get; set; }
	public bool IsArtist { get; set; }
	public int? Formed { get; set; }
	public int? Disbanded { get; set; }
	public string? Biography { get; set; }
	public string? BornName { get; set; }
}
