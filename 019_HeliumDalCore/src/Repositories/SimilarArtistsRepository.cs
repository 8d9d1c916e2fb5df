/*
 * Looks up the ids of the artists related to a given artist in tblArtistRelations, for one fixed
 * relation type.
 */
namespace Helium.Dal.Core.Repositories
{
    using System.Collections.Generic;
    using Helium.Abstractions.Interfaces;
    using Helium.Dal.Core.Abstractions.Interfaces;
    using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
    using Base;

    public class SimilarArtistsRepository : RepositoryBase, ISimilarArtists
    {
        private readonly IDatabaseHelpers databaseHelpers;

        public SimilarArtistsRepository(IConnection connection, IDatabaseHelpers databaseHelpers, IExtendedLogging extendedLogging) : base(connection, extendedLogging)
        {
            this.databaseHelpers = databaseHelpers;
        }

        public IEnumerable<int> GetSimilarArtists(int artistId)
        {
            // The relation type is always 1. Every related id is read into a list before the
            // reader is closed, so the caller gets a complete list, which is empty when the artist
            // has no relations.
            var sql = string.Format(SqlConstants.SQL_GET_SIMILAR_ARTISTS, artistId, 1);
            var result = new List<int>();
            var reader = ExecuteReader(sql);
            while (reader.Read())
                result.Add(databaseHelpers.GetDbInt(reader, 0));
            reader.Close();
            return result;
        }

        #region Nested type: SqlConstants

        internal class SqlConstants
        {
            public const string SQL_GET_SIMILAR_ARTISTS = @"SELECT relatedartist_id FROM tblartistrelations WHERE artist_id = {0} AND relationtype = {1}";
        }
        #endregion
    }
}
