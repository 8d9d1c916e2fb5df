/*
 * Maintains the tblGenres lookup: list all genres, create one, find an id by name, and remove
 * genres that no track references.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class GenreSqlRepository
    {
        public static string GetGenres()
        {
            return "SELECT Genre_ID, GenreName FROM tblGenres";
        }

        public static string CreateGenre()
        {
            return "INSERT INTO tblGenres (GenreName) VALUES(@genre)";
        }

        public static string GetGenreIdByName()
        {
            return "SELECT genre_id FROM tblGenres WHERE genrename = @genre";
        }

        public static string GetOrphanedGenres()
        {
            // LEFT JOIN with IS NULL keeps only genres that have no tblGenre_x_Detail row; each
            // returned id can then be passed to DeleteGenre.
            return "SELECT t1.Genre_ID FROM tblGenres t1 " +
                    "LEFT JOIN tblGenre_x_Detail t2 ON t2.Genre_ID = t1.Genre_ID " +
                    "WHERE t2.Genre_ID IS NULL";
        }

        public static string DeleteGenre()
        {
            return "DELETE FROM tblGenres WHERE genre_id=@id";
        }
    }
}
