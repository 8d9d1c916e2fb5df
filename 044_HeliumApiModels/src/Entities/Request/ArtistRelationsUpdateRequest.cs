/*
 * Carries an artist's relations as optional strings, one per relation kind, with group membership
 * recorded in both directions.
 */
namespace Helium.Api.Models.Entities.Request
{
	public class ArtistRelationsUpdateRequest
	{
		public string? Aka { get; set; }
		public string? Similar { get; set; }
		public string? InfluencedBy { get; set; }
		public string? Followers { get; set; }
		public string? SeeAlso { get; set; }
		public string? PerformedSongsBy { get; set; }

		public string? GroupMembers { get; set; }
		public string? MemberOf { get; set; }
	}
}
