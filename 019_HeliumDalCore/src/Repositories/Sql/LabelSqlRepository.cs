/*
 * Maintains the tblLabels lookup: list all labels, create one, find an id by name, and remove
 * labels that no track references.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class LabelSqlRepository
    {
        public static string GetLabels()
        {
            return "SELECT Label_ID, LabelName FROM tblLabels";
        }

        public static string CreateLabel()
        {
            return "INSERT INTO tblLabels (LabelName) VALUES(@labelname)";
        }

        public static string GetLabelIdByName()
        {
            return "SELECT label_id FROM tblLabels WHERE labelname=@labelname";
        }

        public static string GetOrphanedLabels()
        {
            // LEFT JOIN with IS NULL returns labels with no tblLabels_x_Detail row; each returned
            // id fits DeleteLabel's @labelid.
            return @"SELECT t1.Label_ID FROM tblLabels t1 LEFT JOIN tblLabels_x_Detail t2 ON t2.Label_ID = t1.Label_ID WHERE t2.Label_ID IS NULL";
        }

        public static string DeleteLabel()
        {
            return "DELETE FROM tblLabels WHERE Label_ID=@labelid";
        }
    }
}
