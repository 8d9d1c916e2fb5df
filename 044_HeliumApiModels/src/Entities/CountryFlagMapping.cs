/*
 * Links a flag code to an alias name, keyed by a numeric id.
 */
namespace Helium.Api.Models.Entities
{
	public class CountryFlagMapping
	{
		public int Id { get; set; }
		public string FlagCode { get; set; }
		public string AliasName { get; set; }
	}
}
