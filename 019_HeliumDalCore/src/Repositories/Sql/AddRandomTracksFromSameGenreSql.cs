/*
 * Queries over tblGenre_x_Detail return the genres of one track, the tracks in a list of genres,
 * and the genre rows for a list of tracks.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class AddRandomTracksFromSameGenreSql
    {
        public static string GetGenreForTrack()
        {
            return "SELECT DISTINCT Genre_ID FROM tblGenre_x_Detail WHERE Detail_ID=@detailid";
        }

        /// <summary>
        /// inStatement goes between the IN parentheses unchanged, so it must be a non-empty
        /// comma-separated id list such as "3,7".
        /// </summary>
        public static string GetTracksForGenre(string inStatement)
        {
            return "SELECT DISTINCT tblGenre_x_Detail.Detail_ID FROM tblGenre_x_Detail WHERE tblGenre_x_Detail.Genre_ID IN (" + inStatement + ")";
        }

        public static string GetGenresForTracks(string detailIdsInStatement)
        {
            return "SELECT Detail_ID, Genre_ID FROM tblGenre_x_Detail WHERE Detail_ID IN (" + detailIdsInStatement + ")";
        }
    }
}
