/*
 * Declares the album view's data operations. Lookups return album ids by artist, label, genre,
 * style, year, collection or search text. Per-album members read and update paths, reviews,
 * artists, ratings and display options. Further members manage collections and return listening
 * statistics per user. Several reads come in synchronous and asynchronous pairs.
 */
using Helium.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.App.Dal.Helpers;
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Dal.SQL;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Types;
using Connection = Helium.Dal.Core.Connection;
using ISimilarAlbums = Helium.Abstractions.Interfaces.ISimilarAlbums;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Interfaces
{
    /// <summary>
    /// The album view's data access (AlbumViewRepository).
    /// </summary>
    public interface IAlbumViewDal
    {
        /// <summary>
        /// Optional connection and transaction parameters, both defaulting to null, let a caller
        /// pass its own into this update.
        /// </summary>
        void UpdateAlbumPicturePath(int albumId, string newPath, IDbConnection con = null, IDbTransaction trans = null);
        void UpdateAlbumPath(int albumId, string newPath);
        Task<List<HeliumTrack>> GetTracksForAlbumAsync(int albumId);
        Task<List<int>> GetAlbumIdsAsync(string sqlArg);
        /// <summary>
        /// Synchronous twin of GetAlbumsFromArtistAsync, with the same argument and the same list
        /// of ids.
        /// </summary>
        List<int> GetAlbumsFromArtistSync(int artistId);
        Task<List<int>> GetAlbumsFromArtistAsync(int artistId);
        Task<List<int>> GetAlbumsFromArtistByNameAsync(string albumArtist);
        Task<List<int>> GetAlbumsFromLabelAsync(int labelId);
        Task<IMFileList> GetFileListForAlbumAsync(int albumId, bool existCheck);
        Task<List<HeliumTrack>> GetSubtracksForFileAsync(int parentDetailId);
        Task<List<AlbumReleaseType>> ReleaseTypesAsync();
        Task<List<AlbumReleaseYear>> YearsAsync();
        List<int> GetSuggestedAlbums(HeliumAlbum albums);
        void SetAlbumFavourite(int albumId, bool isFavourite);
        /// <summary>
        /// Deletion takes the album's tracks along with its id.
        /// </summary>
        Task DeleteAlbum(int albumId, List<HeliumTrack> tracks);
        int GetEmptyAlbumid();
        Task<List<int>> GetAlbumsWhereTitleAppearsAsync(string title, string artist, string remix);
        Task<List<string>> LabelsForAlbumAsync(int albumId);
        Task<List<int>> GetAlbumIdsFromSearchAsync(string expr);
        Task<List<TextItem>> GetAlbumsOverallStatisticsAsync(HeliumAlbum album);
        Task<List<int>> GetAlbumsForGenreAsync(int genreId);
        Task<List<int>> GetAlbumsForGenreStyleAsync(int styleId);
        Task<List<int>> GetAlbumsFromYearAsync(int year);
        /// <summary>
        /// Unlike UpdateAlbumPath, this member takes only the id and returns a string.
        /// </summary>
        Task<string> UpdateAlbumPathAsync(int albumId);
        BackgroundPictureOptions GetBackgroundPictureOptions(int id);
        void SaveBackgroundPictureOptions(BackgroundPictureOptions options, int id);
        void UpdateAlbumArtists(string oldName, string newName);
        Task<IEnumerable<int>> GetAlbumsByAlbumArtistAsync(string albumArtist);
        Task<Dictionary<int, string>> GetAlbumCollectionsAsync();
        Task<List<int>> AlbumsFromCollectionAsync(int collectionId);
        List<int> AlbumsFromCollectionSync(int collectionId);
        Task<Dictionary<int, List<int>>> AlbumCollectionMapAsync();
        void RemoveAlbumFromCollection(int collectionid, int albumId);
        /// <summary>
        /// Adding reports a bool, while RemoveAlbumFromCollection returns nothing.
        /// </summary>
        Task<bool> AddAlbumToCollectionAsync(int collectionid, int albumId);
        Task<int> CreateNewAlbumCollectionAsync(string name);
        Task DeleteAlbumCollectionAsync(int id);
        Task RenameAlbumCollectionAsync(int id, string newName);
        string GetAlbumReview(int albumId);
        void UpdateAlbumReview(int albumId, string data);
        Task<HashSet<int>> GetAlbumReviewIdsAsync();
        void HideAlbum(int albumId);
        void ShowAlbum(int albumId);
        Task ChangeAlbumArtistSortOrderAsync(int albumId, string sortOrder);
        Task<MultipleArtists> GetAlbumArtistsForAlbumAsync(int albumId);
        void UpdateAlbumArtistForAlbum(int albumId, MultipleArtists artists);
        void UpdateItemType(int id, byte itemType);
        /// <summary>
        /// Ratings arrive as a dictionary from int to int and are applied for the given userId.
        /// </summary>
        Task UpdateAlbumRatings(Dictionary<int, int> albumRatings, int userId);
        /// <summary>
        /// Returns the concrete Connection type rather than the IConnection interface used
        /// elsewhere.
        /// </summary>
        Connection GetNewConnection();
        Task<Dictionary<int, DateTime>> GetLastPlayedPerAlbumAsync(int userId);
        /// <summary>
        /// topN is 7 when the caller omits it.
        /// </summary>
        Task<GenreInsightsResult> GetGenreInsightsAsync(int topN = 7);
        /// <summary>
        /// These statistics take the user id, so each user's figures are separate.
        /// </summary>
        Task<double> GetTotalHoursListenedAsync(int userId);
        Task<Dictionary<string, double>> GetHoursUnlistenedPerGenreAsync(int userId);
    }
}
