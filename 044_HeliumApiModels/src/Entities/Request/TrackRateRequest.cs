/*
 * Gives one track, by id, an integer rating value.
 */
namespace Helium.Api.Models.Entities.Request;

public class TrackRateRequest
{
	public int Rating { get; set; }
	public int TrackId { get; set; }
}
