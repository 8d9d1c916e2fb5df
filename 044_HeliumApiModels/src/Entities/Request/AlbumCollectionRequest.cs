/*
 * Names a collection; Id is nullable, so it can be omitted.
 */
namespace Helium.Api.Models.Entities.Request;

public class AlbumCollectionRequest
{
	public int? Id { get; set; }
	public string Name { get; set; }
}
