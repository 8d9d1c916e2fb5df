/*
 * Builds a ranked list of up to 50 album ids for a given album. GetSimilarAlbums reads the album's
 * first artist, genre and release year, then fills one list from up to three queries in a fixed
 * order. All queries go through Add, which applies the shared cap and rejects the album itself,
 * non-positive ids, filtered ids and duplicates. Earlier queries therefore take precedence: once
 * related-artist albums fill all 50 places, the genre and year queries never run.
 */
namespace Helium.Dal.Core.Repositories
{
    using System.Collections.Generic;
    using Helium.Abstractions.Interfaces;
    using Helium.Abstractions.Types;
    using Helium.Dal.Core.Abstractions.Interfaces;
    using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
    using Base;

    /// <summary>
    /// Albums like a given one, in the order SimilarTracksRepository uses for tracks: albums of the
    /// artists related to its first artist as similar, then albums of its genre, then albums
    /// released within a year of it. The album itself and the filtered ids are left out.
    /// </summary>
    public class SimilarAlbumsRepository : RepositoryBase, ISimilarAlbums
    {
        /// <summary>
        /// A cap shared by all three lookups; Add checks it before opening a reader and again on
        /// every row.
        /// </summary>
        private const int MAX_SIMILAR = 50;
        private readonly IDatabaseHelpers databaseHelpers;

        public SimilarAlbumsRepository(IConnection connection, IDatabaseHelpers databaseHelpers, IExtendedLogging extendedLogging) : base(connection, extendedLogging)
        {
            this.databaseHelpers = databaseHelpers;
        }

        public IEnumerable<int> GetSimilarAlbums(int albumId, HashSet<int> filteredIds = null)
        {
            // These defaults stay when the album has no row. The related-artists query still runs
            // with @artistid -1, while an empty genre and a year of -1 skip their queries.
            var artistId = -1;
            var genre = string.Empty;
            var relyear = -1;
            using (var reader = ExecuteReader(SqlConstants.SQL_GET_BASE_DATA_FOR_ALBUM, Connection,
                       new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) }))
            {
                // Only the first row is read, so with several tracks matching, the values come
                // from whichever row the database returns first.
                if (reader.Read())
                {
                    artistId = databaseHelpers.GetDbInt(reader, 0);
                    genre = databaseHelpers.GetDbString(reader, 1);
                    relyear = databaseHelpers.GetDbInt(reader, 2);
                }
            }

            var result = new List<int>();
            Add(result, albumId, filteredIds, SqlConstants.SQL_GET_ALBUMS_OF_SIMILAR_ARTISTS, new DatabaseParameter("@artistid", artistId));
            if (!string.IsNullOrEmpty(genre))
            {
                Add(result, albumId, filteredIds, SqlConstants.SQL_GET_ALBUMS_OF_GENRE, new DatabaseParameter("@genre", genre));
            }

            // The window includes both ends through BETWEEN, e.g. relyear 1999 queries 1998
            // through 2000; a year of 0 or below skips the query.
            if (relyear > 0)
            {
                Add(result, albumId, filteredIds, SqlConstants.SQL_GET_ALBUMS_OF_YEARS,
                    new DatabaseParameter("@fromyear", relyear - 1), new DatabaseParameter("@toyear", relyear + 1));
            }

            return result;
        }

        /// <summary>
        /// Appends ids from one query in the order the reader returns them. It rejects the source
        /// album, ids of 0 or below, ids in filteredIds and ids already taken; result.Contains is a
        /// linear scan over at most 50 entries.
        /// </summary>
        private void Add(List<int> result, int albumId, HashSet<int> filteredIds, string sql, params DatabaseParameter[] parameters)
        {
            if (result.Count >= MAX_SIMILAR)
            {
                return;
            }

            using (var reader = ExecuteReader(sql, Connection, parameters))
            {
                // Reading stops as soon as the cap is reached, and the remaining rows are left
                // unread.
                while (reader.Read() && result.Count < MAX_SIMILAR)
                {
                    var id = databaseHelpers.GetDbInt(reader, 0);
                    if (id != albumId && id > 0 && (filteredIds == null || !filteredIds.Contains(id)) && !result.Contains(id))
                    {
                        result.Add(id);
                    }
                }
            }
        }

        /// <summary>
        /// Both the base-data query and the related-artists query keep only rows with OrderNumber =
        /// 1 in tblArtist_x_Detail.
        /// </summary>
        private static class SqlConstants
        {
            public const string SQL_GET_BASE_DATA_FOR_ALBUM = @"SELECT tblArtist_x_Detail.Artist_ID, tblDetail.genre, tblDetail.relyear FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID WHERE tblDetail.Album_ID = @albumid AND tblArtist_x_Detail.OrderNumber = 1";

            public const string SQL_GET_ALBUMS_OF_SIMILAR_ARTISTS = @"SELECT DISTINCT tblDetail.Album_ID FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID INNER JOIN tblArtistRelations ON tblArtistRelations.RelatedArtist_ID = tblArtist_x_Detail.Artist_ID WHERE tblArtistRelations.Artist_ID = @artistid AND tblArtistRelations.RelationType = 1 AND tblArtist_x_Detail.OrderNumber = 1";

            /// <summary>
            /// Genre is compared as one whole string, so a field holding several genres matches
            /// only the identical field.
            /// </summary>
            public const string SQL_GET_ALBUMS_OF_GENRE = @"SELECT DISTINCT tblDetail.Album_ID FROM tblDetail WHERE tblDetail.genre = @genre";

            public const string SQL_GET_ALBUMS_OF_YEARS = @"SELECT DISTINCT tblDetail.Album_ID FROM tblDetail WHERE tblDetail.relyear BETWEEN @fromyear AND @toyear";
        }
    }
}
