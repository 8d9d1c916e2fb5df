/*
 * Holds cover art bytes together with their content type.
 */
namespace Helium.Api.Models.Entities.Response;

public class CdRipCoverArtResult
{
	public byte[] Content { get; init; }
	public string ContentType { get; init; }
}
