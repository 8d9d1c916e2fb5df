/*
 * Names a genre by id with a count of its tracks.
 */
namespace Helium.Api.Models.Entities;

public class Genre
{
	public int Id { get; set; }
	public string Name { get; set; }
	public int NumberOfTracks { get; set; }
}
