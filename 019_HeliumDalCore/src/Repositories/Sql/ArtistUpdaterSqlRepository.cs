/*
 * Supplies SQL for keeping tblArtists in step with track artist data: lookups by id and name,
 * deletes, rating inserts and updates, and per-user artist summaries. New artists are inserted
 * with IsNew=1, GetAllNewArtistIds reads them back with their generated ids, UpdateArtistXDetail
 * links tblArtist_x_Detail rows to those ids by artist name, and ClearIsNew resets the flag so the
 * next batch starts empty. Three builders take a DatabaseTypes value and return one variant for a
 * single engine and a shared text for all others.
 */
using System.Linq;
using Helium.Abstractions.Types;

namespace Helium.Dal.Core.Repositories.Sql
{
    public static class ArtistUpdaterSqlRepository
    {
        public static string GetAllArtists()
        {
            return "SELECT artist_id, ArtistName FROM tblArtists";
        }

        public static string CheckForArtistRelations()
        {
            // The two parameters are bound separately; passing the same id to both counts relation
            // rows where the artist appears on either side, and 0 means none reference it.
            return "SELECT Count(ArtistRelation_ID) from tblArtistRelations where Artist_ID = @artistid OR RelatedArtist_ID = @relatedartistid";
        }

        public static string CheckIfArtistIsAlbumArtist()
        {
            // Matches AlbumArtist by name text rather than by id; any returned row means an album
            // still names this artist as album artist.
            return "SELECT Album_ID from tblAlbums WHERE AlbumArtist = @artist";
        }

        public static string DeleteArtistByName()
        {
            // Removes every artist row with exactly this name, not a single id.
            return "DELETE FROM tblArtists WHERE ArtistName=@artist";
        }

        public static string ClearTotalItemsArtistById()
        {
            // Resets the count to 0 without deleting the artist row.
            return "UPDATE tblArtists SET TotalItems = 0 WHERE Artist_Id = @artistid";
        }

        public static string UpdateArtistInfoWithPicture()
        {
            // Overwrites ArtistPicturePath along with the other fields, so the caller must bind
            // the current path even when it is unchanged.
            return "UPDATE tblArtists SET ArtistName=@name, ArtistSortorder=@sort, TotalItems=@total, ArtistPicturePath=@path, Biography=@bio, HasBiography=@hasbio WHERE Artist_ID=@artistid";
        }

        public static string UpdateArtistInfoNoPicture()
        {
            // Leaves ArtistPicturePath as stored, so a caller with no new picture keeps the
            // existing one.
            return "UPDATE tblArtists SET ArtistName=@name, ArtistSortorder=@sort, TotalItems=@total, Biography=@bio, HasBiography=@hasbio WHERE Artist_ID=@artistid";
        }

        public static string UpdateArtistRating()
        {
            // Changes only a row that already exists for this user and artist; InsertArtistRatings
            // is the one that adds a missing row.
            return "UPDATE tblArtistRating SET Rating=@rating WHERE User_Id=@userid AND Artist_ID=@artistid";
        }

        public static string InsertArtistRatings()
        {
            return "INSERT INTO tblArtistRating (Artist_Id,User_id,Rating) VALUES (@artistid, @userid, @rating)";
        }

        public static string GetArtistData()
        {
            return "SELECT artist_id, artistname FROM tblArtists";
        }

        public static string PrecalcArtists()
        {
            // Returns one row per artist_id with its number of track links; artists with no links
            // in tblartist_x_detail do not appear, so their count has to be treated as 0.
            return "select artist_id, count(detail_id) from tblartist_x_detail group by artist_id";
        }

        public static string GetAllArtistRatingsForLookup()
        {
            // Loads every artist rating row for every user in one query.
            return "SELECT Artist_id, user_id, rating FROM tblArtistRating ";
        }

        public static string InsertNewArtist()
        {
            // IsNew is fixed at 1 so GetAllNewArtistIds can find the rows just added and read
            // their generated Artist_ID.
            return "INSERT INTO tblArtists (ArtistName, ArtistSortorder, IsNew) VALUES (@name,@sort,1)";
        }

        public static string GetAllNewArtistIds()
        {
            // Returns name and id together so the new ids can be matched back to the names that
            // were inserted.
            return "SELECT Artist_ID, ArtistName FROM tblArtists WHERE IsNew=1";
        }

        public static string UpdateArtistXDetail(DatabaseTypes database)
        {
            string query;

            // On MySQL, COLLATE utf8mb4_bin makes the name comparison byte-exact, so names
            // differing only in case or accents are linked to different artists; other engines
            // compare with the column's own collation.
            if (database == DatabaseTypes.MySQL)
            {
                query = "UPDATE tblArtist_x_Detail SET Artist_ID = @artistid WHERE artist = @artist COLLATE utf8mb4_bin";
            }
            else
            {
                query = "UPDATE tblArtist_x_Detail SET Artist_ID = @artistid WHERE artist = @artist";
            }

            return query;
        }

        public static string ClearIsNew()
        {
            // Sets IsNew to NULL on all artists, so only rows inserted after this call are
            // returned by GetAllNewArtistIds.
            return "UPDATE tblArtists SET IsNew = NULL";
        }

        public static string ArtistSummaryPrecalc(DatabaseTypes database)
        {
            string query;

            // On SQL Server biography is cast to NVARCHAR(MAX) both in the select list and in
            // GROUP BY; a non-aggregated select expression must match a GROUP BY expression there,
            // so the two casts must stay identical.
            if (database == DatabaseTypes.SQLServer)
            {
                // The unnamed literal 0 fills the fourth column, fixing the positions of the
                // columns after it; the sixth column is Min(totalartists) and the ninth is
                // Max(totalartists). The inner join to tblRating keeps only tracks that have a
                // rating row for @userid, so counts and averages cover rated tracks alone, and an
                // artist with no such tracks returns no row.
                query = "SELECT " +
                    "tblArtists.Artist_ID, " +
                    "tblArtists.ArtistName, " +
                    "tblArtists.ArtistSortorder, " +
                    "0, " +
                    "Max(tblDetail.artistsortorder) AS MaxOfartistsortorder, " +
                    "Min(tblDetail.totalartists) AS MinOftotalartists, " +
                    "Count(tblDetail.Detail_ID) AS CountOfDetail_ID, " +
                    "Avg(tblRating.Rating) AS AvgOfRating, " +
                    "Max(tblDetail.totalartists) AS MinOftotalartists1, " +
                    "tblArtists.ArtistPicturePath, " +
                    "cast(tblArtists.biography as NVARCHAR(MAX)) " +
                    "FROM " +
                    "(tblDetail INNER JOIN (tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) " +
                    "INNER JOIN " +
                    "tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID " +
                    "WHERE " +
                    "(tblRating.User_ID = @userid) " +
                    "GROUP BY " +
                    "tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, cast(tblArtists.biography as NVARCHAR(MAX))";
            }
            else
            {
                // Same columns and joins, with biography selected and grouped as stored.
                query = "SELECT " +
                    "tblArtists.Artist_ID, " +
                    "tblArtists.ArtistName, " +
                    "tblArtists.ArtistSortorder, " +
                    "0, " +
                    "Max(tblDetail.artistsortorder) AS MaxOfartistsortorder, " +
                    "Min(tblDetail.totalartists) AS MinOftotalartists, " +
                    "Count(tblDetail.Detail_ID) AS CountOfDetail_ID, " +
                    "Avg(tblRating.Rating) AS AvgOfRating, " +
                    "Max(tblDetail.totalartists) AS MinOftotalartists1, " +
                    "tblArtists.ArtistPicturePath, " +
                    "tblArtists.biography " +
                    "FROM " +
                    "(tblDetail INNER JOIN (tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) " +
                    "INNER JOIN " +
                    "tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID " +
                    "WHERE " +
                    "(tblRating.User_ID = @userid) " +
                    "GROUP BY " +
                    "tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, tblArtists.biography";
            }

            return query;
        }

        /// <summary>
        /// Same query as ArtistSummaryPrecalc, limited to the artist ids in inStatatement, which is
        /// placed inside IN ( ) unchanged and must be a non-empty comma-separated list such as
        /// "4,9".
        /// </summary>
        public static string ArtistSummaryPrecalcFromList(DatabaseTypes database, string inStatatement)
        {
            string query;

            // The cast in the select list and in GROUP BY must match here too, for the same reason
            // as in ArtistSummaryPrecalc.
            if (database == DatabaseTypes.SQLServer)
            {
                query = "SELECT " +
                "tblArtists.Artist_ID, " +
                "tblArtists.ArtistName, " +
                "tblArtists.ArtistSortorder, " +
                "0, " +
                "Max(tblDetail.artistsortorder) AS MaxOfartistsortorder, " +
                "Min(tblDetail.totalartists) AS MinOftotalartists, " +
                "Count(tblDetail.Detail_ID) AS CountOfDetail_ID, " +
                "Avg(tblRating.Rating) AS AvgOfRating, " +
                "Max(tblDetail.totalartists) AS MinOftotalartists1, " +
                "tblArtists.ArtistPicturePath, " +
                "cast(tblArtists.biography as NVARCHAR(MAX)) " +
                 "FROM " +
                 "(tblDetail INNER JOIN (tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) " +
                 "INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID " +
                 "WHERE (tblRating.User_ID = @userid) AND (tblArtists.Artist_ID IN (" + inStatatement + ")) " +
                 "GROUP BY " +
                 "tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, cast(tblArtists.biography as NVARCHAR(MAX))";
            }
            else
            {
                 // The non-SQL Server variant uses biography uncast in both places.
                 query = "SELECT " +
                "tblArtists.Artist_ID, " +
                "tblArtists.ArtistName, " +
                "tblArtists.ArtistSortorder, " +
                "0, " +
                "Max(tblDetail.artistsortorder) AS MaxOfartistsortorder, " +
                "Min(tblDetail.totalartists) AS MinOftotalartists, " +
                "Count(tblDetail.Detail_ID) AS CountOfDetail_ID, " +
                "Avg(tblRating.Rating) AS AvgOfRating, " +
                "Max(tblDetail.totalartists) AS MinOftotalartists1, " +
                "tblArtists.ArtistPicturePath, " +
                "tblArtists.biography " +
                 "FROM " +
                 "(tblDetail INNER JOIN (tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) " +
                 "INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID " +
                 "WHERE (tblRating.User_ID = @userid) AND (tblArtists.Artist_ID IN (" + inStatatement + ")) " +
                 "GROUP BY " +
                 "tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, tblArtists.biography";
            }

            return query;
        }
    }
}
