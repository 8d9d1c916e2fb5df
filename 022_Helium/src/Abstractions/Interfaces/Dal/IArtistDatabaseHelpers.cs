/*
 * Contract for an artist helper that holds state across a batch: existing artists read from a data
 * reader, new artists with their sort orders, biographies, MBIDs and per-detail multi-artist
 * links, which are later written out through CommitChanges.
 */
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IArtistDatabaseHelpers
    {
        List<string> AffectedArtistsList { get; set; }
        Dictionary<string, int> ExistingArtistsList { get; set; }
        Dictionary<string, string> ArtistMBIDDict { get; set; }
        List<string> NewArtists { get; set; }
        List<string> NewArtistSortOrders { get; set; }
        Dictionary<string, string> Biographies { get; set; }
        void PopulateExistingArtists(DbDataReader reader);
        void ClearData();
        void AddMultipleArtistsToDatabase(int detailId, MultipleArtists multipleArtists, Helium.Dal.Core.Abstractions.Interfaces.IConnection con);
        void AddMultipleArtistsToDatabaseFromAdd(int detailId, MultipleArtists multipleArtists);
        List<MultipleArtistHolder> MultipleArtistHolder { get; set; }
        /// <summary>
        /// Writing goes through the caller's callback, which takes a string and a list of
        /// DatabaseParameter values; no connection is passed to this method.
        /// </summary>
        void CommitChanges(Action<string, List<DatabaseParameter>> execAction);
    }
}
