using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;

namespace Helium.Business
{
    /// <summary>
    /// The artist view over the artist repositories (049) and the artist caches.
    /// </summary>
    public class ArtistViewBusiness : IArtistViewBusiness
    {
        private readonly IArtistViewDal _dal;
        private readonly IArtistRepository _artistRepository;
        private readonly IHeliumArtistCache _artistCache;
        private readonly IHeliumAlbumArtistMapperCache _albumArtistMapperCache;
        private readonly Helium.Abstractions.Interfaces.Helpers.IPictureCache _pictureCache;

        public ArtistViewBusiness(IArtistViewDal dal, IArtistRepository artistRepository, IHeliumArtistCache artistCache,
            IHeliumAlbumArtistMapperCache albumArtistMapperCache, Helium.Abstractions.Interfaces.Helpers.IPictureCache pictureCache)
        {
            _pictureCache = pictureCache;
            _dal = dal;
            _artistRepository = artistRepository;
            _artistCache = artistCache;
            _albumArtistMapperCache = albumArtistMapperCache;
            ArtistCache.Cache = artistCache;
        }

        public Action<string> SplashUpdateAction { get; set; }

        /// <summary>
        /// The thumbnails of every artist picture of the library, made in the picture cache (start-up, when the cache
        /// is new). A picture that cannot be read keeps the default image.
        /// </summary>
        public void CacheAllArtistPictures()
        {
            SplashUpdateAction?.Invoke("Artist pictures");
            foreach (var item in _artistCache.Data.Values)
            {
                if (string.IsNullOrEmpty(item.ArtistPicturePath) || !System.IO.File.Exists(item.ArtistPicturePath))
                    continue;

                try
                {
                    _pictureCache.CreateImageCache(item.ArtistPicturePath, item.ArtistId, Helium.Abstractions.Interfaces.Helpers.ImageCacheType.Artist);
                }
                catch (Exception)
                {
                    // An unreadable picture: the default image stays.
                }
            }
        }

        // The repository binds @userid to the active user.
        private const string UserCondition = "tblArtistRating.User_ID = @userid";

        /// <summary>
        /// Loads the artists of the active user into the cache, emptied first when clearCache is set.
        /// </summary>
        public async Task GetAllArtistsStartupAsync(bool clearCache)
        {
            SplashUpdateAction?.Invoke("Artists");
            var artists = await _artistRepository.GetArtistsAsync(UserCondition);
            if (clearCache)
                _artistCache.Clear();
            foreach (var artist in artists)
            {
                _artistCache.Remove(artist.ArtistId);
                _artistCache.Add(artist);
            }
        }

        public void CacheAllArtists() => Task.Run(() => GetAllArtistsStartupAsync(true)).GetAwaiter().GetResult();

        /// <summary>
        /// Adds the album artists that are not cached yet (album artists of no track have no rating row).
        /// </summary>
        public async Task CacheAllAlbumArtistsAsync()
        {
            foreach (var artist in await _dal.GetAllAlbumArtistsAsync())
            {
                if (!_artistCache.Exists(artist.ArtistId))
                    _artistCache.Add(artist);
            }
        }

        public void CacheAllAlbumArtists() => Task.Run(CacheAllAlbumArtistsAsync).GetAwaiter().GetResult();

        public async Task CacheAllAlbumArtistsMappingsAsync()
        {
            _albumArtistMapperCache.Assign(await _dal.GetAlbumArtistMapperAsync(), await _dal.GetAlbumArtistCommandsAsync());
        }

        public void CacheAllAlbumArtistsMappings() => Task.Run(CacheAllAlbumArtistsMappingsAsync).GetAwaiter().GetResult();

        public void RecacheArtists(List<string> artistNames) => Task.Run(() => RecacheArtistsAsync(artistNames)).GetAwaiter().GetResult();

        /// <summary>
        /// Reloads the named artists; a name no longer in the library leaves the cache.
        /// </summary>
        public async Task RecacheArtistsAsync(List<string> artistNames)
        {
            if (artistNames == null || artistNames.Count == 0)
                return;

            foreach (var name in artistNames.Distinct())
            {
                var cached = GetArtistByNameFromCache(name);
                if (cached != null)
                    _artistCache.Remove(cached.ArtistId);

                var id = await _dal.GetArtistIdAsync(name);
                if (id <= 0)
                    continue;
                var artists = await _artistRepository.GetArtistsAsync("tblArtists.Artist_ID = " + id + " AND " + UserCondition);
                foreach (var artist in artists)
                {
                    _artistCache.Remove(artist.ArtistId);
                    _artistCache.Add(artist);
                }
            }
        }

        public HeliumArtist GetArtistByIdFromCache(int artistId) => _artistCache.GetById(artistId);

        /// <summary>
        /// The artists of the given tracks (detail ids), read from the artist cache or, with <paramref name="fromCache"/>
        /// false, from the library; ids the source does not know are skipped.
        /// </summary>
        public async Task<List<HeliumArtist>> GetArtistIdsFromDetailIds(HashSet<int> detailIds, bool fromCache)
        {
            var result = new List<HeliumArtist>();
            foreach (var artistId in await _dal.GetArtistIdsFromDetailIdsAsync(detailIds))
            {
                var artist = fromCache ? _artistCache.GetById(artistId) : await _artistRepository.GetSpecificArtistNoDetailAsync(artistId);
                if (artist != null) result.Add(artist);
            }
            return result;
        }

        public HeliumArtist GetArtistByNameFromCache(string artistName) =>
            _artistCache.GetItemByExpression(x => string.Equals(x.Value.ArtistName, artistName, StringComparison.CurrentCultureIgnoreCase));

        /// <summary>
        /// -1 when no cached artist has that name.
        /// </summary>
        public int ArtistIdByNameFromCache(string artistName) => GetArtistByNameFromCache(artistName)?.ArtistId ?? -1;

        /// <summary>
        /// Artists whose name holds the text, ignoring case; an empty text gives every artist.
        /// </summary>
        public List<HeliumArtist> GetArtistsFromCache(string searchText) =>
            _artistCache.Data.Values
                .Where(a => string.IsNullOrEmpty(searchText) || (a.ArtistName ?? string.Empty).Contains(searchText, StringComparison.CurrentCultureIgnoreCase))
                .ToList();

        public Task<List<HeliumArtist>> GetAllArtists() => Task.FromResult(_artistCache.Data.Values.ToList());

        /// <summary>
        /// The cached artist of that name, else the artist read from the library (null when there is none).
        /// </summary>
        public async Task<HeliumArtist> GetSpecificArtist(string artistName)
        {
            var artist = GetArtistByNameFromCache(artistName);
            if (artist != null)
                return artist;
            var id = await _dal.GetArtistIdAsync(artistName);
            return id > 0 ? await _artistRepository.GetSpecificArtistNoDetailAsync(id) : null;
        }

        public async Task<List<HeliumArtist>> GetSpecificArtist(int artistId)
        {
            var artist = await _artistRepository.GetSpecificArtistNoDetailAsync(artistId);
            return artist != null ? new List<HeliumArtist> { artist } : new List<HeliumArtist>();
        }

        public HeliumArtist GetSpecificAlbumArtist(int artistId) =>
            _artistCache.GetById(artistId) ?? Task.Run(() => _artistRepository.GetSpecificArtistNoDetailAsync(artistId)).GetAwaiter().GetResult();

        public Task<HeliumArtist> GetSpecificArtistNoDetailAsync(int artistId) => _artistRepository.GetSpecificArtistNoDetailAsync(artistId);

        public string GetBiography(int artistId, bool useCache)
        {
            var cached = useCache ? _artistCache.GetById(artistId) : null;
            return !string.IsNullOrEmpty(cached?.Biography) ? cached.Biography : _dal.GetBiography(artistId);
        }

        public BackgroundPictureOptions GetBackgroundPictureOptions(int artistId) => _dal.GetBackgroundPictureOptions(artistId);

        public void SaveBackgroundPictureOptions(BackgroundPictureOptions options, int artistId) => _dal.SaveBackgroundPictureOptions(options, artistId);

        public Task<List<HeliumCountry>> CountriesAsync() => _dal.CountriesAsync();

        /// <summary>
        /// The country's id, the country being added when the library lacks it; -1 (no country) for an empty name.
        /// </summary>
        public int EnsureCountry(string country)
        {
            if (string.IsNullOrWhiteSpace(country)) return -1;
            var id = _dal.GetCountryId(country);
            return id > 0 ? id : _dal.CreateCountry(country);
        }

        public Task CreateMissingCountries(IEnumerable<string> countries) => _dal.CreateMissingCountries(countries);

        public Task<int> CreateArtistAsync(string artistName) => _dal.CreateArtistAsync(artistName);

        public void UpdateArtistInformation(HeliumArtist artist)
        {
            _dal.UpdateArtistInformation(artist);
            _artistCache.Remove(artist.ArtistId);
            _artistCache.Add(artist);
        }

        /// <summary>
        /// Renames the artist in the library and in the cached artist.
        /// </summary>
        public void RenameArtist(int artistId, string newName)
        {
            _dal.RenameArtist(artistId, newName);
            var cached = _artistCache.GetById(artistId);
            if (cached != null)
                cached.ArtistName = newName;
        }

        /// <summary>
        /// Stores the artist's relation lists (akas, members, similar...) and reloads the artists they name
        /// into the cache.
        /// </summary>
        public async Task UpdateRelationsForArtist(string artistName, OriginalArtistContents contents, IHeliumArtistCache artistCache)
        {
            var toRecache = await _dal.UpdateRelationsForArtist(contents, artistCache);
            toRecache.Add(artistName);
            await RecacheArtistsAsync(toRecache);
        }

        public Task<List<string>> SaveAllArtistChanges(List<OriginalArtistContents> artists, IHeliumArtistCache artistCache, Action<int, int> progressAction) =>
            _dal.SaveAllArtistChanges(artists, artistCache, progressAction);

        public Task UpdateSortOrderInTblArtistXDetail(int artistId, string sortOrder) => _dal.UpdateSortOrderInTblArtistXDetail(artistId, sortOrder);

        public Task<List<int>> GetDetailIdsFromArtistXDetailByArtistId(int artistId) => _dal.GetDetailIdsFromArtistXDetailByArtistId(artistId);

        /// <summary>
        /// Moves the duplicate's tracks and relations to the kept artist (under the kept artist's name) and drops the
        /// duplicate from the cache.
        /// </summary>
        public async Task MergeDuplicateArtistAsync(int duplicateArtistId, int keepArtistId)
        {
            var keep = _artistCache.GetById(keepArtistId) ?? await _artistRepository.GetSpecificArtistNoDetailAsync(keepArtistId);
            await _dal.MergeArtistWithArtist(duplicateArtistId, keepArtistId, keep.ArtistName);
            await _dal.DeduplicateArtistRelationsAsync(keepArtistId);
            _artistCache.Remove(duplicateArtistId);
        }

        public HeliumArtistRelations GetRelationsForArtist(int artistId) => _dal.GetArtistRelationsSync(artistId);

        public Task<HeliumArtistRelations> GetRelationsForArtistAsync(int artistId) => _dal.GetArtistRelationsAsync(artistId);

        /// <summary>
        /// The names of the artists related to the artist in that way (ids not cached are left out).
        /// </summary>
        public async Task<List<string>> GetArtistRelationNamesAsync(int artistId, HeliumRelationTypes relationType)
        {
            var ids = await _dal.GetArtistsByRelationType(artistId, relationType);
            return ids.Where(_artistCache.Exists).Select(id => _artistCache.GetById(id).ArtistName).ToList();
        }

        public Task<List<int>> SimilarIdsAsync(int artistId, HeliumRelationTypes relationType) => _dal.GetSimilarArtistIdsAsync(artistId, relationType);

        public Task DeleteRelationsAsync(int artistId, HeliumRelationTypes relation1, HeliumRelationTypes relation2) =>
            _dal.DeleteRelationsAsync(artistId, relation1, relation2);

        /// <summary>
        /// Relates the named artist to the artist, creating it when the library lacks it; returns the names of the
        /// artists so created, for the caller to recache.
        /// </summary>
        public async Task<List<string>> AddRelationsAsync(int artistId, string relatedArtistName, HeliumRelationTypes relation1, HeliumRelationTypes relation2)
        {
            var created = new List<string>();
            if (string.IsNullOrWhiteSpace(relatedArtistName))
                return created;

            var relatedId = await _dal.GetArtistIdAsync(relatedArtistName);
            if (relatedId <= 0)
            {
                relatedId = await _dal.CreateArtistAsync(relatedArtistName);
                created.Add(relatedArtistName);
            }

            await _dal.AddRelationsAsync(artistId, relatedId, relation1, relation2);
            return created;
        }

        public async Task UpdateArtistRatings(int userId, Action updateProgress, IEnumerable<int> artistIds, IHeliumTracksCache tracksCache, IHeliumArtistCache artistCache)
        {
            var ids = artistIds.ToHashSet();
            var trackRatings = ids.ToDictionary(id => id, _ => new List<int>());
            foreach (var track in tracksCache.Data.Values)
            {
                foreach (var artistId in (track.Artists ?? []).Select(a => a.ArtistId).Distinct())
                {
                    if (trackRatings.TryGetValue(artistId, out var list))
                    {
                        list.Add(track.Rating);
                    }
                }
            }

            var ratings = new Dictionary<int, int>();
            foreach (var (artistId, list) in trackRatings)
            {
                var rating = list.Count == 0 ? 0 : Helium.Dal.Core.Helpers.HeliumHelpers.GetAlbumRating((int)list.Average());
                ratings[artistId] = rating;
                var artist = artistCache.GetById(artistId);
                if (artist != null)
                {
                    artist.Rating = (byte)rating;
                }
            }

            await _dal.UpdateArtistRatings(ratings, userId);
            updateProgress?.Invoke();
        }
    }
}
