/*
 * Sets an item's rating by id as an integer.
 */
namespace Helium.Api.Models.Entities.Request;

public class UpdateRatingRequest
{
	public int Id { get; set; }
	public int Rating { get; set; }
}
