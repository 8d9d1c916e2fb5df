/*
 * Declares a picture cache for album, artist and label images. CreateImageCache builds an entry
 * from an original file. Lookups go by id and ImageCacheType, and UpdateCacheRoot changes where
 * the cache lives.
 */
namespace Helium.Abstractions.Interfaces.Helpers; 

public interface IPictureCache {
    string GetAlbumPictureCacheFilename(int albumId);
    string GetArtistPictureCacheFilename(int artistId);
    string GetLabelPictureCacheFilename(int labelId);
    
    void CreateImageCache(string originalPath, int entryId, ImageCacheType imageCacheType);
    void UpdateCacheRoot(string path);
    string GetDefaultImagePath(ImageCacheType imageCacheType);
    string GetPictureCacheFilename(int id, ImageCacheType imageCacheType);
    
}
/// <summary>
/// Chooses which of the three image kinds a cache call refers to.
/// </summary>
public enum ImageCacheType {
    Album,
    Artist,
    Label
}
