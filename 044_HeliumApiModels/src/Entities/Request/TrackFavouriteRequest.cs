/*
 * Sets or clears one track's favourite flag by track id.
 */
namespace Helium.Api.Models.Entities.Request;

public class TrackFavouriteRequest
{
	public bool IsFavourite { get; set; }
	public int TrackId { get; set; }
}
