/*
 * Builds image paths: a destination path per id, type and size, a base path per type, and the
 * picture cache root.
 */
using Helium.Api.Models.Types;

namespace Helium.Api.Models.Interfaces;

public interface IImagePathHelper
{
	string GetDestinationPath(int id, ImageType imageType, int imageSize);

	string GetImageBasePath(ImageType imageType);

	string GetPictureCacheRoot();	
}
