/*
 * A playlist folder; ParentId is nullable, so a folder can have no parent.
 */
namespace Helium.Api.Models.Entities
{
	public class PlaylistFolder
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int? ParentId { get; set; }
	}
}
