using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.App.Models.Types;
using Helium.Models;

namespace Helium.Business.Interfaces
{
    /// <summary>
    /// The albums of the library as the desktop's album pages browse them: the album cache, collections, reviews and
    /// the album's tracks.
    /// </summary>
    public interface IAlbumViewBusiness
    {
        void CacheAllAlbumPictures();

        /// <summary>
        /// Receives progress texts while the albums load at start.
        /// </summary>
        Action<string> SplashUpdateAction { get; set; }

        Task GetAllAlbumsStartupAsync();
        void CacheAllAlbums();
        void RecacheAlbums(List<int> albumIds);
        Task RecacheAlbumsAsync(List<int> albumIds);

        HeliumAlbum AlbumFromCache(int albumId);
        Task<List<HeliumAlbum>> GetSpecificAlbum(int albumId);
        Task<List<HeliumAlbum>> GetAlbumsFromAlbumids(IEnumerable<int> albumIds);
        List<HeliumAlbum> GetAlbumsFromArtistSync(HeliumArtist artist);
        Task<List<HeliumAlbum>> GetAlbumsFromCacheAsync(string searchText);
        List<HeliumAlbum> GetAlbumsFromCacheWithExclusion(IEnumerable<int> excludedAlbumIds = null);
        List<HeliumTrack> GetTracksForAlbum(int albumId);

        /// <summary>
        /// The album's barcode (its tracks' ISRC field, where the album pane stores it) and catalog number: the first
        /// of its tracks that holds one; empty when none does.
        /// </summary>
        (string barcode, string catalogNumber) GetBarcodeAndCatNoForAlbum(HeliumAlbum album);
        string GetAlbumPictureFile(int albumId);
        BackgroundPictureOptions GetBackgroundPictureOptions(int id);

        void SetAlbumFavourite(int albumId, bool isFavourite);
        void UpdateItemType(int albumId, byte itemType);
        string GetAlbumReview(int albumId);
        Task UpdateAlbumReview(int albumId, string review);

        Task PopulateAlbumCollectionsAsync();
        List<AlbumCollectionItem> AlbumCollectionItems { get; }
        bool AlbumIsContainedInCollection(int albumId, int collectionId);
        Task<List<HeliumAlbum>> AlbumsInCollectionAsync(int collectionId);
        Task<bool> AddAlbumToCollectionAsync(int collectionId, int albumId);
        void RemoveAlbumFromCollection(int collectionId, int albumId);
        Task<bool> DeleteAlbum(int albumId, IPlayQueueBusiness playQueueBusiness, IArtistViewBusiness artistViewBusiness,
            ITrackViewBusiness trackViewBusiness, bool deleteFromDisk, Action<string> errorAction, Helium.Abstractions.Interfaces.IConnectionProps connectionProps);

        /// <summary>
        /// Recomputes the given albums' ratings (the mean rating of their tracks) for the user and
        /// stores them; progress is reported once when done.
        /// </summary>
        Task UpdateAlbumRatings(int userId, Action updateProgress, IEnumerable<int> albumIds);
    
        // The album view model's lists and insights (through the album-view repository).
        Task<List<AlbumReleaseYear>> YearsAsync();
        Task<List<AlbumReleaseType>> ReleaseTypesAsync();
        List<int> GetSuggestedAlbums(HeliumAlbum album);
        Task<List<int>> GetAlbumsForGenreAsync(int genreId);
        Task<List<int>> GetAlbumsForGenreStyleAsync(int styleId);
        Task<List<int>> GetAlbumsFromYearAsync(int year);
        Task<List<int>> GetAlbumIdsFromSearchAsync(string expr);
        Task<List<int>> GetAlbumIdsAsync(string sqlArg);
        void UpdateAlbumPicturePath(int albumId, string newPath);
        Task DeleteAlbumAsync(int albumId, List<HeliumTrack> tracks);
        Task<int> CreateNewAlbumCollectionAsync(string name);
        Task<Dictionary<int, DateTime>> GetLastPlayedPerAlbumAsync();
        Task<GenreInsightsResult> GetGenreInsightsAsync(int topN);
        Task<double> GetTotalHoursListenedAsync();
    }
}
