/*
 * Carries an image URL; init-only, so it is fixed after construction.
 */
namespace Helium.Api.Models.Entities.Request;

public class AlbumPictureFromUrlRequest
{
	public string ImageUrl { get; init; }
}
