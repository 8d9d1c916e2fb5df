/*
 * Caches a user's root folder list and per-path subfolder lists through the cache provider, using
 * its default expiry, and calls folder data access only on a miss.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Data;
using Streamer.Models.Api;

namespace Helium.Api.Logic.Cache;

public class FoldersCache : IFoldersCache
{
    private readonly ICacheProvider _cacheProvider;
    private readonly IFolderDataAccess _folderDataAccess;
    private readonly IHeliumUser _heliumUser;

    public FoldersCache(
        ICacheProvider cacheProvider,
        IFolderDataAccess folderDataAccess,
        IHeliumUser heliumUser)
    {
        _cacheProvider = cacheProvider;
        _folderDataAccess = folderDataAccess;
        _heliumUser = heliumUser;
    }

    private string RootCacheKey => $"V5_FOLDERS_ROOT_{_heliumUser.Id}";

    /// <summary>
    /// The path is lower-cased, so for user 7 both "Music/Rock" and "music/rock" share key
    /// V5_FOLDERS_SUB_7_music/rock; on a miss the data access still receives the path as given.
    /// </summary>
    private string SubFoldersCacheKey(string path) => $"V5_FOLDERS_SUB_{_heliumUser.Id}_{path.ToLowerInvariant()}";

    /// <summary>
    /// The root folders are cached per user for two hours.
    /// </summary>
    public List<Folder> GetRootFolders()
    {
        return _cacheProvider.Get(
            RootCacheKey,
            CacheProvider.CacheExpiry,
            () => _folderDataAccess.GetRootFolders());
    }

    public List<Folder> GetSubFolders(string path)
    {
        return _cacheProvider.Get(
            SubFoldersCacheKey(path),
            CacheProvider.CacheExpiry,
            () => _folderDataAccess.GetFoldersByPath(path));
    }
}
