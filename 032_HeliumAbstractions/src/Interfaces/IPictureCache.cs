/*
 * Defines a picture cache that maps a numeric id plus an entry kind (album, artist or label) to
 * filenames, with a default image per kind.
 */
namespace Helium.Abstractions.Interfaces
{
    public enum ImageCacheType
    {
        Album,
        Artist,
        Label
    }

    public interface IPictureCache
    {
        string GetAlbumPictureCacheFilename(int albumId);

        string GetArtistPictureCacheFilename(int artistId);

        string GetLabelPictureCacheFilename(int labelId);

        void CreateImageCache(string originalPath, int entryId, ImageCacheType imageCacheType);

        void UpdateCacheRoot(string path);

        string GetDefaultImagePath(ImageCacheType imageCacheType);

        /// <summary>
        /// Takes the kind as a parameter, alongside the three per-kind filename methods.
        /// </summary>
        string GetPictureCacheFilename(int id, ImageCacheType imageCacheType);
    }
}
