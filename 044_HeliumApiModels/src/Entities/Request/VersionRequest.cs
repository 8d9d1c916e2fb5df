/*
 * Asks about a version using a product key, a version state key and a version string.
 */
namespace Helium.Api.Models.Entities.Request;

public class VersionRequest
{
	public string ProductKey { get; set; }
	public string VersionStateKey { get; set; }
	public string Version { get; set; }
}
