/*
 * Same shape as FavouriteRequest: an id and a favourite flag.
 */
namespace Helium.Api.Models.Entities.Request;

public class UpdateFavouriteRequest
{
	public int Id { get; set; }
	public bool IsFavourite { get; set; }
}
