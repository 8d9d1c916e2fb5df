/*
 * Serves the album view from in-memory caches that are filled at start-up and kept in step after
 * edits. GetAllAlbumsStartupAsync loads every album and derives its genres from TracksCache, so
 * TracksCache must be filled first or every album gets an empty genre. It then fills the
 * collection, collection-map and review caches. Writes go to the DAL and then patch the cached
 * object, so readers see the change without a reload. Most lookups return only albums present in
 * the cache and silently drop other ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Dal.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business.Caches;
using Helium.Business.Interfaces;
using Helium.Models;

namespace Helium.Business
{
    /// <summary>
    /// The album view over the album repositories (049) and the album caches. The album cache it is given is the one
    /// the older business classes reach through AlbumCache.
    /// </summary>
    public class AlbumViewBusiness : IAlbumViewBusiness
    {
        private readonly IAlbumViewDal _dal;
        private readonly IAlbumRepository _albumRepository;
        private readonly IHeliumAlbumCache _albumCache;
        private readonly IAlbumCollectionCache _collectionCache;
        private readonly IAlbumCollectionMapCache _collectionMapCache;
        private readonly IHeliumAlbumReviewCache _reviewCache;
        private readonly Helium.Abstractions.Interfaces.Helpers.IPictureCache _pictureCache;

        public AlbumViewBusiness(IAlbumViewDal dal, IAlbumRepository albumRepository, IHeliumAlbumCache albumCache,
            IAlbumCollectionCache collectionCache, IAlbumCollectionMapCache collectionMapCache, IHeliumAlbumReviewCache reviewCache,
            Helium.Abstractions.Interfaces.Helpers.IPictureCache pictureCache)
        {
            _pictureCache = pictureCache;
            _dal = dal;
            _albumRepository = albumRepository;
            _albumCache = albumCache;
            _collectionCache = collectionCache;
            _collectionMapCache = collectionMapCache;
            _reviewCache = reviewCache;
            // Assigned on every construction, so the last instance built decides what the static
            // readers see.
            AlbumCache.Cache = albumCache;
        }

        /// <summary>
        /// Optional; each start-up step reports its stage name through it when set.
        /// </summary>
        public Action<string> SplashUpdateAction { get; set; }

        /// <summary>
        /// The thumbnails of every album picture of the library, made in the picture cache (start-up, when the cache
        /// is new). A picture that cannot be read keeps the default image.
        /// </summary>
        public void CacheAllAlbumPictures()
        {
            SplashUpdateAction?.Invoke("Album pictures");
            foreach (var item in _albumCache.Data.Values)
            {
                // Missing or unset files are skipped before the try, so only failures while
                // reading or caching reach the catch.
                if (string.IsNullOrEmpty(item.AlbumPicturePath) || !System.IO.File.Exists(item.AlbumPicturePath))
                    continue;

                try
                {
                    _pictureCache.CreateImageCache(item.AlbumPicturePath, item.AlbumId, Helium.Abstractions.Interfaces.Helpers.ImageCacheType.Album);
                }
                catch (Exception)
                {
                    // An unreadable picture: the default image stays.
                }
            }
        }

        /// <summary>
        /// Loads every album of the active user into the cache, then the collections, the collection map and the
        /// ids of albums with a review.
        /// </summary>
        public async Task GetAllAlbumsStartupAsync()
        {
            SplashUpdateAction?.Invoke("Albums");
            // Every album is fetched before the cache is cleared, so a failed fetch leaves the old
            // cache in place.
            var albums = await _albumRepository.GetAlbumsAllAsync();
            SetAlbumGenres(albums);
            _albumCache.Clear();
            foreach (var album in albums)
                _albumCache.Add(album);

            // The collection, map and review caches are replaced one after another, only after the
            // album cache is refilled.
            _collectionCache.Assign(await _dal.GetAlbumCollectionsAsync());
            _collectionMapCache.Assign(await _dal.AlbumCollectionMapAsync());
            _reviewCache.Assign(await _dal.GetAlbumReviewIdsAsync());
        }

        public void CacheAllAlbums()
        {
            // Runs the async load on the thread pool and blocks until it ends, so the awaits
            // inside never need the blocked calling thread.
            Task.Run(GetAllAlbumsStartupAsync).GetAwaiter().GetResult();
        }

        public void RecacheAlbums(List<int> albumIds)
        {
            Task.Run(() => RecacheAlbumsAsync(albumIds)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Reloads the given albums; an id no longer in the library leaves the cache.
        /// </summary>
        public async Task RecacheAlbumsAsync(List<int> albumIds)
        {
            // A null or empty list does nothing.
            if (albumIds == null || albumIds.Count == 0)
                return;

            // Duplicates are dropped so each album is queried, removed and re-added once.
            var ids = albumIds.Distinct().ToList();
            // The ids go in as a comma list, e.g. 4,9,12, and the filter limits the rating join to
            // the active user.
            var albums = await _albumRepository.GetAlbumsAsync(string.Join(",", ids),
                "tblAlbumRating.User_ID = " + HeliumGlobal.Instance.ActiveUserId);
            SetAlbumGenres(albums);
            // Every requested id leaves the cache first, and only albums that were found come
            // back, so a deleted album ends up absent rather than stale.
            foreach (var id in ids)
                _albumCache.Remove(id);
            foreach (var album in albums)
                _albumCache.Add(album);
        }

        /// <summary>
        /// Sets each album's AlbumGenre to the genres of its cached tracks, as the album page lists them, joined by ';'.
        /// </summary>
        private static void SetAlbumGenres(List<HeliumAlbum> albums)
        {
            // Tracks are sorted by disc and track before grouping, so an album's genres follow
            // track order; tracks with no genre are skipped.
            var genres = TracksCache.Tracks.Values.Where(t => !string.IsNullOrEmpty(t.Genre))
                .OrderBy(t => t.CurrentCd).ThenBy(t => t.CurrentTrack).ToLookup(t => t.AlbumId, t => t.Genre);
            foreach (var album in albums)
                album.AlbumGenre = string.Join(";", genres[album.AlbumId].SelectMany(g => g.Split(';')).Select(g => g.Trim())
                    .Where(g => g.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase));
        }

        public HeliumAlbum AlbumFromCache(int albumId) => _albumCache.GetById(albumId);

        /// <summary>
        /// Returns a one-item list or an empty one and never reads the database.
        /// </summary>
        public Task<List<HeliumAlbum>> GetSpecificAlbum(int albumId) =>
            Task.FromResult(_albumCache.Exists(albumId) ? new List<HeliumAlbum> { _albumCache.GetById(albumId) } : new List<HeliumAlbum>());

        /// <summary>
        /// Keeps the order of albumIds and skips ids that are not cached.
        /// </summary>
        public Task<List<HeliumAlbum>> GetAlbumsFromAlbumids(IEnumerable<int> albumIds) =>
            Task.FromResult(albumIds.Where(_albumCache.Exists).Select(_albumCache.GetById).ToList());

        /// <summary>
        /// The artist's album ids come from the DAL, but only cached albums are returned.
        /// </summary>
        public List<HeliumAlbum> GetAlbumsFromArtistSync(HeliumArtist artist) =>
            _dal.GetAlbumsFromArtistSync(artist.ArtistId).Where(_albumCache.Exists).Select(_albumCache.GetById).ToList();

        /// <summary>
        /// Albums whose name or album artist holds the text, ignoring case; an empty text gives every album.
        /// </summary>
        public Task<List<HeliumAlbum>> GetAlbumsFromCacheAsync(string searchText)
        {
            // The filter runs on the thread pool and matches with the current culture, ignoring
            // case.
            return Task.Run(() => _albumCache.Data.Values
                .Where(a => string.IsNullOrEmpty(searchText)
                            || (a.AlbumName ?? string.Empty).Contains(searchText, StringComparison.CurrentCultureIgnoreCase)
                            || (a.AlbumArtist ?? string.Empty).Contains(searchText, StringComparison.CurrentCultureIgnoreCase))
                .ToList());
        }

        public List<HeliumAlbum> GetAlbumsFromCacheWithExclusion(IEnumerable<int> excludedAlbumIds = null)
        {
            // A null exclusion list excludes nothing.
            var excluded = excludedAlbumIds == null ? new HashSet<int>() : new HashSet<int>(excludedAlbumIds);
            return _albumCache.Data.Values.Where(a => !excluded.Contains(a.AlbumId)).ToList();
        }

        /// <summary>
        /// The album's cached tracks by disc and track number.
        /// </summary>
        public List<HeliumTrack> GetTracksForAlbum(int albumId) =>
            TracksCache.Tracks.Values.Where(t => t.AlbumId == albumId).OrderBy(t => t.CurrentCd).ThenBy(t => t.CurrentTrack).ToList();

        public (string barcode, string catalogNumber) GetBarcodeAndCatNoForAlbum(HeliumAlbum album)
        {
            var tracks = GetTracksForAlbum(album.AlbumId);
            // The first non-empty Isrc in disc and track order becomes the barcode, and the first
            // non-empty CatalogNumber becomes the catalogue number; each is empty when no track
            // has one.
            var barcode = tracks.Select(t => t.Isrc).FirstOrDefault(x => !string.IsNullOrEmpty(x)) ?? string.Empty;
            var catalogNumber = tracks.Select(t => t.CatalogNumber).FirstOrDefault(x => !string.IsNullOrEmpty(x)) ?? string.Empty;
            return (barcode, catalogNumber);
        }

        /// <summary>
        /// Removes the album's tracks from the play queue, the album, its tracks and their ids from
        /// the library and the caches, recaches the album's artists and, with deleteFromDisk, sends
        /// its files to the recycle bin (each failure goes to errorAction). True when the play
        /// queue held one of the tracks, so the caller stops playback.
        /// </summary>
        public async Task<bool> DeleteAlbum(int albumId, IPlayQueueBusiness playQueueBusiness, IArtistViewBusiness artistViewBusiness,
            ITrackViewBusiness trackViewBusiness, bool deleteFromDisk, Action<string> errorAction, Helium.Abstractions.Interfaces.IConnectionProps connectionProps)
        {
            // The tracks come from the track cache, so only cached tracks are dequeued, deleted
            // and removed from disk.
            List<HeliumTrack> tracks = GetTracksForAlbum(albumId);
            List<string> artists = tracks.Select(t => t.Artist).Where(a => !string.IsNullOrEmpty(a)).Distinct().ToList();
            // The album artist is added to the track artists; duplicates are removed when the list
            // is passed to the recache.
            if (!string.IsNullOrEmpty(_albumCache.GetById(albumId)?.AlbumArtist)) artists.Add(_albumCache.GetById(albumId).AlbumArtist);

            // This runs first, and its result becomes the method's return value.
            bool inPlayQueue = playQueueBusiness.RemoveItemsByDetailId(tracks);

            // The cache entries are removed only after the database delete returns; if it throws,
            // the caches and files stay untouched.
            await _dal.DeleteAlbum(albumId, tracks);
            foreach (HeliumTrack track in tracks) TracksCache.Tracks.Remove(track.DetailId);
            _albumCache.Remove(albumId);
            await artistViewBusiness.RecacheArtistsAsync(artists.Distinct().ToList());

            // Disk deletion comes after the library and caches are updated; each file that fails
            // is reported through errorAction and the loop continues.
            if (deleteFromDisk)
            {
                foreach (HeliumTrack track in tracks)
                {
                    try
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(track.FullFilename,
                            Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
                            Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                    }
                    catch (Exception ex)
                    {
                        errorAction?.Invoke($"{track.FullFilename}: {ex.Message}");
                    }
                }
            }

            return inPlayQueue;
        }

        public string GetAlbumPictureFile(int albumId) => _albumCache.GetById(albumId)?.AlbumPicturePath;

        public async Task UpdateAlbumRatings(int userId, Action updateProgress, IEnumerable<int> albumIds)
        {
            var ratings = new Dictionary<int, int>();
            foreach (var albumId in albumIds)
            {
                var tracks = GetTracksForAlbum(albumId);
                // The average of the track ratings is truncated to int and passed to
                // HeliumHelpers.GetAlbumRating; for example, ratings 3, 4 and 4 average 3.67 and
                // pass 3. An album with no cached tracks gets 0.
                var rating = tracks.Count == 0 ? 0 : Helium.Dal.Core.Helpers.HeliumHelpers.GetAlbumRating((int)tracks.Average(t => t.Rating));
                ratings[albumId] = rating;
                var album = _albumCache.GetById(albumId);
                if (album != null)
                {
                    // The cached album changes before the database write, so the cache already
                    // shows the new rating if UpdateAlbumRatings then fails.
                    album.Rating = (byte)rating;
                }
            }

            // All ratings are written in one call, and updateProgress fires once at the end rather
            // than per album.
            await _dal.UpdateAlbumRatings(ratings, userId);
            updateProgress?.Invoke();
        }

        public BackgroundPictureOptions GetBackgroundPictureOptions(int id) => _dal.GetBackgroundPictureOptions(id);

        public void SetAlbumFavourite(int albumId, bool isFavourite)
        {
            _dal.SetAlbumFavourite(albumId, isFavourite);
            var album = _albumCache.GetById(albumId);
            if (album != null)
                album.IsFavourite = isFavourite;
        }

        public void UpdateItemType(int albumId, byte itemType)
        {
            _dal.UpdateItemType(albumId, itemType);
            var album = _albumCache.GetById(albumId);
            if (album != null)
                album.ItemType = itemType;
        }

        public string GetAlbumReview(int albumId) => _dal.GetAlbumReview(albumId);

        public Task UpdateAlbumReview(int albumId, string review)
        {
            return Task.Run(() =>
            {
                _dal.UpdateAlbumReview(albumId, review);
                // Marks the album in the review cache once the text has been stored.
                _reviewCache.AlbumReviews.Add(albumId);
            });
        }

        /// <summary>
        /// Reads the album collections and which albums each holds into their caches (start-up).
        /// </summary>
        public async Task PopulateAlbumCollectionsAsync()
        {
            _collectionCache.Assign(await _dal.GetAlbumCollectionsAsync());
            _collectionMapCache.Assign(await _dal.AlbumCollectionMapAsync());
        }

        /// <summary>
        /// Built afresh on every read from the collection cache, with the key as id and the value
        /// as display name.
        /// </summary>
        public List<AlbumCollectionItem> AlbumCollectionItems =>
            _collectionCache.AlbumsCollections.Select(x => new AlbumCollectionItem { Id = x.Key, DisplayName = x.Value }).ToList();

        /// <summary>
        /// The map is keyed by collection id, each entry holding its album ids; an unknown
        /// collection gives false.
        /// </summary>
        public bool AlbumIsContainedInCollection(int albumId, int collectionId) =>
            _collectionMapCache.AlbumCollectionMap.TryGetValue(collectionId, out var albums) && albums.Contains(albumId);

        public async Task<List<HeliumAlbum>> AlbumsInCollectionAsync(int collectionId)
        {
            // The ids come from the DAL, and ids missing from the album cache are dropped.
            var ids = await _dal.AlbumsFromCollectionAsync(collectionId);
            return ids.Where(_albumCache.Exists).Select(_albumCache.GetById).ToList();
        }

        public async Task<bool> AddAlbumToCollectionAsync(int collectionId, int albumId)
        {
            // The map is patched only when the DAL reports the album added. A missing collection
            // entry is created, and an id already present is not added twice.
            var added = await _dal.AddAlbumToCollectionAsync(collectionId, albumId);
            if (added)
            {
                if (!_collectionMapCache.AlbumCollectionMap.TryGetValue(collectionId, out var albums))
                    _collectionMapCache.AlbumCollectionMap[collectionId] = albums = new List<int>();
                if (!albums.Contains(albumId))
                    albums.Add(albumId);
            }

            return added;
        }

        public void RemoveAlbumFromCollection(int collectionId, int albumId)
        {
            _dal.RemoveAlbumFromCollection(collectionId, albumId);
            // Removing from an unknown collection leaves the map unchanged.
            if (_collectionMapCache.AlbumCollectionMap.TryGetValue(collectionId, out var albums))
                albums.Remove(albumId);
        }
    
        public Task<List<AlbumReleaseYear>> YearsAsync() => _dal.YearsAsync();

        public Task<List<AlbumReleaseType>> ReleaseTypesAsync() => _dal.ReleaseTypesAsync();

        public List<int> GetSuggestedAlbums(HeliumAlbum album) => _dal.GetSuggestedAlbums(album);

        public Task<List<int>> GetAlbumsForGenreAsync(int genreId) => _dal.GetAlbumsForGenreAsync(genreId);

        public Task<List<int>> GetAlbumsForGenreStyleAsync(int styleId) => _dal.GetAlbumsForGenreStyleAsync(styleId);

        public Task<List<int>> GetAlbumsFromYearAsync(int year) => _dal.GetAlbumsFromYearAsync(year);

        public Task<List<int>> GetAlbumIdsFromSearchAsync(string expr) => _dal.GetAlbumIdsFromSearchAsync(expr);

        public Task<List<int>> GetAlbumIdsAsync(string sqlArg) => _dal.GetAlbumIdsAsync(sqlArg);

        /// <summary>Stores the album's picture file and puts it on the cached album.</summary>
        public void UpdateAlbumPicturePath(int albumId, string newPath)
        {
            // The DAL write comes first; the cached album changes only after it returns.
            _dal.UpdateAlbumPicturePath(albumId, newPath);
            var album = _albumCache.GetById(albumId);
            if (album != null) album.AlbumPicturePath = newPath;
        }

        /// <summary>Deletes the album and its tracks from the library and drops it from the album cache.</summary>
        public async Task DeleteAlbumAsync(int albumId, List<HeliumTrack> tracks)
        {
            await _dal.DeleteAlbum(albumId, tracks);
            // Recaching the deleted id removes it from the album cache, because the reload returns
            // no album for it.
            await RecacheAlbumsAsync(new List<int> { albumId });
        }

        public Task<int> CreateNewAlbumCollectionAsync(string name) => _dal.CreateNewAlbumCollectionAsync(name);

        /// <summary>
        /// Both this and GetTotalHoursListenedAsync read the active user at call time.
        /// </summary>
        public Task<Dictionary<int, DateTime>> GetLastPlayedPerAlbumAsync() => _dal.GetLastPlayedPerAlbumAsync(HeliumGlobal.Instance.ActiveUserId);

        public Task<GenreInsightsResult> GetGenreInsightsAsync(int topN) => _dal.GetGenreInsightsAsync(topN);

        public Task<double> GetTotalHoursListenedAsync() => _dal.GetTotalHoursListenedAsync(HeliumGlobal.Instance.ActiveUserId);
    }
}
