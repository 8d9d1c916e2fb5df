/*
 * Sends a playlist's id with its track ids as a collection.
 */
namespace Helium.Api.Models.Entities.Request;

public class UpdatePlaylistRequest
{
	public int PlaylistId { get; set; }
	public ICollection<int> Tracks { get; set; }
}
