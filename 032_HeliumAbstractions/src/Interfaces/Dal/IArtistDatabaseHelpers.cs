/*
 * Exposes artist collections that stay set between calls: affected, existing (name to id), MBIDs,
 * new names with their sort orders, and biographies. A reader fills the existing set, ClearData
 * resets the state, and several artists can be added for one detail id over a given connection.
 */
using System.Data.Common;
using System.Collections.Generic;

using Helium.Abstractions.Models;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IArtistDatabaseHelpers
    {
        List<string> AffectedArtistsList { get; set; }
        Dictionary<string, int> ExistingArtistsList { get; set; }
        Dictionary<string, string> ArtistMBIDDict { get; set; }
        List<string> NewArtists { get; set; }
        List<string> NewArtistSortOrders { get; set; }
        Dictionary<string,string> Biographies { get; set; }

        void PopulateExistingArtists(DbDataReader reader);
        void ClearData();
        void AddMultipleArtistsToDatabase(int detailId, MultipleArtists multipleArtists, IConnection con);
    }
}
