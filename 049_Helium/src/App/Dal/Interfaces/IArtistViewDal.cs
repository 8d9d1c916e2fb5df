/*
 * Declares the artist view's data operations. Id lookups work by name, genre, style, filter,
 * relation and detail ids. Other members create, rename, merge and update artists, handle
 * countries and relations between artists, and return statistics. Batch saves report progress.
 * Most reads are asynchronous, and several have synchronous twins.
 */
using System.Collections;
using System.Data;
using System.Data.Common;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Abstractions.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories.Sql;
using ZalreLia.Abstractions.Models;
using BrateRix.Abstractions.Entities.Enums;
using System.Text.Json;
using Helium.Dal.Core.Exceptions;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Interfaces
{
    /// <summary>
    /// The artist view's data access (ArtistViewRepository).
    /// </summary>
    public interface IArtistViewDal
    {
        /// <summary>
        /// Callers can read the configured database type and the LikeCommand string without running
        /// a query.
        /// </summary>
        DatabaseTypes DatabaseType { get; }
        string LikeCommand { get; }
        Task<List<HeliumCountry>> CountriesAsync();
        Task<int> GetArtistIdAsync(string artist);
        Task<List<int>> GetArtistIdsAsync(string sqlArg, bool isOptimized = false);
        Task<List<int>> GetSimilarArtistIdsAsync(int artistId, HeliumRelationTypes relationTypes);
        void UpdateArtistPicturePath(int artistId, string newPath);
        void SetArtistFavourite(int artistId, bool isFavourite);
        string GetBiography(int artistId);
        /// <summary>
        /// Relations are added and deleted with two relation types at once, passed as relation1 and
        /// relation2.
        /// </summary>
        Task DeleteRelationsAsync(int artistId, HeliumRelationTypes relation1, HeliumRelationTypes relation2);
        Task AddRelationsAsync(int artistId, int memberId, HeliumRelationTypes relation1, HeliumRelationTypes relation2);
        void UpdateArtistInformation(HeliumArtist artist);
        /// <summary>
        /// CreateCountry and GetCountryId both take a country name and return an int id.
        /// </summary>
        int CreateCountry(string country);
        int GetCountryId(string country);
        Task<int> CreateArtistAsync(string name);
        Task<List<ArtistPlaysStatisticsItem>> ArtistPlaysStatisticsItemsAsync(HeliumArtist artist);
        Task<List<TextItem>> GetArtistOverallStatisticsAsync(HeliumArtist artist);
        Task<List<int>> GetArtistsForGenreAsync(int genreId);
        Task<List<int>> GetArtistsForGenreStyleAsync(int styleId);
        Task<HashSet<int>> GetFilteredArtistIdsAsync(string filter);
        /// <summary>
        /// Options are nullable here, so a null can be returned and a null can be passed to the
        /// save.
        /// </summary>
        BackgroundPictureOptions? GetBackgroundPictureOptions(int id);
        void SaveBackgroundPictureOptions(BackgroundPictureOptions? options, int artistId);
        /// <summary>
        /// Takes and returns HashSet&lt;int&gt;, so neither side holds duplicate ids.
        /// </summary>
        Task<HashSet<int>> GetArtistIdsFromDetailIdsAsync(HashSet<int> ids);
        void RenameArtist(int artistId, string newName);
        /// <summary>
        /// Merging takes the old id, the new id and the new name together.
        /// </summary>
        Task MergeArtistWithArtist(int oldId, int newId, string newName);
        Task DeduplicateArtistRelationsAsync(int artistId);
        Task<List<HeliumGenre>> GenresFromArtistAsync(int artistId);
        Task<List<HeliumArtist>> GetAllAlbumArtistsAsync();
        Task<Dictionary<int, List<int>>> GetAlbumArtistMapperAsync();
        Task<Dictionary<int, List<string>>> GetAlbumArtistCommandsAsync();
        void UpdateArtistInformationLite(HeliumArtist? artist);
        void UpdateArtistsFromScript(List<HeliumArtist> artists);
        /// <summary>
        /// RelationLetters and RelationsForLetter each have a synchronous twin with the same
        /// result. RelationsForLetter returns name and count pairs.
        /// </summary>
        Task<List<string>> RelationLetters();
        List<string> RelationLettersSync();
        Task<List<(string name, int count)>> RelationsForLetter(string letter);
        List<(string name, int count)> RelationsForLetterSync(string letter);
        Task<HeliumArtistRelations> GetArtistRelationsAsync(int artistId);
        HeliumArtistRelations GetArtistRelationsSync(int artistId);
        Task<List<int>> GetArtistsByRelationType(int artistId, HeliumRelationTypes relationType);
        List<int> GetArtistsByRelationTypeSync(int artistId, HeliumRelationTypes relationType);
        Task<Dictionary<int, HashSet<int>>> GetAllCrossTracks();
        Task UpdateArtistRatings(Dictionary<int, int> artistRatings, int userId);
        Task CreateMissingCountries(IEnumerable<string> countries);
        /// <summary>
        /// Takes the edited artist contents with the artist cache and returns a list of strings.
        /// </summary>
        Task<List<string>> UpdateRelationsForArtist(OriginalArtistContents data, IHeliumArtistCache artistCache);
        Task UpdateSortOrderInTblArtistXDetail(int artistId, string newSortOrder);
        Task<List<int>> GetDetailIdsFromArtistXDetailByArtistId(int artistId);
        /// <summary>
        /// progressAction takes two ints and is passed along with the whole list of artists and the
        /// cache.
        /// </summary>
        Task<List<string>> SaveAllArtistChanges(List<OriginalArtistContents> artists, IHeliumArtistCache artistCache, Action<int, int> progressAction);
    }
}
