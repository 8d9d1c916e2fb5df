/*
 * Writes a track's cross-reference rows during a database update: label and genre links, a
 * per-user rating and tblID entries, plus the label and genre name-to-id lists needed to resolve
 * them.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class UpdateDatabaseSqlRepository
    {
        public static string AddCrossLabel()
        {
            return "INSERT INTO tblLabels_x_Detail (Label_ID, Detail_ID) VALUES (@labelid, @detailid)";
        }

        public static string GetLabelInfo()
        {
            return "SELECT label_id, labelname FROM tbllabels";
        }

        public static string AddCrossGenre()
        {
            return "INSERT INTO tblGenre_x_Detail (Genre_ID, Detail_ID) VALUES (@genreid, @detailid)";
        }

        public static string GetGenreInfo()
        {
            return "SELECT Genre_ID, GenreName FROM tblgenres";
        }

        public static string AddRating()
        {
            return "INSERT INTO tblRating (Detail_ID, User_ID, Rating ) VALUES (@detailId,@userId,@rating)";
        }

        public static string DropIds(string inStatement)
        {
            // Deletes tblID rows of one @idtype whose ReferenceID is in inStatement, a non-empty
            // comma-separated list inserted unchanged; CreateId can then add fresh rows.
            return "DELETE FROM tblID WHERE IDType=@idtype AND ReferenceID IN (" + inStatement + @")";
        }

        public static string CreateId()
        {
            return "INSERT INTO tblid (IDType, ID, ReferenceId) VALUES (@idtype, @id, @referenceid)";
        }
    }
}
