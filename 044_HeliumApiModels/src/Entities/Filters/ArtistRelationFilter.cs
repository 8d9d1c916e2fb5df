/*
 * Selects one artist's relations of a single HeliumRelationTypes kind.
 */
using Helium.Abstractions.Types;


namespace Helium.Api.Models.Entities.Filters
{
	public class ArtistRelationFilter
	{
		public int ArtistId { get; set; }
		public HeliumRelationTypes RelationType { get; set; }
	}
}
