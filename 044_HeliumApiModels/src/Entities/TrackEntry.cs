/*
 * A Track plus a manually-enqueued flag and a sort index.
 */
namespace Helium.Api.Models.Entities;

public class TrackEntry : Track
{
	public bool ManuallyEnqueued { get; set; }
	public int SortIndex { get; set; }
}
