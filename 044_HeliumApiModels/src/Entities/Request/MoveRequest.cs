/*
 * Moves a source item to a destination; DestinationId is nullable.
 */
namespace Helium.Api.Models.Entities.Request;

public class MoveRequest
{
	public int SourceId { get; set; }
	public int? DestinationId { get; set; }
}
