/*
 * Keeps one dictionary of album view models per user, keyed by album id. Every read goes through
 * GetOrCacheAlbums, which asks the cache provider for the user's entry and builds it with
 * CacheAlbums on a miss. Invalidate drops only the current user's entry, so the next read reloads
 * it from the data access layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Types;
using Helium.Api.Models.ViewModels;
using Streamer.Models.Api;

namespace Helium.Api.Logic.V4.Cache
{
    // ReSharper disable once InconsistentNaming
    public class AlbumsCache : IAlbumsCache
    {
        #region Private Members

        private IImLog _logger;

        private ICacheProvider _cacheProvider;
        
        private IAlbumDataAccess _albumDataAccess;

        private IHeliumUser _heliumUser;

        /// <summary>
        /// Serialises the read loop in GetByIdList with the build loop in CacheAlbums; it belongs
        /// to this instance, so it only orders calls made on this object.
        /// </summary>
        private readonly object _lock;
        #endregion

        #region Constructor

        public AlbumsCache(IImLog logger, ICacheProvider cacheProvider, IAlbumDataAccess albumDataAccess, IHeliumUser heliumUser)
        {
            _logger = logger;
            _cacheProvider = cacheProvider;
            _albumDataAccess = albumDataAccess;
            _heliumUser = heliumUser;
            _lock = new object();
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// The user id makes the key per user, e.g. Id 7 gives "V4_ALBUMS_7".
        /// </summary>
        private string CacheKey => "V4_ALBUMS_" + _heliumUser.Id;

        #endregion

        #region IAlbumsCache Implementation

        /// <summary>
        /// Gets the albums by an enumerable of ids.
        /// </summary>
        /// <remarks>This needs to be executed as the user which wants to pull data.</remarks>
        /// <param name="idList">Album Ids to pull.</param>
        /// <returns>Albums and count of albums requested.</returns>
        public async Task<Tuple<IEnumerable<AlbumViewModel>, int>> GetByIdList(ICollection<int> idList)
        {
            // Ids missing from the dictionary throw KeyNotFoundException, which is caught and
            // written to the console, so those ids are skipped; a duplicated id adds its album
            // twice.
            var returnList = new List<AlbumViewModel>();
            var dict = await GetOrCacheAlbums();
            lock (_lock)
            {
                foreach (var albumId in idList)
                    try
                    {
                        returnList.Add(dict[albumId]);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
            }

            // The count is the number of ids requested, not found: asking for 1, 2 and an absent
            // 99 returns two albums with a count of 3.
            return new Tuple<IEnumerable<AlbumViewModel>, int>(returnList, idList.Count);
        }

        /// <summary>
        /// Gets all albums.
        /// </summary>
        /// <remarks>This needs to be executed as the user which wants to pull data.</remarks>
        /// <returns>Albums and count of albums requested.</returns>
        public async Task<Tuple<IEnumerable<AlbumViewModel>, int>> GetAll()
        {
            var dict = await GetOrCacheAlbums();
            // The count is the dictionary size; the values are enumerated lazily from the cached
            // dictionary.
            return new Tuple<IEnumerable<AlbumViewModel>, int>(dict.Select(t => t.Value), dict.Count);
        }

        /// <summary>
        /// Gets Album by id.
        /// </summary>
        /// <param name="id">Id of Album you want to pull and get</param>
        /// <returns>The Album requested.</returns>
        public async Task<AlbumViewModel> Get(int id)
        {
            var dict = await GetOrCacheAlbums();
            // A linear scan; for a missing id FirstOrDefault yields the default pair, so the
            // result is null.
            return dict.FirstOrDefault(album => album.Key == id).Value;
        }

        #endregion

        #region Private Methods

        private async Task<IDictionary<int, AlbumViewModel>> GetOrCacheAlbums()
        {
            // Returns the cached dictionary, or runs CacheAlbums and stores its result with an
            // expiry two hours from now.
            return await _cacheProvider.GetAsync(CacheKey, CacheProvider.CacheExpiry, CacheAlbums);
        }

        private async Task<IDictionary<int, AlbumViewModel>> CacheAlbums()
        {
            var dict = new Dictionary<int, AlbumViewModel>();
            // Both loads are awaited before taking the lock, since await cannot appear inside a
            // lock block.
            var albumsDb = await _albumDataAccess.GetAll();
            var multipleAlbumArtists = await _albumDataAccess.GetMultipleAlbumArtists();
            var albumsList = albumsDb.ToViewModels().ToList();
            
            lock (_lock)
            {
                var multipleAlbumArtistsList = multipleAlbumArtists.ToList();

                foreach (var album in albumsList)
                {
                    var currentAlbumId = album.Id;
                    // The Where is deferred and runs over the already materialised list each time
                    // AlbumArtists is enumerated; it captures the local copy of the id.
                    album.AlbumArtists = multipleAlbumArtistsList.Where(a => a.AlbumId == currentAlbumId);
                    try
                    {
                        // A duplicate album id makes Add throw; the error is logged and the first
                        // album with that id is kept.
                        dict.Add(album.Id, album);
                    }
                    catch (Exception e)
                    {
                        _logger.Error($"Unable to add album to dictionary. Album id: {currentAlbumId}.", e);
                    }

                }
            }

            return dict;
        }

        #endregion

        #region Public Methods

        public void Invalidate()
        {
            _cacheProvider.Invalidate(CacheKey);
        }

        #endregion
    }
}
