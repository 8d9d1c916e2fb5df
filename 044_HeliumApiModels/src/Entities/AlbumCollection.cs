/*
 * Names an album collection by id; SelectableAlbumCollection adds a selection flag to it.
 */
namespace Helium.Api.Models.Entities;

public class AlbumCollection
{
	public int Id { get; set; }
	public string Name { get; set; }
}
