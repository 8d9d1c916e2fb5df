/*
 * Builds a list of track ids (detail_id values) similar to one track, in three stages. First come
 * tracks whose first artist is related to this track's first artist, then same-genre tracks the
 * user has rated, then tracks released within a year of it. Each later stage runs only while fewer
 * than MAX_SIMILAR ids have been collected. The source track itself is never included, and a
 * non-empty filteredTracks set limits every stage to the ids it contains.
 */
namespace Helium.Dal.Core.Repositories
{
    using System.Collections.Generic;
    using System.Linq;
    using Helium.Abstractions.Interfaces;
    using Helium.Dal.Core.Abstractions.Interfaces;
    using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
    using Base;

    public class SimilarTracksRepository : RepositoryBase, ISimilarTracks
    {
        /// <summary>
        /// This only decides whether the genre and year stages run; it does not cap the result, so
        /// a single stage can push the list well past 50.
        /// </summary>
        private const int MAX_SIMILAR= 50;
        private readonly  IDatabaseHelpers databaseHelpers;

        public SimilarTracksRepository(IConnection connection, IDatabaseHelpers databaseHelpers, IExtendedLogging extendedLogging) : base(connection, extendedLogging)
        {
            this.databaseHelpers = databaseHelpers;
        }

        public IEnumerable<int> GetSimilarTracks(int detailId, int userId, HashSet<int> filteredTracks)
        {
            var sql = string.Format(SqlConstants.SQL_GET_BASE_DATA_FOR_TRACK, detailId);
            // These defaults apply when the track has no row with an OrderNumber 1 artist. An
            // artistId of -1 finds no related artists, and a relyear of -1 makes the year stage
            // search years -2 to 0.
            var genre = string.Empty;
            var relyear = -1;
            var artistId = -1;
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    artistId = databaseHelpers.GetDbInt(reader, 0);
                    genre = databaseHelpers.GetDbString(reader, 1);
                    relyear = databaseHelpers.GetDbInt(reader, 2);
                    // Only the first row is taken, so a track with several rows gets the values of
                    // whichever row the database returns first.
                    break;
                }
            }

            var artists = new List<int>();
            sql = string.Format(SqlConstants.SQL_GET_SIMILAR_ARTISTS, artistId);
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    artists.Add(databaseHelpers.GetDbInt(reader, 0));
                }
            }

            var ret = new List<int>();
            // Skipping the query when no artists are related keeps an empty IN () list out of the
            // SQL.
            if (artists.Count > 0)
            {
                var artistIds = string.Join(",", artists);
                sql = string.Format(SqlConstants.SQL_GET_RELATED_TRACKS, artistIds);
                using (var reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        var dId = databaseHelpers.GetDbInt(reader, 0);
                        if (dId != detailId)
                        {
                            // An empty filteredTracks means no filter; otherwise it works as an
                            // allow-list. No duplicate check is needed in this stage because the
                            // query is DISTINCT and ret is still empty.
                            if (filteredTracks.Count > 0)
                            {
                                if (filteredTracks.Contains(dId))
                                    ret.Add(dId);
                            }
                            else
                                ret.Add(dId);
                        }
                    }
                }
            }

            // For example, 12 ids from related artists are below the limit, so same-genre tracks
            // are added. That query requires a tblRating row for userId whose Rating is at least
            // 153 or null.
            if (ret.Count < MAX_SIMILAR)
            {
                sql = string.Format(SqlConstants.SQL_GET_TRACKS_FROM_SAME_GENRE, databaseHelpers.QuotedArg(genre), userId);
                using (var reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        var dId = databaseHelpers.GetDbInt(reader, 0);
                        // ret.Contains skips ids already found by an earlier stage. It is a linear
                        // search over a list, which keeps ids in the order they were found.
                        if ((dId != detailId) && (!ret.Contains(dId)))
                        {
                            if (filteredTracks.Count > 0)
                            {
                                if (filteredTracks.Contains(dId))
                                    ret.Add(dId);
                            }
                            else
                                ret.Add(dId);
                        }
                    }
                }
            }

            if (ret.Count < MAX_SIMILAR)
            {
                // A release year of 1999, for example, selects 1998 through 2000 inclusive. Unlike
                // the genre stage, this query ignores userId.
                sql = string.Format(SqlConstants.SQL_GET_TRACKS_FROM_SIMILAR_YEARS, relyear - 1, relyear + 1);
                using (var reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        var dId = databaseHelpers.GetDbInt(reader, 0);
                        if ((dId != detailId) && (!ret.Contains(dId)))
                        {
                            if (filteredTracks.Count > 0)
                            {
                                if (filteredTracks.Contains(dId))
                                    ret.Add(dId);
                            }
                            else
                                ret.Add(dId);
                        }
                    }
                }
            }
            
            return ret;
        }

        #region Nested type: SqlConstants

        internal class SqlConstants
        {
            public const string SQL_GET_BASE_DATA_FOR_TRACK = @"SELECT tblArtist_x_detail.artist_id, tblDetail.genre, tblDetail.relyear FROM tblArtist_x_detail INNER JOIN tblDetail ON tblDetail.detail_id = tblArtist_x_detail.detail_id WHERE tblDetail.detail_id={0} AND tblArtist_x_detail.OrderNumber=1";

            public const string SQL_GET_SIMILAR_ARTISTS = @"SELECT RelatedArtist_id FROM tblArtistRelations WHERE artist_id={0} AND RelationType=1";

            public const string SQL_GET_RELATED_TRACKS = @"SELECT DISTINCT tblArtist_x_detail.detail_id FROM tblArtist_x_detail WHERE tblArtist_x_detail.artist_id in ({0}) AND tblArtist_x_detail.OrderNumber = 1";

            public const string SQL_GET_TRACKS_FROM_SAME_GENRE = @"SELECT DISTINCT tblGenre_X_detail.detail_id FROM tblGenres INNER JOIN tblGenre_x_detail ON tblGenre_x_detail.genre_id = tblGenres.genre_id INNER JOIN tblDetail ON tblGenre_x_detail.detail_id = tblDetail.detail_id INNER JOIN tblRating ON tblRating.detail_id = tblDetail.detail_id WHERE tblGenres.GenreName = {0} and (tblRating.user_id={1}) and(tblRating.Rating >= 153 or tblRating.Rating is null)";

            public const string SQL_GET_TRACKS_FROM_SIMILAR_YEARS = @"SELECT tblDetail.detail_id FROM tbldetail WHERE tblDetail.RelYear >= {0} AND tblDetail.RelYear <= {1}";
        }
        #endregion
    }
}
