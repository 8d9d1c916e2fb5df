/*
 * Pairs a genre name with a count, without an id.
 */
namespace Helium.Api.Models.Entities;

public class GenreCount
{
	public string GenreName { get; set; }
	public int Count { get; set; }
}
