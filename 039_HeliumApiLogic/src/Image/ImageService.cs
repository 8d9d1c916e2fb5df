using System.IO;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Exceptions;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;

namespace Helium.Api.Logic.Image
{
    /// <summary>
    /// Serves artist, album and label pictures at a requested size: the picture the database names
    /// (path redirects applied) is resized once into the image cache, and the cached copy is
    /// opened for reading. A cached copy older than its picture is made again.
    /// </summary>
    public class ImageService : IImageService
    {
        private readonly IImageDataAccess _imageDataAccess;
        private readonly IImagePathHelper _imagePathHelper;
        private readonly IImageResizer _imageResizer;
        private readonly IFileSystem _fileSystem;

        public ImageService(IImageDataAccess imageDataAccess, IImagePathHelper imagePathHelper, IImageResizer imageResizer, IFileSystem fileSystem)
        {
            _imageDataAccess = imageDataAccess;
            _imagePathHelper = imagePathHelper;
            _imageResizer = imageResizer;
            _fileSystem = fileSystem;
        }

        public async Task<FileStream> EnsureCachedImage(int id, ImageType imageType, int imageSize)
        {
            var source = imageType switch
            {
                ImageType.Artist => _imageDataAccess.GetArtistImagePath(id),
                ImageType.Album => _imageDataAccess.GetAlbumImagePath(id),
                ImageType.Label => _imageDataAccess.GetLabelImagePath(id),
                _ => null
            };
            source = string.IsNullOrEmpty(source) ? null : _fileSystem.ApplyPathRedirects(source);
            if (source == null || !_fileSystem.FileExists(source))
            {
                throw new NotFoundException($"No {imageType} picture for id {id}.");
            }

            var destination = _imagePathHelper.GetDestinationPath(id, imageType, imageSize);
            if (!File.Exists(destination) || File.GetLastWriteTimeUtc(destination) < File.GetLastWriteTimeUtc(source))
            {
                await Task.Run(() => _imageResizer.ResizeImage(source, destination, imageSize, imageSize, null, false));
            }

            return new FileStream(destination, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
