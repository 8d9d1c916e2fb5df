/*
 * Keeps per-batch artist state while track details are saved. The state is a case-insensitive
 * name-to-id map of existing artists (loaded from a reader or a cache), the artists touched so
 * far, and the names not yet in the database together with their sort orders. Artist links for a
 * detail are either inserted at once through a provider-specific command
 * (AddMultipleArtistsToDatabase) or queued in MultipleArtistHolder. Queued links are later handed
 * as SQL plus parameters to a caller-supplied executor by CommitChanges or CommitChangesAsync. The
 * existing-artist map has to be filled before links are added, otherwise every artist gets id -1
 * and is listed as new.
 */
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Linq;

using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;

using MySqlConnector;

namespace Helium.Dal.Core.Helpers
{
    public class ArtistDatabaseHelpers : IArtistDatabaseHelpers, Helium.Dal.Core.Abstractions.Interfaces.IArtistDatabaseHelpers
    {
        #region Private Members

        /// <summary>
        /// Supplies the reader conversions and the FixedString step applied to names and sort
        /// orders.
        /// </summary>
        private readonly Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers _databaseHelpers;

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Each artist name seen by the add methods, kept once under InvariantCultureIgnoreCase;
        /// the first spelling seen is the one stored.
        /// </summary>
        public List<string> AffectedArtistsList { get; set; }

        /// <summary>
        /// Artist name to artist_id, keyed with OrdinalIgnoreCase; filled by
        /// PopulateExistingArtists or PopulateExistingArtistsFromCache.
        /// </summary>
        public Dictionary<string, int> ExistingArtistsList { get; set; }

        /// <summary>
        /// Keyed ignoring case; within this class it is only created and cleared, and
        /// ArtistMbidDict returns this same object.
        /// </summary>
        public Dictionary<string, string> ArtistMBIDDict { get; set; }

        /// <summary>
        /// Parallel to NewArtistSortOrders: the same index pairs a new name with the sort order of
        /// its first occurrence.
        /// </summary>
        public List<string> NewArtists { get; set; }

        public List<string> NewArtistSortOrders { get; set; }

        public Dictionary<string, string> Biographies { get; set; }

        #endregion Public Properties

        #region Constructor

        public ArtistDatabaseHelpers( Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers databaseHelpers )
        {
            _databaseHelpers = databaseHelpers;

            AffectedArtistsList = new List<string>();
            ExistingArtistsList = new Dictionary<string, int>( System.StringComparer.OrdinalIgnoreCase );
            ArtistMBIDDict = new Dictionary<string, string>( System.StringComparer.OrdinalIgnoreCase );
            NewArtists = new List<string>();
            NewArtistSortOrders = new List<string>();
            Biographies = new Dictionary<string, string>( System.StringComparer.OrdinalIgnoreCase );
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Expects column 0 to hold the id and column 1 the name, and replaces the map's contents.
        /// Any exception from Add is ignored, such as a name equal to an earlier one ignoring case,
        /// so the first row wins: rows (3,"Abba") then (7,"ABBA") leave "Abba" mapped to 3.
        /// </summary>
        public void PopulateExistingArtists( DbDataReader reader )
        {
            ExistingArtistsList.Clear();

            while( reader.Read() )
            {
                var id = _databaseHelpers.GetDbInt( reader, 0 );
                var value = _databaseHelpers.GetDbString( reader, 1 );

                try
                {
                    ExistingArtistsList.Add( value, id );
                }
                catch( System.Exception )
                { }
            }

            // The reader is closed here, so the caller cannot read from it after this call.
            reader.Close();
        }

        /// <summary>
        /// Empties every list and map of the batch except ExistingArtistsSortList, which only
        /// ClearArtistLookupData empties.
        /// </summary>
        public void ClearData()
        {
            AffectedArtistsList.Clear();
            ExistingArtistsList.Clear();
            ArtistMBIDDict.Clear();
            NewArtists.Clear();
            NewArtistSortOrders.Clear();
            Biographies.Clear();
            MultipleArtistHolder.Clear();
        }

        /// <summary>
        /// Inserts one artist-link row per item right away. A single command is built and reused,
        /// and its parameters are rebound for each item. OrderNumber is the 1-based position, so
        /// the third item gets 3.
        /// </summary>
        public void AddMultipleArtistsToDatabase( int detailId, MultipleArtists multipleArtists, Helium.Dal.Core.Abstractions.Interfaces.IConnection con )
        {
            var sql = "INSERT INTO tblArtist_x_Detail (detail_id, artist_id, ArtistFunction, OrderNumber, Artist, ArtistSortOrder ) VALUES (@detailId,@artistId,@artistFunction,@orderNumber,@artist,@artistSortOrder)";

            var cmd = SqlCommand( con, sql );

            for( var i = 0 ; i < multipleArtists.Count ; i++ )
            {
                var item = multipleArtists.GetItem( i );

                // Names equal ignoring case collapse to the first spelling seen: after "ABBA", an
                // item "abba" is looked up and written as "ABBA".
                if( !AffectedArtistsList.Contains( item.Artist, System.StringComparer.InvariantCultureIgnoreCase ) )
                    AffectedArtistsList.Add( item.Artist );

                var artist = AffectedArtistsList.FirstOrDefault( x => x.Equals( item.Artist, System.StringComparison.InvariantCultureIgnoreCase ) );
                // FixedString with 255 is applied before the lookup, so the map key and the
                // written value are the fixed string, not the raw name.
                artist = _databaseHelpers.FixedString( artist, 255 );
                var artistSortOrder = _databaseHelpers.FixedString( item.ArtistSortOrder, 255 );

                // -1 marks an artist missing from ExistingArtistsList; it is bound as DBNull for
                // artist_id.
                var artistId = -1;
                if( ExistingArtistsList.ContainsKey( artist ) )
                    artistId = ExistingArtistsList[ artist ];

                // A new artist is recorded once; later occurrences with another sort order do not
                // change the one stored at its index.
                if( artistId == -1 && !NewArtists.Contains( artist, System.StringComparer.InvariantCultureIgnoreCase ) )
                {
                    NewArtists.Add( artist );
                    NewArtistSortOrders.Add( artistSortOrder );
                }

                // The command is reused across items, so the previous item's parameters must be
                // removed before binding.
                cmd.Parameters.Clear();

                // The three known providers bind through their own AddWithValue; any other type
                // goes through AddParameters with the connection's DatabaseType.
                switch( con.DatabaseType )
                {
                    case DatabaseTypes.SQLServerCompact:
                        ( cmd as SqlCeCommand ).Parameters.AddWithValue( "@detailId", detailId );

                        if( artistId == -1 )
                            ( cmd as SqlCeCommand ).Parameters.AddWithValue( "@artistId", System.DBNull.Value );
                        else
                            ( cmd as SqlCeCommand ).Parameters.AddWithValue( "@artistId", artistId );

                        ( cmd as SqlCeCommand ).Parameters.AddWithValue( "@artistFunction", item.Command );
                        ( cmd as SqlCeCommand ).Parameters.AddWithValue( "@orderNumber", i + 1 );
                        ( cmd as SqlCeCommand ).Parameters.AddWithValue( "@artist", artist );
                        ( cmd as SqlCeCommand ).Parameters.AddWithValue( "@artistSortOrder", artistSortOrder );
                    break;

                    case DatabaseTypes.SQLServer:
                        ( cmd as SqlCommand ).Parameters.AddWithValue( "@detailId", detailId );

                        if( artistId == -1 )
                            ( cmd as SqlCommand ).Parameters.AddWithValue( "@artistId", System.DBNull.Value );
                        else
                            ( cmd as SqlCommand ).Parameters.AddWithValue( "@artistId", artistId );

                        ( cmd as SqlCommand ).Parameters.AddWithValue( "@artistFunction", item.Command );
                        ( cmd as SqlCommand ).Parameters.AddWithValue( "@orderNumber", i + 1 );
                        ( cmd as SqlCommand ).Parameters.AddWithValue( "@artist", artist );
                        ( cmd as SqlCommand ).Parameters.AddWithValue( "@artistSortOrder", artistSortOrder );
                    break;

                    case DatabaseTypes.MySQL:
                        ( cmd as MySqlCommand ).Parameters.AddWithValue( "@detailId", detailId );

                        if( artistId == -1 )
                            ( cmd as MySqlCommand ).Parameters.AddWithValue( "@artistId", System.DBNull.Value );
                        else
                            ( cmd as MySqlCommand ).Parameters.AddWithValue( "@artistId", artistId );

                        ( cmd as MySqlCommand ).Parameters.AddWithValue( "@artistFunction", item.Command );
                        ( cmd as MySqlCommand ).Parameters.AddWithValue( "@orderNumber", i + 1 );
                        ( cmd as MySqlCommand ).Parameters.AddWithValue( "@artist", artist );
                        ( cmd as MySqlCommand ).Parameters.AddWithValue( "@artistSortOrder", artistSortOrder );
                    break;

                    default:
                        cmd.AddParameters( new List<DatabaseParameter>
                        {
                            new DatabaseParameter( "@detailId", detailId ),
                            new DatabaseParameter( "@artistId", artistId == -1 ? System.DBNull.Value : artistId ),
                            new DatabaseParameter( "@artistFunction", item.Command ),
                            new DatabaseParameter( "@orderNumber", i + 1 ),
                            new DatabaseParameter( "@artist", artist ),
                            new DatabaseParameter( "@artistSortOrder", artistSortOrder )
                        }, con.DatabaseType );
                    break;
                }

                // Each row is written as soon as its parameters are bound, one round trip per
                // item.
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sort order per artist name (ignoring case), from PopulateExistingArtistsFromCache.
        /// </summary>
        public Dictionary<string, string> ExistingArtistsSortList { get; set; } = new Dictionary<string, string>( System.StringComparer.OrdinalIgnoreCase );

        /// <summary>
        /// The current interface's name of ArtistMBIDDict; both are the same dictionary.
        /// </summary>
        public Dictionary<string, string> ArtistMbidDict
        {
            get => ArtistMBIDDict;
            set => ArtistMBIDDict = value;
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task; the reader has been fully read
        /// and closed by the time the task is returned.
        /// </summary>
        public System.Threading.Tasks.Task PopulateExistingArtistsAsync( DbDataReader reader )
        {
            PopulateExistingArtists( reader );
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Rebuilds the name-to-id and name-to-sort-order maps from cached artists; the first of
        /// names equal ignoring case wins.
        /// </summary>
        public void PopulateExistingArtistsFromCache( IEnumerable<(string Name, int Id, string SortOrder)> artists )
        {
            // Only the two lookup maps are emptied; affected, new-artist and queued-link lists
            // keep their contents.
            ClearArtistLookupData();
            foreach( var artist in artists )
            {
                // Null names are skipped before ContainsKey, which would throw on a null key.
                if( artist.Name == null || ExistingArtistsList.ContainsKey( artist.Name ) ) continue;
                ExistingArtistsList.Add( artist.Name, artist.Id );
                ExistingArtistsSortList[ artist.Name ] = artist.SortOrder;
            }
        }

        /// <summary>
        /// Empties the name-to-id and name-to-sort-order maps together so they stay in step.
        /// </summary>
        public void ClearArtistLookupData()
        {
            ExistingArtistsList.Clear();
            ExistingArtistsSortList.Clear();
        }

        /// <summary>
        /// Collects every queued statement synchronously through CommitChanges, then awaits
        /// execAction one statement at a time in queue order. Because CommitChanges has already
        /// emptied MultipleArtistHolder, the queue is empty while the statements run.
        /// </summary>
        public async System.Threading.Tasks.Task CommitChangesAsync( System.Func<string, List<DatabaseParameter>, System.Threading.Tasks.Task> execAction )
        {
            var pending = new List<(string Sql, List<DatabaseParameter> Parameters)>();
            CommitChanges( ( sql, parameters ) => pending.Add( ( sql, parameters ) ) );
            foreach( var item in pending )
                await execAction( item.Sql, item.Parameters );
        }

        /// <summary>
        /// Artist links of added tracks, written by CommitChanges.
        /// </summary>
        public List<MultipleArtistHolder> MultipleArtistHolder { get; set; } = new List<MultipleArtistHolder>();

        /// <summary>
        /// The same queued links as the current interface's holder type (a copy).
        /// </summary>
        List<Helium.Dal.Core.Abstractions.Interfaces.MultipleArtistHolder> Helium.Dal.Core.Abstractions.Interfaces.IArtistDatabaseHelpers.MultipleArtistHolder
        {
            // Each get builds new holder objects, so adding to the returned list or editing its
            // items does not change what CommitChanges writes; set replaces the queue with copies
            // of the given items.
            get => MultipleArtistHolder.Select( x => new Helium.Dal.Core.Abstractions.Interfaces.MultipleArtistHolder
            {
                DetailId = x.DetailId, ArtistId = x.ArtistId, ArtistFunction = x.ArtistFunction, OrderNumber = x.OrderNumber, Artist = x.Artist, ArtistSortOrder = x.ArtistSortOrder
            } ).ToList();
            set => MultipleArtistHolder = value.Select( x => new MultipleArtistHolder
            {
                DetailId = x.DetailId, ArtistId = x.ArtistId, ArtistFunction = x.ArtistFunction, OrderNumber = x.OrderNumber, Artist = x.Artist, ArtistSortOrder = x.ArtistSortOrder
            } ).ToList();
        }

        /// <summary>
        /// Like AddMultipleArtistsToDatabase, but the links are only queued in MultipleArtistHolder.
        /// </summary>
        public void AddMultipleArtistsToDatabaseFromAdd( int detailId, MultipleArtists multipleArtists )
        {
            for( var i = 0 ; i < multipleArtists.Count ; i++ )
            {
                var item = multipleArtists.GetItem( i );

                if( !AffectedArtistsList.Contains( item.Artist, System.StringComparer.InvariantCultureIgnoreCase ) )
                    AffectedArtistsList.Add( item.Artist );

                var artist = AffectedArtistsList.FirstOrDefault( x => x.Equals( item.Artist, System.StringComparison.InvariantCultureIgnoreCase ) );
                artist = _databaseHelpers.FixedString( artist, 255 );
                var artistSortOrder = _databaseHelpers.FixedString( item.ArtistSortOrder, 255 );

                var artistId = -1;
                if( ExistingArtistsList.ContainsKey( artist ) )
                    artistId = ExistingArtistsList[ artist ];

                if( artistId == -1 && !NewArtists.Contains( artist, System.StringComparer.InvariantCultureIgnoreCase ) )
                {
                    NewArtists.Add( artist );
                    NewArtistSortOrders.Add( artistSortOrder );
                }

                // The -1 id is kept in the holder and is turned into DBNull only when
                // CommitChanges builds the parameters.
                MultipleArtistHolder.Add( new MultipleArtistHolder
                {
                    DetailId = detailId,
                    ArtistId = artistId,
                    ArtistFunction = item.Command,
                    OrderNumber = i + 1,
                    Artist = artist,
                    ArtistSortOrder = artistSortOrder
                } );
            }
        }

        /// <summary>
        /// Writes the queued links; an artist with no known id is written with a null artist_id.
        /// </summary>
        public void CommitChanges( System.Action<string, List<DatabaseParameter>> execAction )
        {
            // Null function or sort order become empty strings. The parameter names here are
            // @detail_Id and @artist_Id, unlike @detailId and @artistId on the direct insert path.
            foreach( var holder in MultipleArtistHolder )
            {
                execAction( Helium.Dal.Core.Repositories.Sql.UpdateDetailSqlRepository.GetInsertMultipleArtists(), new List<DatabaseParameter>
                {
                    new DatabaseParameter( "@detail_Id", holder.DetailId ),
                    new DatabaseParameter( "@artist_Id", holder.ArtistId == -1 ? System.DBNull.Value : holder.ArtistId ),
                    new DatabaseParameter( "@artistFunction", holder.ArtistFunction ?? string.Empty ),
                    new DatabaseParameter( "@orderNumber", holder.OrderNumber ),
                    new DatabaseParameter( "@artist", holder.Artist ),
                    new DatabaseParameter( "@artistSortOrder", holder.ArtistSortOrder ?? string.Empty )
                } );
            }

            // Runs only after every execAction call returned; if one throws, the loop stops and
            // the queue keeps all its items.
            MultipleArtistHolder.Clear();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Builds the provider's command for the connection and opens that connection if it is
        /// closed. SQL Server commands get a CommandTimeout of 9999 seconds; an unknown type falls
        /// back to the connection's own CreateCommand.
        /// </summary>
        private static DbCommand SqlCommand( Helium.Dal.Core.Abstractions.Interfaces.IConnection con, string sql )
        {
            DbCommand cmd = null;

            switch( con.DatabaseType )
            {
                case DatabaseTypes.SQLServerCompact:
                    cmd = new SqlCeCommand( sql, con.DatabaseConnection as SqlCeConnection );
                break;

                case DatabaseTypes.SQLServer:
                    cmd = new SqlCommand( sql, con.DatabaseConnection as SqlConnection );
                    ( cmd as SqlCommand ).CommandTimeout = 9999;
                break;

                case DatabaseTypes.MySQL:
                    cmd = new MySqlCommand( sql, con.DatabaseConnection as MySqlConnection );
                break;

                default:
                    cmd = ( ( DbConnection )con.DatabaseConnection ).CreateCommand();
                    cmd.CommandText = sql;
                break;
            }

            // Other states, such as already open, are left as they are.
            if( cmd != null && cmd.Connection.State == System.Data.ConnectionState.Closed )
            {
                cmd.Connection.Open();
            }

            return cmd;
        }

        #endregion Private Methods
    }
}
