/*
 * Builds file-system locations for cached images. There are two roots: a per-type image cache
 * under the application data folder, and a picture cache root under the machine-wide common
 * application data folder. Both roots include the hash returned by the connection data, so the
 * folders change when that hash changes. GetDestinationPath appends a file name built from the id
 * and the size to the per-type folder.
 */
using System;
using System.IO;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Types;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Abstractions.Extensions;

namespace Helium.Api.Logic.Image
{
    public class ImagePathHelper : IImagePathHelper
    {
        private readonly IConnectionData _connectionData;

        public ImagePathHelper(IConnectionData connectionData)
        {
            _connectionData = connectionData;
        }

        public string GetDestinationPath(int id, ImageType imageType, int imageSize)
        {
            // For id 42 and size 300 the file name is 42_300.jpg inside the type folder, and the
            // extension is .jpg whatever the source format.
            return Path.Combine(GetImageBasePath(imageType), $"{id}_{imageSize}.jpg");
        }

        public string GetImageBasePath(ImageType imageType)
        {
            var imageTypeText = GetImageTypeText(imageType);
            var collectionRoot = Utils.Helpers.FileSystemHelper.GetAppDataFolder();
            var hash = _connectionData.GetHash();
            // The layout is <app data>/ImageCache/<hash>/<type text>, for example <app
            // data>/ImageCache/<hash>/Album.
            return Path.Combine(Path.Combine(collectionRoot, "ImageCache", hash), imageTypeText);
        }

        public string GetPictureCacheRoot()
        {
            var hash = _connectionData.GetHash();
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Software", "cache", hash);
        }

        private string GetImageTypeText(ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.Album:
                    return "Album";
                case ImageType.Artist:
                    return "Artist";
                case ImageType.Label:
                    return "Label";
                // Every ImageType value other than Album, Artist and Label shares the Other
                // folder.
                default:
                    return "Other";
            }
        }
    }
}
