/*
 * A named item with an id and an integer ParentId.
 */
namespace Helium.Api.Models.Entities;

public class Volume
{
	public int Id { get; set; }
	public int ParentId { get; set; }
	public string Name { get; set; }
}
