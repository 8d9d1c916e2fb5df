/*
 * Finds albums resembling a given one: read its release year or its tracks' genres, then list
 * distinct Album_IDs of tracks matching a genre or a year range.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class SimilarAlbumsSqlRepository
    {
        public static string GetSuggestedAlbumsByGenre()
        {
            return "SELECT DISTINCT Album_ID FROM tblDetail WHERE genre = @genre";
        }

        public static string GetSuggestedAlbumsByYear()
        {
            // Both bounds are inclusive: startyear 1990 and endyear 1994 match 1990 through 1994.
            return "SELECT DISTINCT Album_ID FROM tblDetail WHERE relyear >= @startyear AND relyear <= @endyear";
        }

        public static string GetReleaseYearForAlbum()
        {
            return "SELECT ReleaseYear FROM tblAlbums WHERE Album_ID=@albumid";
        }

        public static string GetGenreForAlbum()
        {
            return "SELECT DISTINCT genre FROM tblDetail WHERE Album_ID=@albumid";
        }
    }
}
