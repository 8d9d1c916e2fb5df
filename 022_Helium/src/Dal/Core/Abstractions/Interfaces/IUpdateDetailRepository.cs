/*
 * Applies detail-table changes and keeps track of what they touch. Affected album ids sit in a
 * HashSet, so adding one twice has no effect; SetAffectedAlbumIds swaps in a whole set. Several
 * async methods take no arguments, so they act on whatever the implementation has gathered, for
 * example added file items or pictures found in tags.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Helium.Abstractions.Types;

public interface IUpdateDetailRepository
{
    List<AddFileItem> AddedFileItems {get;}
    HashSet<int> AffectedAlbumIds { get; }
    List<int> DeletedIds { get; }

    void SetAffectedAlbumIds(HashSet<int> affectedAlbums);

    Task CreateGenreEntriesAsync();

    Task CreateLabelEntriesAsync();

    Task AddRatingsAsync();

    Task UpdateAlbumNamesForAffectedAlbumsAsync();

    Task UpdateAffectedAlbumsAsync();

    Task UpdateAffectedArtistsAsync(int detailId);

    /// <summary>
    /// Artist ids come through getArtistIdFunc, and updateArtists defaults to true.
    /// </summary>
    Task UpdateItemByCacheAsync(string cacheFile, string fullFilename, int detailId, System.Func<string, int> getArtistIdFunc, int bitsPerSample, byte tags, bool updateArtists = true);

    Task UpdateArtistInformation();

    Task UpdateAffectedArtistsFromSubtrackAsync(int detailId);

    Task UpdateItemByFilenameAsync(string fullFilename);

    Task AddFoundPicturesAsync();

    void ClearStaticData();

    Task DeleteBoundGenresAndLabelsAsync();

    void ResetGenres();

    Task HousekeepGenresAndLabelsAsync();
    List<int> AffectedSubtrackIds { get; }

    List<AddAlbumItem> FoundPicturesFromTags { get; }
    Task<HashSet<string>> GetAffectedArtistsAsync(int detailId);

    Task RemoveTracksInBatchAsync(List<int> idList);

    Task DeleteMultipleArtistsAsync(int detailId);

    Task UpdateAffectedAlbumsAsync(IEnumerable<int> albumIds);

    HashSet<string> DeletedArtists {get;}
    Task AddAllIdRefs();

    Task EnsureAlbumArtistsAsync();
    Task AddAlbumsCrossArtistsAsync();
    /// <summary>
    /// Takes the connection and database type from the caller instead of holding them.
    /// </summary>
    Task<string> GetAlbumArtistFromDetailAsync(int albumId, IDbConnection con, DatabaseTypes databaseType);

    void AddAffectedAlbumid(int albumId);
}
