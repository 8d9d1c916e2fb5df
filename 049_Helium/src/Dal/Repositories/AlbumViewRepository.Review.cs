/*
 * Keeps at most one review text per album in tblAlbumReview. An empty text deletes the row;
 * otherwise an existing row is updated or a new one inserted. Readers can fetch one album's text
 * or the set of album ids that have a review.
 */
using System.Collections.Generic;
using System.Data.Common;
using Helium.Dal.Helpers;

namespace Helium.Dal.Repositories
{

    public partial class AlbumViewRepository
    {
        public string GetAlbumReview(int albumId)
        {
            var sql = $"SELECT AlbumReview FROM tblAlbumReview WHERE Album_id={albumId}";
            // Any exception from the lookup becomes an empty string.
            try
            {
                return ExecuteScalarAsString(sql);
            }
            catch
            {
                return string.Empty;
            }
        }

        public void UpdateAlbumReview(int albumId, string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                string sql1 = $"DELETE FROM tblAlbumReview WHERE album_id={albumId}";
                ExecuteNonQuery(sql1);
                return;
            }

            // Checks for an existing row first. A null or DBNull result means there is none, so a
            // new row is inserted.
            string sql = $"SELECT Album_ID FROM tblAlbumReview WHERE Album_ID={albumId}";


            var result = ExecuteScalar(sql);

            if (result == null || result is System.DBNull)
            {
                sql =
                    $"INSERT INTO tblAlbumReview (AlbumReview, Album_ID) VALUES ({DbHelpers.QuotedArg(data)}, {albumId})";
                ExecuteNonQuery(sql);
            }
            else
            {
                sql = $"UPDATE tblAlbumReview SET AlbumReview={DbHelpers.QuotedArg(data)} WHERE Album_id={albumId}";
                ExecuteNonQuery(sql);
            }
        }

        public HashSet<int> GetAlbumReviewIds()
        {
            HashSet<int> retval = new HashSet<int>();
            string sql = "SELECT album_id FROM tblAlbumReview";

            // Reads through its own connection from GetConnection, which is disposed when reading
            // ends.
            using (var con = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sql, con))
                {
                    while (reader.Read())
                    {
                        retval.Add(DbHelpers.GetDbInt(reader, 0));
                    }
                }
            }

            return retval;
        }
    }
}
