/*
 * Carries artist and album names for a picture search, set only at initialization.
 */
namespace Helium.Api.Models.Entities.Request;

public class AlbumPictureSearchRequest
{
	public string Artist { get; init; }
	public string Album { get; init; }
}
