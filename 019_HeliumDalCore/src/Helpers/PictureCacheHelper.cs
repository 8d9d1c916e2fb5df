/*
 * Builds cache file paths for album, artist and label pictures and fills those files. The three
 * `Cache…Filename` methods compute a path under `ImageCacheFolder`. `CreateImageCache` then writes
 * to that path: it copies a bundled fallback picture when the source is missing, and otherwise
 * resizes the source to the thumbnail size set for the picture type. Failures are swallowed or
 * only logged, so the method never reports to the caller whether a cache file was written.
 */
using System;
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.Utils;

using FileSystemHelper = Helium.Core.Utils.FileSystemHelper;
namespace Helium.Dal.Core.Helpers
{
    public class PictureCacheHelper : IPictureCacheHelper
    {
        private readonly IGeneralSettings _generalSettings;
        private readonly IImageResizer _imageResizer;
        private readonly IImLog _log;

        public PictureCacheHelper(IGeneralSettings generalSettings,
            IImageResizer imageResizer,
            IImLog log)
        {
            _generalSettings = generalSettings;
            _imageResizer = imageResizer;
            _log = log;
        }


        /// <summary>
        /// For example, album 42 maps to `ImageCacheFolder` / `IndexFolderName(42)` / `alb_42.jpg`.
        /// The artist and label methods differ only in the `art_` and `lbl_` prefixes.
        /// </summary>
        public string CacheAlbumPictureFilename(int albumId)
        {
            var imageCachePath = _generalSettings.ImageCacheFolder;
            var folder = FileSystemHelper.IndexFolderName(albumId);
            return Path.Combine(imageCachePath, folder, $"alb_{albumId}.jpg");
        }

        public string CacheArtistPictureFilename(int artistId)
        {
            var imageCachePath = _generalSettings.ImageCacheFolder;
            var folder = FileSystemHelper.IndexFolderName(artistId);
            return Path.Combine(imageCachePath, folder, $"art_{artistId}.jpg");
        }

        public string CacheLabelPictureFilename(int labelId)
        {
            var imageCachePath = _generalSettings.ImageCacheFolder;
            var folder = FileSystemHelper.IndexFolderName(labelId);
            return Path.Combine(imageCachePath, folder, $"lbl_{labelId}.jpg");
        }

        public void CreateImageCache(string originalPath, string localFilename, string fallbackImage, ImageCacheTypes imageCacheType)
        {
            var localPath = originalPath;
            // `File.Exists` returns false for null or empty paths, so those also take the fallback
            // branch.
            var imageExist = File.Exists(localPath);
            if (string.IsNullOrEmpty(localPath) || !imageExist)
            {
                var baseFolder = "Images";
                // When `UseLightTheme` is set, the fallback is taken from `ImagesDark`; otherwise
                // it is taken from `Images`.
                if (_generalSettings.UseLightTheme)
                {
                    baseFolder = "ImagesDark";
                }
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    baseFolder);
                path = Path.Combine(path, fallbackImage);
                try
                {
                    // Overwrites any existing cache file. A missing fallback raises
                    // `FileNotFoundException`, which is an `IOException`, so it is swallowed and
                    // no cache file is written.
                    File.Copy(path, localFilename, true);
                }
                catch (UnauthorizedAccessException)
                {
                }
                    // we catch for instance permission/sharing/access errors and ignore them
                catch (IOException)
                {
                }
            }
            else
            {
                try
                {
                    // 256×256 applies only to cache types not listed below. The listed types share
                    // `ThumbnailCacheWidth` and differ in height.
                    var cachedWidth = 256;
                    var cachedHeight = 256;
                    switch (imageCacheType)
                    {
                        case ImageCacheTypes.Album:
                            cachedWidth = _generalSettings.ThumbnailCacheWidth;
                            cachedHeight = _generalSettings.ThumbnailCacheHeightAlbums;
                            break;
                        case ImageCacheTypes.Artist:
                            cachedWidth = _generalSettings.ThumbnailCacheWidth;
                            cachedHeight = _generalSettings.ThumbnailCacheHeightArtists;
                            break;
                        case ImageCacheTypes.Label:
                            cachedWidth = _generalSettings.ThumbnailCacheWidth;
                            cachedHeight = _generalSettings.ThumbnailCacheHeightLabels;
                            break;
                    }

                    // Both calls are the same except for the last argument, which passes the
                    // `CropThumbnails` setting through.
                    if (_generalSettings.CropThumbnails)
                        _imageResizer.ResizeImage(originalPath, localFilename, cachedWidth,
                                                                   cachedHeight, fallbackImage, true);
                    else
                        _imageResizer.ResizeImage(originalPath, localFilename, cachedWidth,
                                                            cachedHeight, fallbackImage, false);
                }
                catch (Exception ex)
                {
                    // Any resize failure is logged with its message and stack trace and is not
                    // rethrown, so the cache file may be missing or left unchanged.
                    _log.Error("CreateImageCache: " + ex.Message + " st:" + ex.StackTrace);
                }
            }
        }
    }
}
