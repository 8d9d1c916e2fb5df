/*
 * Supplies the steps for finding tracks similar to a seed track: read the seed's first-listed
 * artist, genre and year, then collect tracks by related artists, by the same genre name, or
 * within a year window.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class SimilarTracksSqlRepository
    {
        public static string GetBaseDataForTrack()
        {
            // The inner join with OrderNumber=1 means a track that has no artist at position 1
            // returns no row.
            return "SELECT " +
                "tblArtist_x_Detail.Artist_ID, " +
                "tblDetail.genre, " +
                "tblDetail.relyear " +
             "FROM " +
                "tblArtist_x_Detail INNER JOIN tblDetail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID " +
             "WHERE " +
                "tblDetail.Detail_ID=@detailid AND tblArtist_x_Detail.OrderNumber=1";
        }

        public static string GetSimilarArtists()
        {
            // RelationType is fixed at 1 here, whereas SimilarArtistsSqlRepository binds it as a
            // parameter.
            return "SELECT " +
                "RelatedArtist_ID " +
            "FROM " +
                "tblArtistRelations " +
            "WHERE " +
                "Artist_ID=@artistid " +
                "AND " +
                "RelationType=1";
        }

        public static string GetRelatedTracks(string inStatement)
        {
            // inStatement must be a non-empty comma-separated list of artist ids; DISTINCT removes
            // tracks reached through more than one listed artist.
            return "SELECT DISTINCT " +
                "tblArtist_x_Detail.Detail_ID " +
            "FROM " +
                "tblArtist_x_Detail " +
            "WHERE " +
                "tblArtist_x_Detail.Artist_ID in (" + inStatement + ") " +
                "AND tblArtist_x_Detail.OrderNumber = 1";
        }

        public static string GetTracksFromSameGenre()
        {
            // Matches the genre by name through tblGenres and keeps tracks whose rating for
            // @userid is at least 153 or NULL; a track with no rating row for the user is dropped
            // by the inner join, while a row holding NULL passes.
            return "SELECT DISTINCT " +
                    "tblGenre_X_Detail.Detail_ID " +
                "FROM " +
                    "tblGenres " +
                "INNER JOIN " +
                    "tblGenre_x_Detail " +
                    "ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID " +
                "INNER JOIN " +
                    "tblDetail " +
                    "ON tblGenre_x_Detail.Detail_ID = tblDetail.Detail_ID " +
                "INNER JOIN " +
                    "tblRating " +
                    "ON tblRating.Detail_ID = tblDetail.Detail_ID " +
                "WHERE " +
                    "tblGenres.GenreName = @genre " +
                    "and (tblRating.User_ID=@userid) " +
                    "and(tblRating.Rating >= 153 or tblRating.Rating IS NULL)";
        }

        public static string GetTracksFromSimilarYears()
        {
            // Both year bounds are inclusive and there is no DISTINCT; rows with relyear NULL
            // never match.
            return "SELECT " +
                "tblDetail.Detail_ID " +
            "FROM " +
                "tblDetail " +
            "WHERE " +
                "tblDetail.relyear >= @startyear " +
                "AND tblDetail.relyear <= @endyear";
        }
    }
}
