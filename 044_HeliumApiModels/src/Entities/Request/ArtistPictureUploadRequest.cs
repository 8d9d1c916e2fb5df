/*
 * Uploads a picture as Base64 text plus its file extension.
 */
namespace Helium.Api.Models.Entities.Request;

public class ArtistPictureUploadRequest
{
	public string Base64Image { get; set; }
	public string FileExtension { get; set; }
}
