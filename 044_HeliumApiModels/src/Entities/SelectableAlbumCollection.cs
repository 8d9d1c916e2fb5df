/*
 * Adds a Selected flag to AlbumCollection's id and name.
 */
namespace Helium.Api.Models.Entities;

public class SelectableAlbumCollection : AlbumCollection
{
	public bool Selected { get; set; }
}
