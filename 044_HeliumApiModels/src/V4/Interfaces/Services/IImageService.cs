/*
 * Declares image retrieval by id, image type and size, returning a nullable FileStream.
 */
using Helium.Api.Models.V4.Types;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IImageService
{
    FileStream? EnsureCachedImage(int id, ImageType imageType, int imageSize);
}
