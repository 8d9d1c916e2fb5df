/*
 * Describes a candidate image: URL, width, height and source name.
 */
namespace Helium.Api.Models.Entities.Response;

public class AlbumPictureCandidate
{
	public string ImageUrl { get; init; }
	public int Width { get; init; }
	public int Height { get; init; }
	public string Source { get; init; }
}
