/*
 * Declares the artist contract: artist lookups by name or id, reading an artist from a
 * DbDataReader, relation and country maintenance, statistics lists, background picture options,
 * housekeeping, renaming and merging. Most queries return int ids, and some return a HashSet where
 * uniqueness is part of the signature.
 */
using Helium.Abstractions.Types;
using Helium.App.Models.Types;
using Helium.App.Models.Helpers;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace Helium.Dal.Interfaces
{
    public interface IArtistViewDal
    {
        int GetArtistId(string artist);
        List<HeliumArtist> GetArtists(string arg);
        HeliumArtist GetArtistFromReader(DbDataReader reader);
        /// <summary>
        /// isOptimized defaults to false. That default is bound at each call site made through this
        /// interface, so an implementation's own default value never applies to those calls.
        /// </summary>
        List<int> GetArtistIds(string sqlArg, bool isOptimized = false);
        /// <summary>
        /// filteredArtists is a HashSet, so it is used for membership checks, not order.
        /// </summary>
        List<int> GetSimilarArtistIds(int artistId, HeliumRelationTypes relationTypes, HashSet<int> filteredArtists);
        HeliumArtistRelations GetArtistRelations(int artistId);
        void UpdateArtistPicturePath(int albumId, string newPath);
        void SetArtistFavourite(int artistId, bool isFavourite);
        string GetBiography(int artistId);
        List<HeliumCountry> Countries { get; }
        void DeleteRelations(int artistId, HeliumRelationTypes relation1, HeliumRelationTypes relation2);
        void AddRelations(int artistId, int memberId, HeliumRelationTypes relation1, HeliumRelationTypes relation2);
        void UpdateArtistInformation(HeliumArtist artist);
        int CreateCountry(string country);
        int GetCountryId(string country);
        int CreateArtist(string name);
        List<ArtistAlbumStatisticItem> AlbumStatisticItems(HeliumArtist artist);
        List<ArtistPlaysStatisticsItem> ArtistPlaysStatisticsItems(HeliumArtist artist);
        List<TextItem> GetArtistOverallStatistics(HeliumArtist artist);
        List<int> GetArtistsForGenre(int genreId);

        List<int> GetArtistsForGenreStyle(int styleId);

        HashSet<int> GetFilteredArtistIds(string filter);
        BackgroundPictureOptions GetBackgroundPictureOptions(int id);
        void SaveBackgroundPictureOptions(BackgroundPictureOptions options, int id);
        /// <summary>
        /// Takes and returns HashSet&lt;int&gt;, so the input ids are already unique and the result
        /// is unique and unordered.
        /// </summary>
        HashSet<int> GetArtistIdsFromDetailIds(HashSet<int> ids);
        List<int> HousekeepArtists();
        HeliumArtist GetSpecificArtistNoDetail(int artistId);
        void RenameArtist(int artistId, string newName);
        /// <summary>
        /// Returns a Task, so the merge is complete only once the caller awaits it, and any
        /// exception appears at that await.
        /// </summary>
        Task MergeArtistWithArtist(int oldId, int newId, string newName);
    }
}
