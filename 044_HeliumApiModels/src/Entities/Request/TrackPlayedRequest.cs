/*
 * Reports a track being played and when playback started.
 */
namespace Helium.Api.Models.Entities.Request;

public class TrackPlayedRequest
{
	public int TrackId { get; set; }
	public DateTime StartTime { get; set; }
}
