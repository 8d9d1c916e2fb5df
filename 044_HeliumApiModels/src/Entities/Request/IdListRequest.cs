/*
 * Carries a list of integer ids; the list is null unless set.
 */
namespace Helium.Api.Models.Entities.Request;

public class IdListRequest
{
	public List<int> Ids { get; set; }

}
