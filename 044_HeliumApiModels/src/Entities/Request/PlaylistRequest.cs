/*
 * Updates a playlist's name and shared flag by id.
 */
namespace Helium.Api.Models.Entities.Request;

public class PlaylistRequest
{
	public int Id { get; set; }
	public string Name { get; set; }
	public bool Shared { get; set; }
}
