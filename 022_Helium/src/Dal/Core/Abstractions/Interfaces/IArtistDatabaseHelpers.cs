/*
 * Collects artist data during an add. Existing artists are loaded either from a DbDataReader or
 * from cached (Name, Id, SortOrder) tuples, and new artists, sort orders, biographies and
 * multi-artist links build up in settable collections. CommitChangesAsync does not execute
 * anything itself: it passes each statement and its parameter list to the caller's delegate. Two
 * clear methods reset the gathered data and the lookup data separately.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;

public interface IArtistDatabaseHelpers
{
    List<string> AffectedArtistsList { get; set; }

    Dictionary<string, int> ExistingArtistsList { get; set; }

    Dictionary<string, string> ExistingArtistsSortList { get; set; }

    Dictionary<string, string> ArtistMbidDict { get; set; }

    List<string> NewArtists { get; set; }

    List<string> NewArtistSortOrders { get; set; }

    Dictionary<string, string> Biographies { get; set; }

    Task PopulateExistingArtistsAsync(DbDataReader reader);

    void PopulateExistingArtistsFromCache(IEnumerable<(string Name, int Id, string SortOrder)> artists);

    void ClearData();

    void ClearArtistLookupData();

    void AddMultipleArtistsToDatabaseFromAdd(int detailId, MultipleArtists multipleArtists);

    List<MultipleArtistHolder> MultipleArtistHolder { get; set; }
    Task CommitChangesAsync(System.Func<string, List<DatabaseParameter>, Task> execAction);
}
