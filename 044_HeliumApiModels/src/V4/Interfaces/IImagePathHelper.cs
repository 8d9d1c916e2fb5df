/*
 * Declares an image's destination path by id, type and size, and each type's base path.
 */
using Helium.Api.Models.V4.Types;

namespace Helium.Api.Models.V4.Interfaces;

public interface IImagePathHelper
{
    string GetDestinationPath(int id, ImageType imageType, int imageSize);
    string GetImageBasePath(ImageType imageType);
}
