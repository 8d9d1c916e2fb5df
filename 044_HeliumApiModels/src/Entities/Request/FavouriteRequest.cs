/*
 * Sets or clears the favourite flag on an item by id.
 */
namespace Helium.Api.Models.Entities.Request;

public class FavouriteRequest
{
	public int Id { get; set; }
	public bool IsFavourite { get; set; }
}
