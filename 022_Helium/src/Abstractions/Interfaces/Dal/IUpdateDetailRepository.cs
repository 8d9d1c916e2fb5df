/*
 * Contract for a detail-update run that gathers state as it goes: added file items, affected album
 * and subtrack ids, deleted ids and artists, and pictures found in tags. Items are updated by
 * detail id, by file name or from a cache file. Other calls act on what has been gathered, linking
 * genres, labels, ratings, album artists and cross-artist entries, while ClearStaticData and
 * ResetGenres reset the collected state.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IUpdateDetailRepository
    {
        List<AddFileItem> AddedFileItems { get; }
        HashSet<int> AffectedAlbumIds { get; }
        List<int> DeletedIds { get; }
        List<int> AffectedSubtrackIds { get; }
        void SetAffectedAlbumIds(HashSet<int> affectedAlbums);
        void CreateGenreEntries();
        void CreateLabelEntries();
        void AddRatings();
        void UpdateAlbumNamesForAffectedAlbums();
        void UpdateAffectedAlbums();
        void UpdateAffectedArtists(int detailId);
        /// <summary>
        /// The caller passes a function that maps an artist string to its id, and updateArtists
        /// defaults to true.
        /// </summary>
        void UpdateItemByCache(string cacheFile, string fullFilename, int detailId, System.Func<string, int> getArtistIdFunc, bool updateArtists = true);
        Task UpdateArtistInformation();
        void UpdateAffectedArtistsFromSubtrack(int detailId);
        void UpdateItemByFilename(string fullFilename);
        void AddFoundPictures();
        void ClearStaticData();
        void DeleteBoundGenresAndLabels();
        void ResetGenres();
        List<AddAlbumItem> FoundPicturesFromTags { get; }
        HashSet<string> GetAffectedArtists(int detailId);
        void RemoveTracksInBatch(List<int> idList);
        void DeleteMultipleArtists(int detailId);
        /// <summary>
        /// Both UpdateAffectedAlbums and AddAlbumsCrossArtists come in two forms, one taking
        /// explicit album ids and one with no parameters.
        /// </summary>
        void UpdateAffectedAlbums(IEnumerable<int> albumIds);
        HashSet<string> DeletedArtists { get; }
        Task AddAllIdRefs();
        void EnsureAlbumArtists();
        void AddAlbumsCrossArtists();
        void AddAlbumsCrossArtists(IEnumerable<int> albumIds);
        string GetAlbumArtistFromDetail(int albumId, IDbConnection con, DatabaseTypes databaseType);
        void HousekeepGenresAndLabels();
        void AddAffectedAlbumid(int albumId);

    }
}
