using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Classes;
using Helium.App.Models.Types;

namespace Helium.Business.Interfaces
{
    /// <summary>
    /// The artists of the library as the desktop's artist pages browse and edit them: the artist caches, relations,
    /// countries and the artist's own data.
    /// </summary>
    public interface IArtistViewBusiness
    {
        void CacheAllArtistPictures();

        /// <summary>
        /// Receives progress texts while the artists load at start.
        /// </summary>
        Action<string> SplashUpdateAction { get; set; }

        Task GetAllArtistsStartupAsync(bool clearCache);
        void CacheAllArtists();
        Task CacheAllAlbumArtistsAsync();
        void CacheAllAlbumArtists();
        Task CacheAllAlbumArtistsMappingsAsync();
        void CacheAllAlbumArtistsMappings();
        void RecacheArtists(List<string> artistNames);
        Task RecacheArtistsAsync(List<string> artistNames);

        HeliumArtist GetArtistByIdFromCache(int artistId);
        HeliumArtist GetArtistByNameFromCache(string artistName);
        int ArtistIdByNameFromCache(string artistName);
        List<HeliumArtist> GetArtistsFromCache(string searchText);
        Task<List<HeliumArtist>> GetAllArtists();
        Task<HeliumArtist> GetSpecificArtist(string artistName);
        /// <summary>
        /// The artist as the library holds it now (not the cache): one item, or none when it no longer exists.
        /// </summary>
        Task<List<HeliumArtist>> GetSpecificArtist(int artistId);
        HeliumArtist GetSpecificAlbumArtist(int artistId);
        Task<HeliumArtist> GetSpecificArtistNoDetailAsync(int artistId);
        string GetBiography(int artistId, bool useCache);
        BackgroundPictureOptions GetBackgroundPictureOptions(int artistId);
        void SaveBackgroundPictureOptions(BackgroundPictureOptions options, int artistId);

        Task<List<HeliumCountry>> CountriesAsync();
        int EnsureCountry(string country);
        Task CreateMissingCountries(IEnumerable<string> countries);
        Task<int> CreateArtistAsync(string artistName);
        void UpdateArtistInformation(HeliumArtist artist);
        void RenameArtist(int artistId, string newName);
        Task UpdateRelationsForArtist(string artistName, OriginalArtistContents contents, IHeliumArtistCache artistCache);
        Task<List<string>> SaveAllArtistChanges(List<OriginalArtistContents> artists, IHeliumArtistCache artistCache, Action<int, int> progressAction);
        Task UpdateSortOrderInTblArtistXDetail(int artistId, string sortOrder);
        Task<List<int>> GetDetailIdsFromArtistXDetailByArtistId(int artistId);
        Task<List<HeliumArtist>> GetArtistIdsFromDetailIds(HashSet<int> detailIds, bool fromCache);
        Task MergeDuplicateArtistAsync(int duplicateArtistId, int keepArtistId);

        HeliumArtistRelations GetRelationsForArtist(int artistId);
        Task<HeliumArtistRelations> GetRelationsForArtistAsync(int artistId);
        Task<List<string>> GetArtistRelationNamesAsync(int artistId, HeliumRelationTypes relationType);
        Task<List<int>> SimilarIdsAsync(int artistId, HeliumRelationTypes relationType);
        Task DeleteRelationsAsync(int artistId, HeliumRelationTypes relation1, HeliumRelationTypes relation2);
        Task<List<string>> AddRelationsAsync(int artistId, string relatedArtistName, HeliumRelationTypes relation1, HeliumRelationTypes relation2);

        /// <summary>
        /// Recomputes the given artists' ratings (the mean rating of their tracks in the track
        /// cache) for the user, stores them and sets them on the cached artists; progress is
        /// reported once when done.
        /// </summary>
        Task UpdateArtistRatings(int userId, Action updateProgress, IEnumerable<int> artistIds, IHeliumTracksCache tracksCache, IHeliumArtistCache artistCache);
    }
}
