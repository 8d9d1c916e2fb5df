/*
 * Builds cache file paths for album, artist and label thumbnails and fills them, either by
 * resizing the original through the image resizer or by copying the themed default picture. The
 * three per-kind filename wrappers and CreateImageCache all go through GetPictureCacheFilename, so
 * the path rule lives in one place. The root comes from settings at construction and can be
 * replaced with UpdateCacheRoot; paths built afterwards use the new root, while files already
 * written stay where they are.
 */
using System;
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Core.Utils;

namespace Helium.Dal.Core.Helpers
{
    /// <summary>
    /// The thumbnail cache of album, artist and label pictures: one file per entry
    /// ("alb_12.jpg", "art_3.jpg", "lbl_5.jpg") in a folder per 2000 ids under the cache root.
    /// </summary>
    public class PictureCache : IPictureCache
    {
        private readonly IImageResizer _imageResizer;
        private readonly IGeneralSettings _generalSettings;
        /// <summary>
        /// Not readonly because UpdateCacheRoot replaces it; every path is built from the value
        /// current at the call.
        /// </summary>
        private string _cacheRoot;

        public PictureCache(IGeneralSettings generalSettings, IImageResizer imageResizer)
        {
            _generalSettings = generalSettings;
            _imageResizer = imageResizer;
            _cacheRoot = generalSettings.ImageCacheFolder;
        }

        public string GetAlbumPictureCacheFilename(int albumId) => GetPictureCacheFilename(albumId, ImageCacheType.Album);

        public string GetArtistPictureCacheFilename(int artistId) => GetPictureCacheFilename(artistId, ImageCacheType.Artist);

        public string GetLabelPictureCacheFilename(int labelId) => GetPictureCacheFilename(labelId, ImageCacheType.Label);

        public string GetPictureCacheFilename(int id, ImageCacheType imageCacheType)
        {
            // Any type other than Artist or Label falls back to the album prefix, so album id 12
            // gives "alb_12.jpg" inside the index folder for 12.
            var prefix = imageCacheType switch
            {
                ImageCacheType.Artist => "art",
                ImageCacheType.Label => "lbl",
                _ => "alb"
            };
            return Path.Combine(_cacheRoot, FileSystemHelper.IndexFolderName(id), $"{prefix}_{id}.jpg");
        }

        /// <summary>
        /// A missing original gives a copy of the default picture of that kind.
        /// </summary>
        public void CreateImageCache(string originalPath, int entryId, ImageCacheType imageCacheType)
        {
            var localFilename = GetPictureCacheFilename(entryId, imageCacheType);
            // Creates the index folder before writing, so both the copy and the resize have a
            // target folder; an existing folder is left as it is.
            Directory.CreateDirectory(Path.GetDirectoryName(localFilename));

            if (string.IsNullOrEmpty(originalPath) || !File.Exists(originalPath))
            {
                var defaultImage = GetDefaultImagePath(imageCacheType);
                if (File.Exists(defaultImage))
                    File.Copy(defaultImage, localFilename, true);
                return;
            }

            // The width is shared by all kinds while the height is chosen per kind, with unknown
            // kinds taking the album height.
            var height = imageCacheType switch
            {
                ImageCacheType.Artist => _generalSettings.ThumbnailCacheHeightArtists,
                ImageCacheType.Label => _generalSettings.ThumbnailCacheHeightLabels,
                _ => _generalSettings.ThumbnailCacheHeightAlbums
            };
            _imageResizer.ResizeImage(originalPath, localFilename, _generalSettings.ThumbnailCacheWidth, height,
                GetDefaultImagePath(imageCacheType), _generalSettings.CropThumbnails);
        }

        public void UpdateCacheRoot(string path)
        {
            _cacheRoot = path;
        }

        /// <summary>
        /// The picture shipped in the program's Images folder (ImagesDark with the light theme).
        /// </summary>
        public string GetDefaultImagePath(ImageCacheType imageCacheType)
        {
            var name = imageCacheType switch
            {
                ImageCacheType.Artist => "no-artist.jpg",
                ImageCacheType.Label => "no-label.jpg",
                _ => "no-album.jpg"
            };
            // Built from the application base directory, not the working directory, so it does not
            // depend on where the program was started.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _generalSettings.UseLightTheme ? "ImagesDark" : "Images", name);
        }
    }
}
