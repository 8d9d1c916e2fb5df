/*
 * Declares asynchronous image retrieval by id, type and size as a FileStream.
 */
using Helium.Api.Models.Types;

namespace Helium.Api.Models.Interfaces.Services;

public interface IImageService
{
    Task<FileStream> EnsureCachedImage(int id, ImageType imageType, int imageSize);
}
