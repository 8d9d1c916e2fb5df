/*
 * Supplies a flag code and alias name, with no id.
 */
namespace Helium.Api.Models.Entities.Request;

public class CountryFlagMappingRequest
{
	public string FlagCode { get; set; }
	public string AliasName { get; set; }
}
