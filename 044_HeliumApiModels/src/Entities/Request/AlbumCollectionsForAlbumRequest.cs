/*
 * Sends one album's list of collections, each with its selection flag.
 */
namespace Helium.Api.Models.Entities.Request;

public class AlbumCollectionsForAlbumRequest
{
	public int AlbumId { get; set; }
	public List<SelectableAlbumCollection> Collections { get; set; }
}
