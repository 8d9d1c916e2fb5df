/*
 * Reports whether a picture was found, with Base64 image text and file extension.
 */
namespace Helium.Api.Models.Entities.Request;

public class ArtistPictureDownloadResult
{
	public bool Found { get; init; }
	public string Base64Image { get; init; }
	public string FileExtension { get; init; }
}
