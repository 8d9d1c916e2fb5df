/*
 * Records a queue entry's id and its manually-enqueued flag.
 */
namespace Helium.Api.Models.Entities
{
	public class PlayQueueEntry
	{
		public int Id { get; set; }
		public bool ManuallyEnqueued { get; set; }
	}
}
