namespace Helium.Abstractions.Interfaces
{
    /// <summary>
    /// Names and fills the thumbnail cache files of albums and artists.
    /// </summary>
    public interface IPictureCacheHelper
    {
        string CacheAlbumPictureFilename(int albumId);
        string CacheArtistPictureFilename(int artistId);
        void CreateImageCache(string originalPath, string localFilename, string fallbackImage, ImageCacheTypes imageCacheType);
    }
}
