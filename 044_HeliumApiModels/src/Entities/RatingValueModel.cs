/*
 * Pairs an item id with its rating value.
 */
namespace Helium.Api.Models.Entities;

public class RatingValueModel
{
	public int Id { get; set; }
	public int Rating { get; set; }
}
